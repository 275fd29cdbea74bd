/*
 * On activation, toggles the target itself when it has no children; otherwise toggles emission on
 * each child particle system and activity of every other child.
 */
using UnityEngine;

public class myActivator : TriggerBase {
	public bool ShouldDeactivate;
	private ParticleSystem ps;

	public override void myActivate(Cabin cab) {
		if (TargetObject.transform.childCount == 0) {
			TargetObject.SetActive(!ShouldDeactivate);
		} else {
			foreach (Transform child in TargetObject.transform) {
				ps = child.gameObject.GetComponent<ParticleSystem> ();
				if (ps != null) {
					ps.enableEmission = !ShouldDeactivate;
				} else {
					child.gameObject.SetActive (!ShouldDeactivate);
				}
			}
		}
	}
}
