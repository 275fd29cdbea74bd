using UnityEngine;

// The items of EffectOnOffController: each switches on at delay and off at delay + duration, in seconds
// from the start of the sequence. The controller calls Update every frame.
[System.Serializable]
public abstract class EffectItem {
	public float delay;
	public float duration;
	public bool finish;
	float timer;
	bool on;

	public void Update () {
		if (finish) return;
		timer += Time.deltaTime;
		if (!on && timer >= delay) {
			on = true;
			SwitchOn();
		}
		if (on && timer >= delay + duration) {
			on = false;
			finish = true;
			SwitchOff();
		}
	}

	public void Reset () {
		timer = 0;
		finish = false;
		on = false;
		SwitchOff();
	}

	protected abstract void SwitchOn ();
	protected virtual void SwitchOff () { }
}

[System.Serializable]
public class AnimationControllerItem : EffectItem {
	public Animation animation;
	public string animationName;

	protected override void SwitchOn () { animation.Play(animationName); }
}

[System.Serializable]
public class ObjectOnOff : EffectItem {
	public GameObject obj;

	protected override void SwitchOn () { obj.SetActive(true); }
	protected override void SwitchOff () { obj.SetActive(false); }
}

[System.Serializable]
public class AudioOnOff : EffectItem {
	public AudioSource audio;

	// Plays the sound from its start; the looping chain calls it alone.
	public void Start () {
		audio.time = 0;
		audio.Play();
	}

	protected override void SwitchOn () { Start(); }
	protected override void SwitchOff () { audio.Stop(); }
}
