/*
 * Caches the target object's AudioSource in Awake and, on activation, passes it to disableSound on
 * the activating cabin's CabineSoundController.
 */
using UnityEngine;

public class SoundDisabler : TriggerBase {
    private AudioSource _audio;

    void Awake () {
        // The lookup runs in Awake, so TargetObject must already be assigned; a missing source is
        // only logged.
        _audio = TargetObject.GetComponent<AudioSource>();
        if (_audio == null) {
            Debug.LogError("AudioSource was not found at the TargetObject!");
        }
    }

    public override void myActivate (Cabin cab) {
        CabineSoundController soundController = cab.GetComponent<CabineSoundController>();
        if (soundController != null) {
            soundController.disableSound(_audio);
            Debug.Log (_audio.name + " sound triggered at " + this.name);
        } else {
            Debug.LogError ("No CabineSoundController component found on cabin");
        }

    }
}
