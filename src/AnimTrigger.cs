/*
 * On activation, plays the named clip on the target's Animation component, or logs an error when
 * the target has none.
 */
using UnityEngine;

public class AnimTrigger : TriggerBase {
	public string AnimationName;

	public override void myActivate(Cabin cab) {
		Animation tempAnimation = TargetObject.GetComponent<Animation>();
		if (tempAnimation != null) {
			tempAnimation.Play(AnimationName);
			Debug.Log(AnimationName + " animation triggered on " + TargetObject);
		} else {
			Debug.LogError("No Animation component found on " + TargetObject);
		}
	}
}
