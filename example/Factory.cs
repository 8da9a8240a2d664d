// The engine's other part, for the console: builds the tea factory's scene in code, as the editor
// would, then plays commands from standard input frame by frame and prints what happens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the scene that Populate builds: objects lets command lines and tests reach any object by
/// name, and player and minigame are held so Run can print their state after each command. Build
/// must come first, since Run and Read use all three fields.
/// </summary>
public class Factory
{
	/// <summary>
	/// Filled by Make; Read looks names up here while a line is being read, so an unknown name
	/// throws KeyNotFoundException inside Run's try and the line is reported as unreadable.
	/// </summary>
	public readonly Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
	public playerScript player;
	public MinigameDynamic minigame;

	/// <summary>
	/// Reads until standard input ends, when ReadLine gives null; frames run only inside the
	/// commands, never between lines.
	/// </summary>
	public static void Main()
	{
		Factory factory = Build();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			factory.Run(line);
		}
	}

	// A fresh scene: the player at the entrance, the room's centre 10 ahead, its clickable objects
	// round that centre at eye height.
	public static Factory Build()
	{
		// Reset comes first because every new GameObject registers itself in the engine's static
		// list, and objects from an earlier build would otherwise keep receiving Start and Update.
		// Reset also switches fog off, so fog has to be turned on after it.
		Engine.Reset();
		RenderSettings.fog = true;
		Factory factory = new Factory();
		factory.Populate();
		return factory;
	}

	void Populate()
	{
		// The body starts at (0, 1, 0), the centre of the Entrance zone, whose box reaches 2
		// either way, so the first frame finds the player inside it. The Rigidbody matters: the
		// engine tests only Rigidbody positions against trigger boxes.
		GameObject body = Make("Player", null, new Vector3(0, 1, 0));
		body.AddComponent<Rigidbody>();
		AudioSource source = body.AddComponent<AudioSource>();
		player = body.AddComponent<playerScript>();
		cussing curses = body.AddComponent<cussing>();
		curses.playeraudiosource = source;
		curses.cursewords = new[] { Clip("curse 1"), Clip("curse 2"), Clip("curse 3") };
		player.moveSpeed = 5;
		player.lookSensitivity = 3;
		player.cameraRotationLimit = 85;
		player.source = source;
		// Twenty-two clips named "sound 0" to "sound 21"; the tests count them by these names.
		player.sounds = Enumerable.Range(0, 22).Select(i => Clip("sound " + i)).ToArray();
		player.cam = Make("Camera", body.transform, new Vector3(0, 0.7f, 0)).AddComponent<Camera>();
		player.groundCheck = Make("Ground Check", body.transform, new Vector3(0, -1.1f, 0)).transform;
		// Each light is a holder named "Light 0" to "Light 6" with a child named "Light" whose
		// component starts disabled; LightsOn finds the child by that exact name, and objects
		// keeps only light 0's child under it.
		player.lights = new GameObject[7];
		for (int i = 0; i < player.lights.Length; i++)
		{
			player.lights[i] = Make("Light " + i);
			Make("Light", player.lights[i].transform).AddComponent<Light>().enabled = false;
		}
		// The door starts active and the others inactive; Placeholder passes no parent, so these
		// positions are world positions.
		player.door = Placeholder("Door", new Vector3(0, 1.5f, 5), true);
		player.narrator = Placeholder("Narrator", new Vector3(0, 2, 14), false);
		player.Water3 = Placeholder("Water 3", new Vector3(3, 1, 12), false);
		player.Milk2 = Placeholder("Milk 2", new Vector3(-3, 1, 12), false);
		player.gearImage = Make("Gear Image").AddComponent<Image>();
		player.AlarmSoundSource = Make("Alarm");
		player.AlarmSoundSource.AddComponent<AudioSource>();
		player.AlarmSoundSource.AddComponent<audioScript>().sound = Clip("alarm");
		// Deactivated after its components are added, so the engine neither starts nor updates its
		// audioScript until something activates it.
		player.AlarmSoundSource.SetActive(false);

		GameObject zones = Make("Triggers");
		// Each zone is a child of this tagged object, so a zone is live only while both it and
		// this parent are active.
		zones.tag = "triggers";
		AudioSource voice = Make("Narrator Voice").AddComponent<AudioSource>();
		// Only the entrance zone starts active; the smaller room zone at the room's centre starts
		// off and is reached through entrance.nextTrigger, and both narrations speak through the
		// one Narrator Voice source.
		narrate entrance = Zone("Entrance", zones, new Vector3(0, 1, 0), 4, true).AddComponent<narrate>();
		narrate room = Zone("Enter Room", zones, new Vector3(0, 1, 10), 2, false).AddComponent<narrate>();
		entrance.narratoraudiosource = voice;
		entrance.clip = Clip("entrance narration");
		entrance.nextTrigger = room.gameObject;
		room.narratoraudiosource = voice;
		room.clip = Clip("room narration");
		// Milking, Sugar and End Game share one box 8 wide at the room's centre and all start
		// inactive; only Milking is handed to the player as a trigger.
		player.triggers = new[] { Zone("Milking", zones, new Vector3(0, 1, 10), 8, false) };
		Zone("Sugar", zones, new Vector3(0, 1, 10), 8, false);
		Zone("End Game", zones, new Vector3(0, 1, 10), 8, false);

		// Light Start stands near the entrance at (2, 1.7, 2), off the circle, and its objects
		// list holds light 0's holder.
		Clickable("Light Start", "light start", new Vector3(2, 1.7f, 2)).objects = new[] { player.lights[0].transform };
		// The twenty clickables in the room take every multiple of 18 degrees from 0 to 342
		// exactly once, so no two share a spot on the circle.
		interactableScript slot = Clickable("Gear Slot", "gear", Round(18));
		slot.gameObject.tag = "boiler";
		// Made at the slot's world position and then parented; the parent setter keeps world
		// position, so the gear stays where the slot is.
		GameObject slotGear = Placeholder("Slot Gear", slot.transform.position, true);
		slotGear.transform.parent = slot.transform;
		slotGear.AddComponent<gearScript>();
		interactableScript rightGear = Clickable("WaterTankGear (5)", "pickup", Round(36));
		interactableScript wrongGear = Clickable("WaterTankGear (2)", "pickup", Round(54));
		rightGear.isVisible = false;
		wrongGear.isVisible = false;
		// The order is slot gear, right gear, wrong gear; the tests expect WaterTankGear (5) to be
		// the one that fits.
		slot.objects = new[] { slotGear.transform, rightGear.transform, wrongGear.transform };
		Clickable("Boiler", "boiler", Round(0));

		// The udder's one AudioSource serves as player.Udder and as both of the minigame's
		// sources.
		interactableScript udder = Clickable("Udder", "udder", Round(72));
		player.Udder = udder.gameObject.AddComponent<AudioSource>();
		minigame = udder.gameObject.AddComponent<MinigameDynamic>();
		GameObject meter = Make("Milk Meter");
		meter.AddComponent<Slider>();
		minigame.txtCounter = meter.AddComponent<Text>();
		minigame.hud = meter.transform;
		// The leak starts inactive, so neither raycasts, which look only at active boxes, nor the
		// engine's updates reach it until it is switched on.
		minigame.leak = Clickable("Leak", "leak", Round(90)).gameObject;
		minigame.leak.SetActive(false);
		minigame.neutralSource = player.Udder;
		minigame.source = player.Udder;
		minigame.narratorSource = voice;
		minigame.leakBurst = Clip("leak burst");
		minigame.narratorAskedForIt = Clip("asked for it");
		minigame.Left = Clip("left pump");
		minigame.Right = Clip("right pump");
		// Two pump points 0.2 either side of the udder, in its local space.
		minigame.pumps = new[] { Make("Pump L", udder.transform, new Vector3(-0.2f, 0, 0)).transform, Make("Pump R", udder.transform, new Vector3(0.2f, 0, 0)).transform };
		minigame.UdderRap = Placeholder("Udder Rap", new Vector3(0, 3, 10), false);

		interactableScript specialBag = TeaBag("Special Tea Bag", 144);
		specialBag.special = true;
		TeaBag("Tea Bag A", 162);
		TeaBag("Tea Bag B", 180);
		// The lever's objects are the udder and the special bag's clickable child, which TeaBag
		// returns, not the bag's holder.
		Clickable("Tea Lever", "tea lever", Round(108)).objects = new[] { udder.transform, specialBag.transform };
		Clickable("Tea Dial", "tea dial", Round(126));
		interactableScript cane = Clickable("Sugar Cane", "sugar cane", Round(198));
		interactableScript hopper = Clickable("Hopper", "hopper", Round(216));
		Clickable("Sugar Button 1", "sugar button 1", Round(234));
		// Button 2's objects are the hopper and the cane.
		Clickable("Sugar Button 2", "sugar button 2", Round(252)).objects = new[] { hopper.transform, cane.transform };
		Clickable("Sugar Button 3", "sugar button 3", Round(270));
		Clickable("Water Tank Dial", "water tank dial", Round(288));
		Clickable("Tea Cup", "tea cup", Round(306));
		Clickable("Tap 1", "tap1", Round(324));
		Clickable("Tap 2", "tap2", Round(342));

		// The tray waits inactive at (0, 1, 12); its orbit camera, a child 3 behind and 1 above
		// it, sits at (0, 2, 9) in the world and stays out of play while the tray is inactive.
		player.trayAndTea = Placeholder("Tray And Tea", new Vector3(0, 1, 12), true);
		GameObject orbit = Make("Orbit Camera", player.trayAndTea.transform, new Vector3(0, 1, -3));
		orbit.AddComponent<Camera>();
		orbit.AddComponent<CameraOrbit>().target = player.trayAndTea;
		player.trayAndTea.SetActive(false);
	}

	// The first object made under a name is the one that commands find by it.
	GameObject Make(string name, Transform parent = null, Vector3 localPosition = default)
	{
		// Later objects with a name already used, such as every "Tea Bag", "Label" and "Light"
		// child, are reached only through their parents. With a null parent, localPosition is the
		// world position.
		GameObject made = new GameObject(name);
		made.transform.parent = parent;
		made.transform.localPosition = localPosition;
		objects.TryAdd(name, made);
		return made;
	}

	// No art: a MeshRenderer stands for the model.
	GameObject Placeholder(string name, Vector3 position, bool active)
	{
		GameObject made = Make(name, null, position);
		// Show reports mesh on or off only for objects that have one, which every Placeholder
		// does.
		made.AddComponent<MeshRenderer>();
		made.SetActive(active);
		return made;
	}

	static AudioClip Clip(string name)
	{
		// Each clip lasts one second, which the audio source turns into an end frame 1 / (1/60) =
		// 60 frames later: a clip started on frame 5 plays until frame 65.
		return new AudioClip(name, 1);
	}

	GameObject Zone(string name, GameObject zones, Vector3 position, float size, bool active)
	{
		// The scale is the box's size, because BoxCollider takes its extent from localScale: size
		// 8 at the room's centre (0, 1, 10) reaches from z 6 to z 14.
		GameObject zone = Make(name, zones.transform, position);
		zone.transform.localScale = new Vector3(size, size, size);
		zone.AddComponent<BoxCollider>().isTrigger = true;
		zone.SetActive(active);
		return zone;
	}

	// On a circle of radius 4 round the room's centre, at eye height, clockwise from straight ahead.
	static Vector3 Round(float degrees)
	{
		// Degree 0 gives (0, 1.7, 14), straight ahead of a player facing +z; degree 90 gives (4,
		// 1.7, 10), to the right.
		return new Vector3(4 * (float)Math.Sin(degrees * Mathf.Deg2Rad), 1.7f, 10 + 4 * (float)Math.Cos(degrees * Mathf.Deg2Rad));
	}

	interactableScript Clickable(string name, string type, Vector3 position)
	{
		GameObject made = Placeholder(name, position, true);
		// Put on the layer the engine assigns to "Interactable", so a raycast masked to that layer
		// can hit its box.
		made.layer = LayerMask.NameToLayer("Interactable");
		// A half-size scale makes the clickable box 0.5 wide on each side.
		made.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		made.AddComponent<BoxCollider>();
		interactableScript script = made.AddComponent<interactableScript>();
		script.type = type;
		return script;
	}

	/// <summary>
	/// Three objects stand at the same point: a holder with the bag's own name and the "teabags"
	/// tag but no collider, a clickable child named "Tea Bag" that starts ignored, and a label
	/// under that child. objects keeps the holder, so "look Special Tea Bag" aims at it, and the
	/// tests reach the clickable through FindChild("Tea Bag").
	/// </summary>
	interactableScript TeaBag(string name, float degrees)
	{
		GameObject bag = Make(name, null, Round(degrees));
		bag.tag = "teabags";
		interactableScript script = Clickable("Tea Bag", "tea bag", Round(degrees));
		script.transform.parent = bag.transform;
		script.ignore = true;
		GameObject label = Placeholder("Label", Round(degrees), true);
		label.transform.parent = script.transform;
		script.objects = new[] { label.transform };
		return script;
	}

	// One command; a line that cannot be read is reported and skipped.
	public void Run(string line)
	{
		// Blank lines and lines starting with # run no frame and print nothing.
		line = line.Trim();
		if (line == string.Empty || line.StartsWith("#"))
		{
			return;
		}
		Action command;
		try
		{
			// words is split on single spaces and rest is everything after the first space; a
			// one-word line has no space, IndexOf gives -1 and rest is the whole line. A parse
			// failure, a failed lookup or an unknown command is thrown by Read here, before any
			// frame runs.
			command = Read(line.Split(' '), line.Substring(line.IndexOf(' ') + 1));
		}
		catch (Exception)
		{
			Console.WriteLine("cannot read: " + line);
			return;
		}
		command();
		// The invariant culture makes numbers print with a dot whatever the machine's locale;
		// heading is the body's yaw to whole degrees.
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[frame {0}] player at {1} heading {2:F0}, canMove {3}, freezePosition {4}, holding '{5}', lights on: {6}, milking score {7:F1}",
			Time.frameCount, player.transform.position, player.transform.eulerAngles.y, player.canMove, player.freezePosition, player.inventory,
			LightsOn(), minigame.currentScore));
	}

	// The indices of the player's lights that are on, spaced.
	public string LightsOn()
	{
		// Lights 1 and 2 on give "1 2"; none on gives an empty string.
		return string.Join(" ", Enumerable.Range(0, player.lights.Length).Where(i => player.lights[i].transform.FindChild("Light").GetComponent<Light>().enabled));
	}

	Action Read(string[] words, string rest)
	{
		switch (words[0])
		{
			case "wait":
				// "wait 70" runs seventy frames; a negative count runs none.
				int frames = int.Parse(rest);
				return () => Frames(frames);
			case "hold":
				// The axis name may contain spaces, so it is every word between the command and
				// the last two: "hold Mouse X 10 3" gives axis "Mouse X", value 10, held for 3
				// frames.
				string axis = string.Join(" ", words, 1, words.Length - 3);
				float value = float.Parse(words[words.Length - 2], CultureInfo.InvariantCulture);
				int held = int.Parse(words[words.Length - 1]);
				return () => Hold(axis, value, held);
			case "key":
				// Only the names in the engine's KeyCode enum parse. Each press is followed by two
				// frames, the second with the key up because presses are cleared after one frame,
				// so "key Z 70" takes 140 frames.
				KeyCode key = Enum.Parse<KeyCode>(words[1]);
				int presses = words.Length > 2 ? int.Parse(words[2]) : 1;
				return () =>
				{
					for (int i = 0; i < presses; i++)
					{
						Input.PressKey(key);
						Frames(2);
					}
				};
			case "button":
				return () =>
				{
					// rest is the button name, so "button Curse" presses Curse for one frame.
					Input.PressButton(rest);
					Frames(1);
				};
			case "click":
				return () =>
				{
					Input.PressMouseButton(0);
					Frames(1);
				};
			case "look":
				// The name is looked up while reading, so an unknown one is reported as unreadable
				// instead of failing when the command runs.
				GameObject target = objects[rest];
				return () => Look(target);
			case "show":
				GameObject shown = objects[rest];
				// shown is captured now; if the object is destroyed before the command runs, Show
				// reports it gone.
				return () => Show(rest, shown);
		}
		throw new FormatException(words[0]);
	}

	void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame();
		}
	}

	void Hold(string axis, float value, int frames)
	{
		// The engine keeps an axis's value until it is set again, so Hold puts it back to 0 after
		// the frames run.
		Input.SetAxis(axis, value);
		Frames(frames);
		Input.SetAxis(axis, 0);
	}

	// Turns the player's camera to face the target through the mouse look in playerScript.
	void Look(GameObject target)
	{
		Transform eye = player.cam.transform;
		Vector3 toTarget = target.transform.position - eye.position;
		// Atan2(x, z) makes 0 degrees +z and 90 degrees +x, matching Round's layout; pitch is
		// negated because a positive x angle tips the view down.
		float heading = (float)Math.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg;
		float pitch = -(float)Math.Asin(toTarget.normalized.y) * Mathf.Rad2Deg;
		// The camera's current pitch, folded from 0..360 into -180..180, minus the target pitch,
		// over lookSensitivity; the tests expect -10 held for one frame to move the camera's x
		// angle from 0 to 30. It is set before Hold so that it acts in the same frame as the turn.
		Input.SetAxis("Mouse Y", ((eye.localEulerAngles.x + 180) % 360 - 180 - pitch) / player.lookSensitivity);
		// C#'s % keeps the sign of the dividend, so 540 is added to make the value positive before
		// the second % and the shift by 180, leaving the shortest turn in -180..180. From heading
		// 0 to the udder at 72 degrees: (72 + 540) % 360 - 180 = 72, held as 72 / 3 = 24 for one
		// frame; a target at 350 gives -10 instead, a short turn left.
		Hold("Mouse X", (((heading - player.transform.eulerAngles.y) % 360 + 540) % 360 - 180) / player.lookSensitivity, 1);
		Input.SetAxis("Mouse Y", 0);
	}

	static void Show(string name, GameObject shown)
	{
		// The engine's null test also holds for destroyed objects, so an object removed from the
		// scene but still in objects prints as gone.
		if (shown == null)
		{
			Console.WriteLine(name + ": gone");
			return;
		}
		string text = string.Format("{0}: {1}, position {2}, rotation {3}", name, shown.activeInHierarchy ? "active" : "inactive", shown.transform.position, shown.transform.eulerAngles);
		if (shown.GetComponent<MeshRenderer>() != null)
		{
			text += ", mesh " + (shown.GetComponent<MeshRenderer>().enabled ? "on" : "off");
		}
		if (shown.GetComponent<Light>() != null)
		{
			text += ", light " + (shown.GetComponent<Light>().enabled ? "on" : "off");
		}
		Console.WriteLine(text);
	}
}
