// Stand-in for the Unity engine: sound written as lines, boxes for physics, and the parts with nothing to draw.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public float length { get; private set; }
	}

	// The loudspeaker: each clip that starts is written as "sound: <clip name>".
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		int clipEnd;
		readonly List<int> oneShotEnds = new List<int>();

		// True while any clip started here still has time to run, from the frame it starts.
		public bool isPlaying
		{
			get { return clipEnd > Time.frameCount || oneShotEnds.Any(end => end > Time.frameCount); }
		}

		public void Play()
		{
			clipEnd = Start(clip);
		}

		public void PlayOneShot(AudioClip oneShot)
		{
			oneShotEnds.Add(Start(oneShot));
		}

		public void Stop()
		{
			clipEnd = 0;
			oneShotEnds.Clear();
		}

		static int Start(AudioClip started)
		{
			Console.WriteLine("sound: " + started.name);
			return Time.frameCount + (int)Math.Round(started.length / Time.deltaTime);
		}
	}

	public class Light : Behaviour
	{
	}

	public class MeshRenderer : Behaviour
	{
	}

	public class Camera : Behaviour
	{
	}

	// Moves by its velocity in each frame's physics step.
	public class Rigidbody : Component
	{
		public Vector3 velocity;

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void MoveRotation(Quaternion rot)
		{
			transform.rotation = rot;
		}
	}

	// An axis-aligned box at its transform's position, sized by its localScale.
	public class BoxCollider : Component
	{
		public bool isTrigger;

		internal bool Contains(Vector3 point)
		{
			System.Numerics.Vector3 offset = System.Numerics.Vector3.Abs(point - transform.position);
			System.Numerics.Vector3 half = transform.localScale * 0.5f;
			return offset.X <= half.X && offset.Y <= half.Y && offset.Z <= half.Z;
		}

		// The distance along the ray to the box; a ray that starts inside does not hit it.
		internal bool Hit(Vector3 origin, Vector3 direction, out float distance)
		{
			System.Numerics.Vector3 half = transform.localScale * 0.5f;
			System.Numerics.Vector3 low = ((System.Numerics.Vector3)(transform.position - origin) - half) / direction;
			System.Numerics.Vector3 high = ((System.Numerics.Vector3)(transform.position - origin) + half) / direction;
			System.Numerics.Vector3 near = System.Numerics.Vector3.Min(low, high);
			System.Numerics.Vector3 far = System.Numerics.Vector3.Max(low, high);
			distance = Math.Max(Math.Max(near.X, near.Y), near.Z);
			return distance >= 0 && distance <= Math.Min(Math.Min(far.X, far.Y), far.Z);
		}
	}

	public struct RaycastHit
	{
		public Transform transform;
	}

	public static class Physics
	{
		// The nearest box on the mask's layers within maxDistance.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float nearest = maxDistance;
			foreach (BoxCollider box in Engine.Active<BoxCollider>())
			{
				float distance;
				if ((layerMask & (1 << box.gameObject.layer)) != 0 && box.Hit(origin, direction.normalized, out distance) && distance <= nearest)
				{
					nearest = distance;
					hitInfo.transform = box.transform;
				}
			}
			return hitInfo.transform != null;
		}

		public static bool Linecast(Vector3 start, Vector3 end)
		{
			RaycastHit hitInfo;
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, ~0);
		}
	}
}
