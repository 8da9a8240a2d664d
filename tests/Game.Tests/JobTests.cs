/*
 * Plays the factory scene through Factory.Run, with the same command lines the console reads, and
 * checks the game's state and printed output after each step. xUnit makes a new instance for each
 * test, so each test gets a fresh scene built on a reset engine. Console output goes into a
 * StringWriter so that Heard can count the "sound:" lines the audio sources print. The command
 * arrays build on one another: Milked extends IntoRoom and SpecialBagTaken extends Milked, while
 * Sweetened is played after one of them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Each test plays the console host's scene with its commands, as a player would.
public class JobTests
{
	/// <summary>
	/// The walk into the room: wait out the one-second entrance narration, light the room, face the
	/// boiler, walk 120 frames, wait, then walk 12 more.
	/// </summary>
	static readonly string[] IntoRoom = { "wait 70", "look Light Start", "click", "wait 70", "look Boiler", "hold Vertical 1 120", "wait 140", "hold Vertical 1 12" };
	/// <summary>
	/// "key Z 70" means 70 presses over 140 frames.
	/// </summary>
	static readonly string[] Milked = IntoRoom.Concat(new[] { "look Udder", "click", "key Z 70", "wait 140" }).ToArray();
	static readonly string[] SpecialBagTaken = Milked.Concat(new[] { "look Tea Lever", "click", "wait 70", "look Special Tea Bag", "click", "wait 140" }).ToArray();
	/// <summary>
	/// Cane, hopper, then buttons 1 and 3.
	/// </summary>
	static readonly string[] Sweetened = { "look Sugar Cane", "click", "look Hopper", "click", "look Sugar Button 1", "click", "look Sugar Button 3", "click" };

	/// <summary>
	/// Runs before the constructor body, so anything printed while building is not captured.
	/// </summary>
	readonly Factory game = Factory.Build();
	readonly StringWriter output = new StringWriter();

	public JobTests()
	{
		// Run's status lines, Show, Debug.Log and each audio source's "sound:" lines all land in
		// output.
		Console.SetOut(output);
	}

	void Play(params string[] commands)
	{
		foreach (string command in commands)
		{
			game.Run(command);
		}
	}

	void Use(string name)
	{
		Play("look " + name, "click");
	}

	int Heard(string clip)
	{
		// Counts whole lines equal to "sound: " plus the clip name; TrimEnd drops the \r that a
		// Windows line ending leaves after splitting on \n.
		return output.ToString().Split('\n').Count(line => line.TrimEnd() == "sound: " + clip);
	}

	GameObject Get(string name)
	{
		// Throws KeyNotFoundException for a name Factory never made.
		return game.objects[name];
	}

	interactableScript Script(string name)
	{
		return Get(name).GetComponent<interactableScript>();
	}

	interactableScript Bag(string name)
	{
		// The clickable is the holder's direct child named "Tea Bag", not the holder that objects
		// keeps.
		return Get(name).transform.FindChild("Tea Bag").GetComponent<interactableScript>();
	}

	[Fact]
	public void WalkingAndLookingFollowTheAxes()
	{
		// The player cannot move while the entrance narration plays, so 30 frames of forward input
		// leave z at 0.
		Play("hold Vertical 1 30");
		Assert.Equal(0f, game.player.transform.position.z);
		// After 70 frames in all, the narration has ended; Mouse X 10 for 3 frames with
		// lookSensitivity 3 is expected to turn 90 degrees, 30 a frame.
		Play("wait 40", "hold Mouse X 10 3", "hold Vertical 1 13");
		Assert.Equal(90f, game.player.transform.eulerAngles.y, 1);
		Assert.Equal(1f, game.player.transform.position.x, 2);
		Play("hold Mouse Y -10 1");
		Assert.Equal(30f, game.player.cam.transform.localEulerAngles.x, 1);
		// Five more frames would pass 85, so the camera is held at cameraRotationLimit.
		Play("hold Mouse Y -10 5");
		Assert.Equal(85f, game.player.cam.transform.localEulerAngles.x, 1);
	}

	[Fact]
	public void EntranceNarrationHoldsThePlayerThenOpensTheRoomZone()
	{
		// The entrance zone fires on the very first frame because the player starts inside it.
		Play("wait 1");
		Assert.Equal(1, Heard("entrance narration"));
		Assert.False(game.player.canMove);
		Assert.Equal(1, game.player.progress);
		// 66 frames in all, past the 60 frames of the one-second clip.
		Play("wait 65");
		Assert.False(Get("Entrance").activeSelf);
		Assert.True(Get("Enter Room").activeSelf);
		Assert.True(game.player.canMove);
	}

	[Fact]
	public void SpaceCutsTheNarrationShort()
	{
		// "key Space" takes two frames.
		Play("wait 5", "key Space");
		Assert.True(game.player.canMove);
		Assert.True(Get("Enter Room").activeSelf);
	}

	[Fact]
	public void RoomNarrationWaitsForTheLightsAndPlaysOnce()
	{
		// Walking in before Light Start brings no room narration yet.
		Play("wait 70", "look Boiler", "hold Vertical 1 120", "wait 40");
		Assert.Equal(0, Heard("room narration"));
		Assert.False(Get("Slot Gear").GetComponent<MeshRenderer>().enabled);
		Assert.True(Script("WaterTankGear (5)").isVisible);
		Play("hold Vertical -1 40", "look Light Start", "click", "wait 70", "look Boiler", "hold Vertical 1 60", "wait 200", "hold Vertical -1 40", "hold Vertical 1 60");
		Assert.Equal(1, Heard("room narration"));
		Assert.Equal(3, game.player.progress);
	}

	[Fact]
	public void LightStartLightsTheRoomAndOpensTheDoor()
	{
		Play("wait 70");
		Use("Light Start");
		Assert.Equal("0", game.LightsOn());
		Assert.False(RenderSettings.fog);
		// == here treats a destroyed object as null, although objects still holds the door.
		Assert.True(Get("Door") == null);
		Assert.Equal(2, game.player.progress);
	}

	[Fact]
	public void LightStartDoesNothingBeforeTheEntrance()
	{
		// With the entrance zone off, the narration never plays and Light Start has no effect.
		Get("Entrance").SetActive(false);
		Play("wait 1");
		Use("Light Start");
		Assert.Equal("", game.LightsOn());
		Assert.True(RenderSettings.fog);
		Assert.True(Get("Door") != null);
	}

	[Fact]
	public void RightGearFitsTheSlotAndOpensTheMilking()
	{
		Play(IntoRoom);
		Assert.False(game.player.gearImage.enabled);
		Use("WaterTankGear (5)");
		// Looking at the slot while holding the gear, before any click, is expected to show the
		// gear image.
		Play("look Gear Slot");
		Assert.True(game.player.gearImage.enabled);
		Play("click");
		Assert.True(Get("Slot Gear").GetComponent<MeshRenderer>().enabled);
		Assert.False(Script("WaterTankGear (2)").isVisible);
		Assert.True(Get("Milking").activeSelf);
		Assert.Equal(1, Heard("sound 9"));
		Assert.Equal("2", game.LightsOn());
	}

	[Fact]
	public void HeldGearRefusesAnotherAndAWrongOneIsDiscarded()
	{
		Play(IntoRoom);
		Use("WaterTankGear (2)");
		Use("WaterTankGear (5)");
		Assert.Equal("WaterTankGear (2)", game.player.inventory);
		Assert.True(Get("WaterTankGear (5)") != null);
		Use("Gear Slot");
		// Debug.Log text goes to the same captured output.
		Assert.Contains("That's not the gear!", output.ToString());
		Assert.Equal("", game.player.inventory);
		Assert.False(Get("Milking").activeSelf);
	}

	[Fact]
	public void MilkingToAHundredFreesThePlayerThenTheLeakBursts()
	{
		Play(IntoRoom);
		Use("Udder");
		Assert.True(game.player.freezePosition);
		Assert.Equal(1, Heard("sound 1"));
		Play("key Z 10");
		// Ten presses take twenty frames.
		Assert.InRange(Get("Milk Meter").GetComponent<Slider>().value, 0.15f, 0.17f);
		Play("key X 60");
		Assert.False(game.player.freezePosition);
		Assert.True(game.player.canMove);
		Play("wait 40");
		Assert.Equal("1", game.LightsOn());
		Assert.True(Get("Leak").activeSelf);
		Assert.Equal(1, Heard("leak burst"));
		Play("wait 100");
		Assert.Equal(1, Heard("asked for it"));
	}

	[Fact]
	public void MilkingDrainsToZeroAndAClickReleasesTheFreeze()
	{
		Play(IntoRoom);
		Use("Udder");
		Play("key X");
		Assert.Equal(1, Heard("right pump"));
		Play("wait 20");
		Assert.Equal(0f, game.minigame.currentScore);
		Play("click");
		Assert.False(game.player.freezePosition);
		Use("Udder");
		Assert.True(game.player.freezePosition);
		Assert.Equal(1, Heard("sound 1"));
	}

	[Fact]
	public void ClickingTheLeakMendsIt()
	{
		Play(Milked);
		Use("Leak");
		Assert.True(Get("Leak") == null);
		Assert.Equal("3", game.LightsOn());
	}

	[Fact]
	public void AfterTheMilkingTheLeverUnlocksTheSpecialBagAndTheDialTurnsOnce()
	{
		Play(Milked);
		Use("Tea Lever");
		Assert.False(Bag("Special Tea Bag").ignore);
		// Counted first, so only the two dial uses are compared: the second, 70 frames later, adds
		// no sound.
		int dialSounds = Heard("sound 7");
		Use("Tea Dial");
		Play("wait 70");
		Use("Tea Dial");
		Assert.Equal(dialSounds + 1, Heard("sound 7"));
	}

	[Fact]
	public void BeforeTheMilkingTheLeverSpringsBack()
	{
		Play(IntoRoom);
		// Quaternion equality here is exact, so the lever must come back to exactly its resting
		// rotation.
		Quaternion rest = Get("Tea Lever").transform.rotation;
		Use("Tea Lever");
		Assert.NotEqual(rest, Get("Tea Lever").transform.rotation);
		Play("wait 130");
		Assert.Equal(rest, Get("Tea Lever").transform.rotation);
		Use("Tea Lever");
		Assert.Equal(2, Heard("sound 10"));
		Assert.True(Bag("Special Tea Bag").ignore);
	}

	[Fact]
	public void SpecialBagStartsTheHardRoundAndTheLastOfItAndTheBoilerOpensTheSugar()
	{
		Play(Milked);
		Use("Tea Lever");
		Play("wait 70");
		Use("Special Tea Bag");
		Assert.Equal("1 2", game.LightsOn());
		Assert.True(Get("Alarm").activeSelf);
		Assert.True(game.minigame.isHard);
		Use("Udder");
		Play("wait 100", "click");
		Assert.False(game.player.freezePosition);
		Assert.Equal(1, Heard("alarm"));
		Assert.True(Get("Alarm") == null);
		Play("wait 70");
		Use("Boiler");
		Assert.Equal("2", game.LightsOn());
		Play("wait 200");
		Use("Udder");
		Play("key Z 100");
		Assert.Equal("4", game.LightsOn());
		Assert.True(Get("Sugar").activeSelf);
		Assert.True(game.player.MuchBetterAudio);
	}

	[Fact]
	public void HardRoundDrainsFasterAndTheBoilerLastOpensTheSugar()
	{
		Play(SpecialBagTaken);
		Use("Udder");
		Play("key Z");
		// One press in the hard round leaves 1.6, to three decimals.
		Assert.Equal(1.6f, game.minigame.currentScore, 3);
		Assert.True(Get("Udder Rap").activeSelf);
		Play("key Z 100");
		Assert.Equal("1", game.LightsOn());
		Use("Boiler");
		Assert.Equal("4", game.LightsOn());
		Assert.True(Get("Sugar").activeSelf);
	}

	[Fact]
	public void CaneHopperAndButtonsOneAndThreeUnlockThePlainBags()
	{
		Play(IntoRoom);
		Play(Sweetened);
		Assert.Equal("3", game.LightsOn());
		Assert.False(Bag("Tea Bag A").ignore);
		Assert.True(Bag("Special Tea Bag").ignore);
	}

	[Fact]
	public void ButtonTwoEmptiesTheHopperAndTheButtonsWorkInEitherOrder()
	{
		Play(IntoRoom);
		// The first six commands stop before button 3.
		Play(Sweetened.Take(6).ToArray());
		Use("Sugar Button 2");
		Assert.False(Script("Hopper").ignore);
		Assert.True(Script("Sugar Cane").isVisible);
		Use("Sugar Button 3");
		Assert.True(Bag("Tea Bag A").ignore);
		Use("Sugar Button 1");
		Assert.False(Bag("Tea Bag A").ignore);
	}

	[Fact]
	public void TakingTheLastPlainBagLightsTheTable()
	{
		Play(SpecialBagTaken);
		Assert.False(Bag("Tea Bag A").GetComponent<MeshRenderer>().enabled);
		Assert.False(Bag("Tea Bag A").transform.FindChild("Label").GetComponent<MeshRenderer>().enabled);
		Play(Sweetened);
		Play("wait 140");
		Assert.True(Bag("Tea Bag B").GetComponent<MeshRenderer>().enabled);
		Assert.True(Bag("Tea Bag B").transform.FindChild("Label").GetComponent<MeshRenderer>().enabled);
		Use("Tea Bag A");
		Assert.True(Get("Tea Bag A") == null);
		Assert.Equal("3", game.LightsOn());
		Play("wait 70");
		Use("Tea Bag B");
		Assert.Equal("1", game.LightsOn());
		Play("wait 130");
		Assert.Equal(1, Heard("sound 18"));
	}

	[Fact]
	public void DialCupAndTapsServeTheTeaAndTheCameraCirclesTheTray()
	{
		Play(IntoRoom);
		Use("Water Tank Dial");
		Assert.Equal("5", game.LightsOn());
		Play("wait 70");
		Use("Tea Cup");
		Use("Tap 1");
		Use("Tap 2");
		Assert.Equal("6", game.LightsOn());
		Assert.True(Get("Narrator").activeSelf && Get("Tray And Tea").activeSelf && Get("End Game").activeSelf);
		// The camera is expected to keep its distance from the tray while it moves, to three
		// decimals.
		Vector3 tray = Get("Tray And Tea").transform.position;
		Play("wait 2");
		Vector3 before = Get("Orbit Camera").transform.position;
		Play("wait 10");
		Vector3 after = Get("Orbit Camera").transform.position;
		Assert.NotEqual(before, after);
		Assert.Equal((before - tray).magnitude, (after - tray).magnitude, 3);
	}

	[Fact]
	public void TapsNeedTheCupAndWorkInEitherOrder()
	{
		Play(IntoRoom);
		Use("Tap 1");
		// Taps before the cup do nothing; after it, either order ends the game.
		Use("Tap 2");
		Assert.False(Get("End Game").activeSelf);
		Use("Tea Cup");
		Use("Tap 2");
		Assert.False(Get("End Game").activeSelf);
		Use("Tap 1");
		Assert.True(Get("End Game").activeSelf);
	}

	[Fact]
	public void QueuedLineWaitsItsFramesAndHoldsThePlayer()
	{
		Play("wait 70", "look Boiler", "hold Vertical 1 120");
		Assert.Equal(0, Heard("sound 21"));
		Assert.InRange(game.player.transform.position.z, 9, 9.2f);
		Play("wait 20");
		Assert.Equal(1, Heard("sound 21"));
	}

	[Fact]
	public void CurseButtonPlaysACurseAtMostOncePerDelay()
	{
		// Two presses in consecutive frames give one curse; after 60 more frames a third press
		// gives another.
		Play("button Curse", "button Curse");
		Assert.Equal(1, Heard("curse 1") + Heard("curse 2") + Heard("curse 3"));
		Play("wait 60", "button Curse");
		Assert.Equal(2, Heard("curse 1") + Heard("curse 2") + Heard("curse 3"));
	}
}
