using UnityEngine.EventSystems;

// The VR gaze input module on the EventSystem; SyranexTrial2 switches it off while its panel is open.
public class VRInputModule : BaseInputModule {
}
