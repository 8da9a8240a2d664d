// Stand-in for the Unity engine: vector and rotation maths, handed on to System.Numerics.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero
		{
			get { return new Vector3(0, 0, 0); }
		}

		public static Vector3 up
		{
			get { return new Vector3(0, 1, 0); }
		}

		public float magnitude
		{
			get { return ((System.Numerics.Vector3)this).Length(); }
		}

		// Too short a vector normalizes to zero, as in the engine.
		public Vector3 normalized
		{
			get { return magnitude > 1E-05f ? System.Numerics.Vector3.Normalize(this) : zero; }
		}

		public static implicit operator System.Numerics.Vector3(Vector3 v)
		{
			return new System.Numerics.Vector3(v.x, v.y, v.z);
		}

		public static implicit operator Vector3(System.Numerics.Vector3 v)
		{
			return new Vector3(v.X, v.Y, v.Z);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return (System.Numerics.Vector3)a + (System.Numerics.Vector3)b;
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return (System.Numerics.Vector3)a - (System.Numerics.Vector3)b;
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return (System.Numerics.Vector3)a * d;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Quaternion
	{
		System.Numerics.Quaternion value;

		Quaternion(System.Numerics.Quaternion value)
		{
			this.value = value;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(System.Numerics.Quaternion.Identity); }
		}

		// z first, then x, then y, in degrees.
		public static Quaternion Euler(float x, float y, float z)
		{
			return new Quaternion(System.Numerics.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			return new Quaternion(System.Numerics.Quaternion.CreateFromAxisAngle(axis.normalized, angle * Mathf.Deg2Rad));
		}

		// Faces along forward with the world up above.
		public static Quaternion LookRotation(Vector3 forward)
		{
			return Euler(-(float)Math.Asin(forward.normalized.y) * Mathf.Rad2Deg, (float)Math.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			return new Quaternion(System.Numerics.Quaternion.Inverse(rotation.value));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.value * b.value);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			return System.Numerics.Vector3.Transform(point, rotation.value);
		}

		// Each angle from 0 to 360, read back from where the rotation takes the axes.
		public Vector3 eulerAngles
		{
			get
			{
				Vector3 forward = this * new Vector3(0, 0, 1);
				Vector3 right = this * new Vector3(1, 0, 0);
				Vector3 up = this * Vector3.up;
				return new Vector3(Degrees(Math.Asin(Mathf.Clamp(-forward.y, -1, 1))), Degrees(Math.Atan2(forward.x, forward.z)), Degrees(Math.Atan2(right.y, up.y)));
			}
		}

		static float Degrees(double radians)
		{
			return ((float)radians * Mathf.Rad2Deg + 360) % 360;
		}
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)Math.PI / 180;
		public const float Rad2Deg = 180 / (float)Math.PI;

		public static float Clamp(float value, float min, float max)
		{
			return Math.Clamp(value, min, max);
		}
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random();

		public static float value
		{
			// NextDouble never returns 1, so values lie in [0, 1), whereas Unity's Random.value
			// can also be 1.
			get { return (float)generator.NextDouble(); }
		}

		// The upper bound is excluded.
		public static int Range(int min, int max)
		{
			return generator.Next(min, max);
		}
	}
}
