using UnityEngine;
using Xunit;

// The stand-in's scene is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GearTests
{
	[Fact]
	public void SlotGearSpinsFiveDegreesAFrame()
	{
		Engine.Reset();
		GameObject gear = new GameObject("Slot Gear");
		gear.AddComponent<gearScript>();
		for (int frame = 0; frame < 10; frame++)
		{
			Engine.Frame();
		}
		Assert.Equal(Quaternion.Euler(180, 34, 50), gear.transform.rotation);
	}
}
