/*
 * While startime is set, adds frame time into an hours:minutes:seconds count and writes it to the
 * attached GUIText.
 */
using UnityEngine;

public class LabelTimer : MonoBehaviour {
	private string timedis;
	private float sec;
	private int min;
	private int hou;
	public bool startime;

	// Use this for initialization
	void Start () {
		sec = 0;
		min = 0;
		hou = 0;
	}
	
	// Update is called once per frame
	void Update () {
	
		if(startime)
		{
			sec+= Time.deltaTime;

			// The carry happens at 60 whole seconds, and any fraction past that is dropped.
			if(Mathf.Floor(sec)>= 60 )
			{
				sec = 0;
				min+=1;
			}

			if(min >=60)
			{
				min = 0;
				hou+=1;
			}

			timedis = hou.ToString()+":"+min.ToString()+":"+Mathf.Floor(sec).ToString();

			transform.GetComponent<GUIText>().text = timedis;


		}

	}
}
