// Stand-in for the Unity engine's built-in components: only the members the game's scripts call.
// Nothing is rendered or heard: each keeps the state the scripts set and read.
namespace UnityEngine {
	// Plays a clip by name until it is stopped; there are no clips to run out.
	public class Animation : Behaviour {
		string playing;
		public bool Play (string animation) { playing = animation; return true; }
		public bool IsPlaying (string name) { return playing != null && playing == name; }
		public void Stop () { playing = null; }
	}

	public class AudioSource : Behaviour {
		public float time;
		public bool isPlaying { get; private set; }
		public void Play () { isPlaying = true; }
		public void Pause () { isPlaying = false; }
		public void Stop () { isPlaying = false; time = 0; }
	}

	public class ParticleSystem : Component {
		public bool enableEmission = true;
	}

	public class Camera : Behaviour {
		public CameraClearFlags clearFlags;
		public Color backgroundColor;
	}

	public class Material {
		public Color color = new Color(1, 1, 1, 1);
	}

	public class Renderer : Component {
		public Material material = new Material();
	}

	public class GUIText : Behaviour {
		public string text;
	}

	public class Collider : Component { }

	public class BoxCollider : Collider { }

	public class CanvasGroup : Component {
		public float alpha = 1;
	}
}
