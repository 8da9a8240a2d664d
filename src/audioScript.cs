/*
 * Plays its clip once when the object starts, then destroys the whole object on the first frame
 * its source is no longer playing.
 */
using UnityEngine;

public class audioScript : MonoBehaviour
{
	public AudioSource source;
	public AudioClip sound;
	public bool isStopped;

	void Start()
	{
		source = GetComponent<AudioSource>();
		source.PlayOneShot(sound);
	}

	void Update ()
	{
		if (!source.isPlaying)
		{
			Destroy(this.gameObject);
		}

		if (isStopped)
		{
			playerScript player = GameObject.FindObjectOfType<playerScript>();
		}
	}
}
