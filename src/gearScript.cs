/*
 * Spins this object about z by 5 degrees per frame, with fixed x and y tilt, wrapping the angle at
 * 360.
 */
using UnityEngine;

public class gearScript : MonoBehaviour
{
	float angle;

	void Start ()
	{
	
	}
	
	void Update ()
	{
		angle += 5.0f;
		if (angle >= 360.0f)
		{
			angle -= 360.0f;
		}
		transform.rotation = Quaternion.Euler(180f, 34f, angle);
	}
}
