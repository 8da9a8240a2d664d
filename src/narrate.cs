/*
 * A trigger volume that plays its narration clip when entered. Player movement stays locked while
 * the narrator source plays. Once the clip ends, or Space stops it, the trigger disables itself
 * and enables nextTrigger. Which triggers narrate depends on the object's name and on
 * playerScript.progress, which this code sets to 1 or moves from 2 to 3.
 */
using UnityEngine;

public class narrate : MonoBehaviour 
{

	public AudioSource narratoraudiosource;
	public AudioClip clip;
	bool candeletetrigger = false;
    public GameObject nextTrigger;
    playerScript player;

	void Start() 
	{
        player = GameObject.FindObjectOfType<playerScript>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			narratoraudiosource.Stop();
		}
		// This check runs every frame, even before the trigger has fired, so canMove is set true
		// on each frame the narrator is silent.
		if (!narratoraudiosource.isPlaying)
		{
			Debug.Log("audiosource not playing");
			player.canMove = true;
			if (candeletetrigger)
			{
				
				gameObject.SetActive(false);
				if (nextTrigger != null)
				{
					nextTrigger.gameObject.SetActive(true);
				}
			}
		}
		else
		{
			Debug.Log("audiosource playing");
			player.canMove = false;
		}	
	}

	void OnTriggerEnter()
	{
		// candeletetrigger turns true once narration starts, so later entries are ignored.
		if (!candeletetrigger)
		{
			switch (name)
			{
				case "Entrance":
					{
						SetNarration();
                        player.progress = 1;
						break;
					}
				case "Enter Room":
					{
                        if (player.progress == 2)
                        {
                            SetNarration();
                            player.progress = 3;
                        }
						break;
					}
			}
            if (name == "Enter Room")
            {
                Debug.Log(1);
                GameObject boiler = GameObject.FindGameObjectWithTag("boiler");
                interactableScript script = boiler.GetComponent<interactableScript>();
                script.objects[0].GetComponent<MeshRenderer>().enabled = false;
                for (int i = 1; i < script.objects.Length; i++)
                {
                    script.objects[i].GetComponent<interactableScript>().isVisible = true;
                }
                player.dialogueTimer = 30;
                player.dialogueAudio = player.sounds[21];
            }
		}
	}

	void SetNarration()
	{
		narratoraudiosource.clip = clip;
		narratoraudiosource.Play();
		candeletetrigger = true;
	}
}
