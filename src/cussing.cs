/*
 * Plays a random clip from cursewords when the Curse button is pressed, at most once per
 * delaybeforenextplay seconds.
 */
using UnityEngine;

public class cussing : MonoBehaviour 
{
	public AudioClip[] cursewords;
	public AudioSource playeraudiosource;
	float timetonextplay;
	public float delaybeforenextplay = 1f;
	// Use this for initialization
	void Start () 
	{

	
	}
	
	// Update is called once per frame
    void Update()
    {
        timetonextplay -= Time.deltaTime;
        // The timer starts at 0, so the first press plays at once. Presses during the cooldown are
        // dropped, not queued.
        if (timetonextplay <= 0)
        { 
            if (Input.GetButtonDown("Curse"))
            {
                // The integer Random.Range excludes its upper bound, so any index from 0 to Length
                // − 1 can be picked.
                int audioToPlay = Random.Range(0, cursewords.Length);
                playeraudiosource.clip = cursewords[audioToPlay];
                playeraudiosource.Play();
                timetonextplay = delaybeforenextplay;

            }
        }
    }
}
