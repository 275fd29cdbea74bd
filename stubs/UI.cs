// Stand-in for the Unity engine's UI, event system and VR modules (UnityEngine.UI, UnityEngine.EventSystems,
// UnityEngine.VR): only the members the game's scripts call. There is no headset here.
namespace UnityEngine.UI {
	public class RawImage : Behaviour {
		public Texture texture;
		public Color color;
	}

	public class Toggle : Behaviour {
		public bool isOn;
	}
}

namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour { }

	public class BaseInputModule : MonoBehaviour { }

	public class StandaloneInputModule : BaseInputModule { }

	public class TouchInputModule : BaseInputModule { }

	public class PointerEventData {
		public PointerEventData (EventSystem eventSystem) { }
	}

	public interface IPointerEnterHandler {
		void OnPointerEnter (PointerEventData eventData);
	}

	public interface IPointerExitHandler {
		void OnPointerExit (PointerEventData eventData);
	}
}

namespace UnityEngine.VR {
	public static class VRDevice {
		public static bool isPresent { get { return false; } }
		public static string model { get { return string.Empty; } }
		public static string family { get { return string.Empty; } }
	}
}
