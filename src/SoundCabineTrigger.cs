/*
 * Passes the target object's AudioSource, cached in Awake, to onSound on the activating cabin's
 * CabineSoundController.
 */
using UnityEngine;

public class SoundCabineTrigger: TriggerBase {
	private AudioSource _audio;

	void Awake () {
		_audio = TargetObject.GetComponent<AudioSource>();
		if (_audio == null) {
			Debug.LogError("AudioSource was not found at the TargetObject!");
		}
	}

	public override void myActivate (Cabin cab) {
		// The controller is looked up on the cabin passed in, not on this trigger.
		CabineSoundController soundController = cab.GetComponent<CabineSoundController>();
		if (soundController != null) {
			soundController.onSound(_audio);
			Debug.Log (_audio.name + " sound triggered at " + this.name);
		} else {
			Debug.LogError ("No CabineSoundController component found on cabin");
		}
	}
}
