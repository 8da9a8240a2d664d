/*
 * Runs a button-mashing meter while playerScript's freezePosition is set. Each frame the score
 * drains by a fixed step, each Z or X press adds to it, and two pump transforms pulse along z with
 * the presses. Reaching the target frees the player. On the easy run, a win starts a frame
 * countdown that bursts a leak and then plays a narrator line. On the hard run, which
 * playerScript's special tea bag re-arms, a win turns off light 2 and, if light 1 is already off,
 * opens the sugar stage.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinigameDynamic : MonoBehaviour
{
	public Text txtCounter;
	public bool isHard = false;
	public bool canPlayDialogue = false;
	public Transform hud;
	public GameObject leak;
	private playerScript player;

	public AudioSource neutralSource;
	public AudioSource narratorSource;
	public AudioClip leakBurst;
	public AudioClip narratorAskedForIt;

	/// <summary>
	/// Frame countdown that only decrements while the narrator is silent: an easy win sets 121, the
	/// leak fires at 90 and the narrator line at 1.
	/// </summary>
	int dialogueTimer;
	bool hasExploded = false;

	public float currentScore = 0.0f;
	private float targetScore = 100.0f;
	public float amountToSubtract = 0.2f;
	public float subtractHard = 0.4f;
	public float amountToAdd = 2.0f;

	public bool won = false;

	public Transform[] pumps;
	/// <summary>
	/// Rest scales of the two pumps, captured at start. A pressed pump grows toward rest z + 0.1
	/// and then sinks back to rest.
	/// </summary>
	Vector3[] scales;
	bool[] anim;

	public AudioSource source;
	public AudioClip Left;
	public AudioClip Right;

	public GameObject UdderRap;

	void Start ()
	{
		player = GameObject.FindObjectOfType<playerScript>();

		scales = new Vector3[2];
		scales[0] = pumps[0].localScale;
		scales[1] = pumps[1].localScale;
		anim = new bool[2] { false, false };
		canPlayDialogue = true;
	}

	void Update ()
	{		
		if (!won && player.freezePosition)
		{
			hud.gameObject.SetActive(true);
			// The slider gets score / target, so 50 of 100 shows half full. It is set before this
			// frame's drain and press.
			hud.GetComponent<Slider>().value = currentScore / targetScore;

			// The drain is applied once per frame with no Time.deltaTime scaling. The score can
			// dip below zero for one frame (0.1 − 0.2 = −0.1) and is clamped here on the next.
			if (currentScore <= 0.0f)
			{
				currentScore = 0.0f;
			}
			else
			{
				if (isHard)
				{
					currentScore -= subtractHard;
					UdderRap.SetActive(true);
                    player.MilkFine = true;
				}
				else
				{
					currentScore -= amountToSubtract;
				}
			}

			if (Input.GetKeyDown(KeyCode.Z) || Input.GetKeyDown(KeyCode.X))
			{
				currentScore += amountToAdd;

				// The win is only checked on a press frame, because only a press raises the score.
				if (currentScore >= targetScore)
				{
					won = true;
					UdderRap.SetActive(false);
					player.canMove = true;
					GetComponent<interactableScript>().ignore = true;
					player.freezePosition = false;

					if (!isHard)
					{
						// From 121 it takes 31 silent frames to reach 90 (leak), then 89 more to
						// reach 1 (narrator line).
						dialogueTimer = 121;
					}
					else
					{
						player.lights[2].transform.FindChild("Light").GetComponent<Light>().enabled = false;
						// The boiler task turns off light 1 and this turns off light 2. Whichever
						// finishes second sees the other light already off and opens the sugar
						// stage with light 4.
						if (player.lights[1].transform.FindChild("Light").GetComponent<Light>().enabled == false)
						{
							narratorSource.PlayOneShot(player.sounds[15]);
							player.turnOffLights();
							player.turnOnLight(4);
							GameObject triggers = GameObject.FindGameObjectWithTag("triggers");
							triggers.transform.FindChild("Sugar").gameObject.SetActive(true);
						}
					}
				}
			}

            
			if (Input.GetKeyDown(KeyCode.Z))
			{
				anim[0] = true;
				source.PlayOneShot(Left);
			}
			if (Input.GetKeyDown(KeyCode.X))
			{
				anim[1] = true;
				source.PlayOneShot(Right);
			}

			// A flagged pump grows 0.02 in z per frame until it passes rest + 0.1, which takes
			// about six frames. Then its flag clears and it shrinks by 0.02 per frame while above
			// rest.
			for (int i = 0; i < 2; i++)
			{
				if (anim[i])
				{
					Vector3 scale = pumps[i].transform.localScale;
					if (scale.z < scales[i].z + 0.1f)
					{
						pumps[i].transform.localScale = new Vector3(pumps[i].transform.localScale.x, pumps[i].transform.localScale.y, pumps[i].transform.localScale.z + 0.02f);
					}
					else
					{
						anim[i] = false;
					}
				}
				else
				{
					Vector3 scale = pumps[i].transform.localScale;
					if (scale.z > scales[i].z)
					{
						pumps[i].transform.localScale = new Vector3(pumps[i].transform.localScale.x, pumps[i].transform.localScale.y, pumps[i].transform.localScale.z - 0.02f);
					}
				}
			}
		}		
		else
		{
			hud.gameObject.SetActive(false);

			// This branch runs whenever the minigame is idle, including before any win. The timer
			// stays 0 until an easy win sets it.
			if (dialogueTimer > 0 && !narratorSource.isPlaying)
			{
				dialogueTimer--;
			}
			if (dialogueTimer == 90)
			{
				neutralSource.PlayOneShot(leakBurst);
				player.turnOffLights();
				player.lights[1].transform.FindChild("Light").GetComponent<Light>().enabled = true;
				leak.SetActive(true);
			}
			if (dialogueTimer == 1)
			{
				// Zeroing here stops the countdown, so the line plays only once.
				dialogueTimer = 0;
				narratorSource.PlayOneShot(narratorAskedForIt);
			}
		}
		
	}
}
