/*
 * Orbits this object around a target's position, which is read once at start, about the world up
 * axis in a direction picked at random each start.
 */
using UnityEngine;

public class CameraOrbit : MonoBehaviour
{
	public GameObject target;
	private Vector3 point;

	public float speedMod = 10.0f;

	private bool rotateLeft = true;

	void Start()
	{
		float randomNum = Random.value * 10;

		if (randomNum >= 5)
		{
			rotateLeft = true;
		}
		else
		{
			rotateLeft = false;
		}

		point = target.transform.position;
		transform.LookAt(point);
	}

	void Update()
	{
		if (rotateLeft)
		{
			// The rate is 20 × speedMod degrees per second, so the default 10 gives 200 degrees
			// per second, and the sign of speedMod sets the direction.
			transform.RotateAround(point, Vector3.up, 20 * Time.deltaTime * speedMod);
		}
		else
		{
			transform.RotateAround(point, Vector3.up, 20 * Time.deltaTime * -speedMod);
		}
	}
}
