// Stand-in for the Unity engine: the frame loop, time, input and the console, written from what src/ calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// The host's handle on the engine: one call runs a frame, one clears everything.
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly HashSet<(Rigidbody, BoxCollider)> inside = new HashSet<(Rigidbody, BoxCollider)>();

		internal static IEnumerable<T> Active<T>()
		{
			return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
		}

		public static void Reset()
		{
			objects.Clear();
			destroyQueue.Clear();
			inside.Clear();
			Input.Clear(true);
			Debug.lastMessage = null;
			Time.frameCount = 0;
			RenderSettings.fog = false;
			Cursor.lockState = CursorLockMode.None;
		}

		public static void Frame()
		{
			foreach (MonoBehaviour behaviour in Active<MonoBehaviour>())
			{
				if (behaviour.enabled && !behaviour.started)
				{
					behaviour.started = true;
					Send(behaviour, "Start", null);
				}
			}
			List<BoxCollider> boxes = objects.SelectMany(o => o.components.OfType<BoxCollider>()).ToList();
			foreach (Rigidbody body in Active<Rigidbody>())
			{
				body.transform.position += body.velocity * Time.deltaTime;
				foreach (BoxCollider box in boxes)
				{
					if (!box.isTrigger || !box.gameObject.activeInHierarchy || !box.Contains(body.transform.position))
					{
						inside.Remove((body, box));
					}
					else if (inside.Add((body, box)))
					{
						foreach (MonoBehaviour behaviour in box.gameObject.components.Concat(body.gameObject.components).OfType<MonoBehaviour>().ToList())
						{
							// Both the trigger's and the body's behaviours are sent the trigger
							// box, and the body needs no collider of its own; in Unity each side
							// is given the other's collider and both need one.
							Send(behaviour, "OnTriggerEnter", box);
						}
					}
				}
			}
			foreach (MonoBehaviour behaviour in Active<MonoBehaviour>())
			{
				if (behaviour.started && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
				{
					Send(behaviour, "Update", null);
				}
			}
			foreach (Object obj in destroyQueue)
			{
				Remove(obj);
			}
			destroyQueue.Clear();
			Input.Clear(false);
			Time.frameCount++;
		}

		// As the engine sends its messages: by name, with or without the parameter.
		static void Send(MonoBehaviour behaviour, string message, object argument)
		{
			MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null)
			{
				method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { argument }, null);
			}
		}

		static void Remove(Object obj)
		{
			obj.destroyed = true;
			if (obj is Component component)
			{
				component.gameObject.components.Remove(component);
				return;
			}
			GameObject gameObject = (GameObject)obj;
			foreach (Component part in gameObject.components)
			{
				part.destroyed = true;
			}
			foreach (Transform child in gameObject.transform.children.ToList())
			{
				Remove(child.gameObject);
			}
			gameObject.transform.parent = null;
			objects.Remove(gameObject);
		}
	}

	public static class Time
	{
		public static int frameCount;

		public static float deltaTime
		{
			// Every frame lasts exactly 1/60 second here, unlike Unity, where deltaTime varies
			// from frame to frame.
			get { return 1f / 60; }
		}
	}

	// Messages go to standard output; one equal to the message just before it is collapsed.
	public static class Debug
	{
		internal static string lastMessage;

		public static void Log(object message)
		{
			string text = message.ToString();
			if (text != lastMessage)
			{
				Console.WriteLine(text);
			}
			lastMessage = text;
		}
	}

	public enum KeyCode
	{
		Space,
		X,
		Z
	}

	// A press lasts for the next frame only; an axis keeps its value until it is set again.
	public static class Input
	{
		static readonly HashSet<string> pressed = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool GetKeyDown(KeyCode key)
		{
			return pressed.Contains("key " + key);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return pressed.Contains("button " + buttonName);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return pressed.Contains("mouse " + button);
		}

		public static float GetAxisRaw(string axisName)
		{
			float value;
			axes.TryGetValue(axisName, out value);
			return value;
		}

		public static void PressKey(KeyCode key)
		{
			pressed.Add("key " + key);
		}

		public static void PressButton(string buttonName)
		{
			pressed.Add("button " + buttonName);
		}

		public static void PressMouseButton(int button)
		{
			pressed.Add("mouse " + button);
		}

		public static void SetAxis(string axisName, float value)
		{
			axes[axisName] = value;
		}

		internal static void Clear(bool axesToo)
		{
			pressed.Clear();
			if (axesToo)
			{
				axes.Clear();
			}
		}
	}

	public enum CursorLockMode
	{
		None,
		Locked
	}

	public static class Cursor
	{
		public static CursorLockMode lockState;
	}

	public static class RenderSettings
	{
		public static bool fog;
	}

	public static class LayerMask
	{
		/// <summary>
		/// Fixed layer numbers, unlike Unity, which reads layer names from the project's settings.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default":
					return 0;
				case "Interactable":
					return 8;
				default:
					return -1;
			}
		}
	}
}
