// The host (not engine API): stands in for the engine's player loop. Tests and the example drive the game
// through it: the level builders, the resources, simulated 0.02 s frames, clicks, keys, gaze, trigger contacts
// and the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine {
	public static class Player {
		public static List<Action> levels = new List<Action>();
		public static Dictionary<string, Object> resources = new Dictionary<string, Object>();

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
		internal static List<Component> pending;
		internal static bool building, inFrame;
		internal static int frameCount, levelToLoad = -1;
		internal static double now, levelLoadTime;
		internal static float[] click;
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		static GameObject gazed;

		public static void Run (float seconds) {
			for (int n = (int)Math.Round(seconds / Time.deltaTime); n > 0; n--) Frame();
		}

		static void Frame () {
			inFrame = true;
			frameCount++;
			now = frameCount * 0.02;
			down = pressed;
			pressed = new HashSet<KeyCode>();
			foreach (MonoBehaviour m in Behaviours()) if (!m.started && Alive(m)) { m.started = true; m.Send("Start"); }
			foreach (MonoBehaviour m in Behaviours()) if (m.started && Alive(m)) m.Send("Update");
			foreach (var i in invokes.ToArray()) if (now >= i.due - 1e-6 && invokes.Remove(i)) i.owner.Send(i.method);
			Resume(false);
			foreach (MonoBehaviour m in Behaviours()) if (m.started && Alive(m)) m.Send("OnGUI");
			click = null;
			Resume(true);
			down.Clear();
			inFrame = false;
			if (levelToLoad >= 0) Load();
		}

		static MonoBehaviour[] Behaviours () {
			return Scene().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.awoken).ToArray();
		}
		static bool Alive (MonoBehaviour m) { return !m.destroyed && m.enabled && m.gameObject.activeInHierarchy; }
		static void Resume (bool endOfFrame) {
			foreach (Coroutine c in routines.ToArray()) if (routines.Contains(c) && c.Ready(endOfFrame)) c.Step();
		}

		// Every object but those registered as resources (prefabs), which are no part of the scene.
		internal static GameObject[] Scene () { return objects.Where(g => !resources.ContainsValue(Root(g))).ToArray(); }
		static GameObject Root (GameObject g) { return g.transform.parent == null ? g : Root(g.transform.parent.gameObject); }

		internal static void Load () {
			int level = levelToLoad;
			levelToLoad = -1;
			foreach (GameObject g in Scene().Where(g => g.transform.parent == null && !g.kept)) Object.Destroy(g);
			Application.loadedLevel = level;
			levelLoadTime = now;
			building = true;
			pending = new List<Component>();
			try {
				levels[level]();
			} finally {
				building = false;
			}
			foreach (MonoBehaviour m in pending.OfType<MonoBehaviour>()) if (!m.awoken && !m.destroyed && m.gameObject.activeInHierarchy) Wake(m);
		}

		internal static void Wake (MonoBehaviour m) {
			if (!m.awoken) { m.awoken = true; m.Send("Awake"); }
			if (m.enabled && !m.destroyed) m.Send("OnEnable");
		}
		internal static void Activate (GameObject g) {
			if (!g.active) return;
			foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToArray()) Wake(m);
			foreach (Transform child in g.transform) Activate(child.gameObject);
		}
		internal static void Deactivate (GameObject g) {
			foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>()) Stop(m);
			foreach (Transform child in g.transform) Deactivate(child.gameObject);
		}
		internal static void End (Component c) {
			c.destroyed = true;
			if (c is MonoBehaviour m) {
				Stop(m);
				if (m.awoken) m.Send("OnDestroy");
			}
		}
		static void Stop (MonoBehaviour m) {
			routines.RemoveAll(c => c.owner == m);
			invokes.RemoveAll(i => i.owner == m);
		}

		public static void Click (float x, float y) { click = new[] { x, y }; }
		public static void Press (KeyCode key) { pressed.Add(key); }

		public static void Gaze (GameObject target) {
			if (gazed != null && gazed.activeInHierarchy)
				foreach (IPointerExitHandler h in gazed.components.OfType<IPointerExitHandler>().ToArray()) h.OnPointerExit(new PointerEventData(null));
			gazed = target;
			if (target != null && target.activeInHierarchy)
				foreach (IPointerEnterHandler h in target.components.OfType<IPointerEnterHandler>().ToArray()) h.OnPointerEnter(new PointerEventData(null));
		}

		// The physics' part: each side gets OnTriggerEnter with the other's collider, where it has one.
		public static void Enter (GameObject mover, GameObject trigger) {
			Touch(trigger, mover);
			Touch(mover, trigger);
		}
		static void Touch (GameObject g, GameObject other) {
			Collider collider = other.GetComponent<Collider>();
			if (collider == null) return;
			foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToArray()) if (Alive(m)) m.Send("OnTriggerEnter", collider);
		}

		// A fresh start of the game: every object destroyed, PlayerPrefs emptied, time back to 0.
		public static void Clear () {
			foreach (GameObject g in Scene().Where(g => g.transform.parent == null)) Object.Destroy(g);
			routines.Clear();
			invokes.Clear();
			PlayerPrefs.DeleteAll();
			frameCount = 0;
			levelToLoad = -1;
			now = levelLoadTime = 0;
			click = null;
			pressed.Clear();
			gazed = null;
			Application.loadedLevel = 0;
		}

		// Typed commands, one a line: wait SECONDS, click X Y, key NAME, gaze NAME | none, enter MOVER TRIGGER.
		public static void Play (TextReader input) {
			for (string line; (line = input.ReadLine()) != null; ) {
				string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				try {
					switch (w.Length > 0 ? w[0] + " " + w.Length : "") {
						case "wait 2": Run(Number(w[1])); break;
						case "click 3": Click(Number(w[1]), Number(w[2])); break;
						case "key 2": Press(Enum.Parse<KeyCode>(w[1])); break;
						case "gaze 2": Gaze(w[1] == "none" ? null : Named(w[1])); break;
						case "enter 3": Enter(Named(w[1]), Named(w[2])); break;
						default: throw new FormatException("unknown command");
					}
				} catch (Exception e) when (e is FormatException || e is ArgumentException) {
					Console.Error.WriteLine("Skipped \"" + line + "\": " + e.Message);
				}
			}
		}
		static float Number (string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		static GameObject Named (string name) { return GameObject.Find(name) ?? throw new ArgumentException("no active object " + name); }
	}
}
