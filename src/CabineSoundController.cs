using UnityEngine;

// On the cabin: turns the cabin sounds on and off for the triggers.
public class CabineSoundController : MonoBehaviour {

	public void onSound (AudioSource sound) {
		sound.time = 0;
		sound.Play();
	}

	public void disableSound (AudioSource sound) {
		sound.Stop();
	}
}
