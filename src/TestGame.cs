using UnityEngine;

public class TestGame : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {

	}

        void OnGUI() {
                if (GUI.Button(new Rect(0,0,300,100), "Reset"))
                {
                        // Reloads the scene at build index 0, the first level.
                        Application.LoadLevel(0);
                }
        }
}
