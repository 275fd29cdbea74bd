/*
 * Cycles the attached RawImage through a texture array at a fixed frame rate, wrapping back to the
 * first texture after the last.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIprogressBarAnimation : MonoBehaviour {

	public Texture[] animationTex;
	int currentFrame = 0;
	RawImage ri;
	public float fps;
	float nextChangeTime = 0;

	// Use this for initialization
	void Start () {
		ri = GetComponent<RawImage> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.time > nextChangeTime)
		{
			currentFrame ++;
			if (currentFrame >= animationTex.Length)
			{
				currentFrame = 0;
			}

			ri.texture = animationTex[currentFrame];	
			// Schedules the next swap 1/fps seconds ahead; for example, fps 10 gives 0.1 seconds.
			nextChangeTime = Time.time + (1/fps);
		}

	}
}
