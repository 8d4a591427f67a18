// Stand-in for the Unity engine: the value types and the random numbers the game uses.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x;
		public float y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public float magnitude {
			get { return (float)Math.Sqrt (x * x + y * y); }
		}

		public Vector2 normalized {
			get { return magnitude > 0f ? this / magnitude : new Vector2 (0f, 0f); }
		}

		public static Vector2 operator + (Vector2 a, Vector2 b) {
			return new Vector2 (a.x + b.x, a.y + b.y);
		}

		public static Vector2 operator - (Vector2 a, Vector2 b) {
			return new Vector2 (a.x - b.x, a.y - b.y);
		}

		public static Vector2 operator * (Vector2 a, float d) {
			return new Vector2 (a.x * d, a.y * d);
		}

		public static Vector2 operator * (float d, Vector2 a) {
			return a * d;
		}

		public static Vector2 operator / (Vector2 a, float d) {
			return new Vector2 (a.x / d, a.y / d);
		}

		public static implicit operator Vector2 (Vector3 v) {
			return new Vector2 (v.x, v.y);
		}

		public static implicit operator Vector3 (Vector2 v) {
			return new Vector3 (v.x, v.y, 0f);
		}

		public override string ToString () {
			return "(" + x.ToString ("F1") + ", " + y.ToString ("F1") + ")";
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public static Vector3 zero {
			get { return new Vector3 (0f, 0f, 0f); }
		}

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator * (float d, Vector3 a) {
			return a * d;
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	/// <summary>
	/// Nothing is drawn, so a sprite's rectangle is not kept.
	/// </summary>
	public struct Rect {
		public Rect (float x, float y, float width, float height) {
		}
	}

	public static class Random {
		static System.Random generator = new System.Random ();

		public static void InitState (int seed) {
			generator = new System.Random (seed);
		}

		/// <summary>
		/// From min up to but not including max; min when max is not above it.
		/// </summary>
		public static int Range (int min, int max) {
			return generator.Next (min, Math.Max (min, max));
		}

		/// <summary>
		/// From min to max, both included.
		/// </summary>
		public static float Range (float min, float max) {
			return min + (max - min) * generator.Next (0, 1000001) / 1000000f;
		}
	}
}
