// Stand-in for the Unity engine's value types and enums: only the members the game's scripts call.
using System;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}
	}

	// Keeps the Euler angles it was made from, each in [0, 360).
	public struct Quaternion {
		Vector3 angles;
		public Vector3 eulerAngles { get { return angles; } }
		/// <summary>
		/// Unity turns the angles into a rotation, so eulerAngles can come back as another
		/// equivalent triple (x 120 reads as 60 with y and z at 180). Here they come back as given,
		/// only wrapped, so -30 reads as 330.
		/// </summary>
		public static Quaternion Euler (Vector3 euler) {
			return new Quaternion { angles = new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)) };
		}
		static float Wrap (float angle) {
			angle %= 360;
			return angle < 0 ? angle + 360 : angle;
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color Lerp (Color x, Color y, float t) {
			t = Mathf.Clamp01(t);
			return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
		}
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		internal bool Contains (float px, float py) { return px >= x && px < x + width && py >= y && py < y + height; }
	}

	public static class Mathf {
		public static float Floor (float f) { return (float)Math.Floor(f); }
		public static float Max (float a, float b) { return a > b ? a : b; }
		public static float Min (float a, float b) { return a < b ? a : b; }
		public static int RoundToInt (float f) { return (int)Math.Round(f); }
		internal static float Clamp01 (float t) { return t < 0 ? 0 : t > 1 ? 1 : t; }
	}

	public class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture {
		public Texture2D (int width, int height) { this.width = width; this.height = height; }
	}

	/// <summary>
	/// Members here are numbered from zero, unlike Unity's KeyCode and RuntimePlatform, so casts to
	/// int differ.
	/// </summary>
	public enum KeyCode { F5, F6 }
	public enum TextAnchor { MiddleCenter }
	public enum ScaleMode { ScaleAndCrop }
	public enum CameraClearFlags { SolidColor }
	public enum RuntimePlatform { Android, LinuxPlayer }
	public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Russian, Spanish, Unknown }
}
