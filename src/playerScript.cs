/*
 * First-person controller and puzzle state machine in one. Unless freezePosition is set, each
 * frame turns axis input into rigidbody velocity and mouse input into body yaw and clamped camera
 * pitch. A left click raycasts up to 6 units on the Interactable layer and branches on the hit's
 * interactableScript type string. Each branch moves shared state forward: progress, inventory, the
 * sugar and tap flags, numbered lights and trigger objects. Audio on source also works as a lock:
 * interactions set canMove false, it returns once source is silent, and dialogueTimer queues a
 * line for later.
 */
using UnityEngine;
using UnityEngine.UI;

public class playerScript : MonoBehaviour
{
	/// <summary>
	/// Story stage shared with narrate: 1 after the entrance narration, 2 after the light start, 3
	/// after the Enter Room narration.
	/// </summary>
	public int progress;
	
	public float moveSpeed;
	public float jumpHeight;
	public float lookSensitivity;
	public float cameraRotationLimit = 85f;
	public float acceleration = 0.05f;
	
	public Image gearImage;

	public AudioSource source;
	public AudioClip[] sounds;

	private Rigidbody rb;

	private Vector3 rotation = Vector3.zero;
	private Vector3 wobbleVelocity;

	private float currentCameraRotationX;

	public GameObject[] triggers;
	public GameObject[] lights;
	public GameObject door;
	public GameObject narrator;
	public GameObject trayAndTea;
	/// <summary>
	/// Frames of silent source left before dialogueAudio plays. Interactions, narrate and
	/// MinigameDynamic all write it.
	/// </summary>
	public int dialogueTimer;
	public AudioClip dialogueAudio;
	public Transform groundCheck;
	private float wobble;
	public bool canMove;
	private Vector3 trayVelocity;
	private float trayAcceleration;

	public Camera cam;
	private bool grounded;
	public bool freezePosition = false;

	/// <summary>
	/// Name of the single held pickup. An empty string means empty hands, which also hides
	/// gearImage.
	/// </summary>
	public string inventory;

	private int teabags = 0;

	private bool sugarcane;
	/// <summary>
	/// Flags for sugar buttons 1 and 3. When both are true the tea bag stage starts, and button 2
	/// clears them.
	/// </summary>
	private bool[] sugarCaneButtons;

	private bool hasCup;
	/// <summary>
	/// Flags for tap1 and tap2, set only while the cup is held. When both are true the ending
	/// opens.
	/// </summary>
	private bool[] taps;

    public AudioSource Udder;
    public GameObject Water3;
    public GameObject Milk2;

    /// <summary>
    /// WaterFine is set by the boiler and MilkFine by the hard udder minigame.
    /// </summary>
    public bool WaterFine = false;
    public bool MilkFine = false;

    public bool MuchBetterAudio = false;
    public GameObject AlarmSoundSource;

#region Unity

void Start ()
	{
		rb = GetComponent<Rigidbody>();
		sugarCaneButtons = new bool[2] { false, false };
		taps = new bool[2] { false, false };
		Cursor.lockState = CursorLockMode.Locked;
	}
	
	void Update ()
	{
        // Latches once both tasks are done, and nothing here clears it.
        if (WaterFine && MilkFine && MuchBetterAudio == false)
        {
            MuchBetterAudio = true;
        }

		// Grounded means any collider lies on the line from the body to groundCheck.
		grounded = Physics.Linecast(transform.position, groundCheck.position);

		gearImage.enabled = (inventory != string.Empty);

		// With 30 queued, it takes 29 silent frames to reach 1, and the line plays on that frame.
		// Each counted frame blocks movement input below.
		if (dialogueTimer > 0 && !source.isPlaying)
		{
			dialogueTimer--;
			canMove = false;
			if (dialogueTimer == 1)
			{
				dialogueTimer = 0;
				source.PlayOneShot(dialogueAudio);
			}
		}

		if (!freezePosition)
		{
			float hor;
			float vert;

			if (canMove)
			{
				hor = Input.GetAxisRaw("Horizontal");
				vert = Input.GetAxisRaw("Vertical");
			}
			else
			{
				hor = 0;
				vert = 0;
			}

			// Calculates movement
			Vector3 movHor = transform.right * hor;
			Vector3 movVert = transform.forward * vert;

			// Normalizing keeps diagonal speed equal to moveSpeed. The whole velocity is replaced
			// each frame, so no input means an immediate stop.
			Vector3 _velocity = (movHor + movVert).normalized * moveSpeed;

			// Apply movement
			rb.velocity = _velocity;

			// Calculates rotation as 3D Vector (for turning around)
			float _yRot = Input.GetAxisRaw("Mouse X");

			rotation = new Vector3(0, _yRot, 0) * lookSensitivity;

			// Calculates camera rotation as 3D vector (for looking around)
			float _xRot = Input.GetAxisRaw("Mouse Y");
			float _cameraRotationX = _xRot * lookSensitivity;

			// Yaw turns the rigidbody itself, so the movement axes above follow the view.
			rb.MoveRotation(rb.rotation * Quaternion.Euler(rotation));

			// Apply camera rotation
			if (cam != null)
			{
				// Pitch is accumulated separately and clamped to ±cameraRotationLimit (85 by
				// default). It is subtracted, so moving the mouse up tilts the camera up.
				currentCameraRotationX -= _cameraRotationX;
				currentCameraRotationX = Mathf.Clamp(currentCameraRotationX, -cameraRotationLimit, cameraRotationLimit);
				cam.transform.localEulerAngles = new Vector3(currentCameraRotationX, 0, 0);
			}
		}
		// Movement unlocks once the player's own source is silent, frozen or not, which ends the
		// canMove = false lock set by the interactions below.
		if (!source.isPlaying)
		{
			canMove = true;
		}
        // Clicks are ignored while canMove is false, which interactions set and which only returns
        // once source is silent.
        if (Input.GetMouseButtonDown(0) && canMove)
        {
            // While frozen at the udder minigame, a click only unfreezes; no raycast happens on
            // that click.
            if (freezePosition)
            {
                freezePosition = false;
            }
            else
            {
                bool hitsomething = false;

                RaycastHit hit;
                // The mask 1 << layer index limits the ray to the Interactable layer, with a reach
                // of 6 units from the camera.
                hitsomething = Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 6.0f, (1 << LayerMask.NameToLayer("Interactable")));

                // Ignored or hidden objects are passed over. The hit object is expected to carry
                // interactableScript, which is fetched again on each check.
                if (hitsomething && !hit.transform.GetComponent<interactableScript>().ignore && hit.transform.GetComponent<interactableScript>().isVisible)
                {
                    interactableScript script = hit.transform.GetComponent<interactableScript>();

                    switch (script.type)
                    {
                        case "pickup":
                            {
                                // Only one item can be held, so a pickup clicked with full hands
                                // stays in place. The item is kept by name, and the object is
                                // destroyed.
                                if (inventory == string.Empty)
                                {
                                    inventory = hit.transform.name;
                                    GameObject.Destroy(hit.transform.gameObject);
                                }
                                break;
                            }
                        case "light start":
                            {
                                // This only works after the entrance narration has set progress to
                                // 1. Moving to 2 is what lets the Enter Room trigger narrate.
                                if (progress == 1)
                                {
                                    progress = 2;
                                    hit.transform.rotation = Quaternion.Euler(315, 0, 0);
                                    RenderSettings.fog = false;
                                    script.ignore = true;
                                    // Every object listed on the switch must have a child named
                                    // Light, which gets switched on.
                                    for (int i = 0; i < script.objects.Length; i++)
                                    {
                                        script.objects[i].transform.FindChild("Light").GetComponent<Light>().enabled = true;
                                    }
                                    source.PlayOneShot(sounds[8]);
                                    source.PlayOneShot(sounds[7]);
                                    source.PlayOneShot(sounds[0]);
                                    // Movement returns once all three one-shots have finished.
                                    canMove = false;
                                    Destroy(door.gameObject);
                                }
                                break;
                            }
                        case "boiler":
                            {
                                // Ignoring the boiler makes it a one-time action. WaterFine is one
                                // half of the MuchBetterAudio latch.
                                script.ignore = true;
                                lights[1].transform.FindChild("Light").GetComponent<Light>().enabled = false;
                                source.PlayOneShot(sounds[5]);
                                WaterFine = true;
                                canMove = false;
                                // Light 2 is the udder's cue, which the hard minigame turns off on
                                // a win. If it is already off, both tasks are done and the sugar
                                // stage opens.
                                if (lights[2].transform.FindChild("Light").GetComponent<Light>().enabled == false)
                                {
                                    turnOffLights();
                                    turnOnLight(4);
                                    GameObject triggers = GameObject.FindGameObjectWithTag("triggers");
                                    triggers.transform.FindChild("Sugar").gameObject.SetActive(true);
                                    source.PlayOneShot(sounds[15]);
                                }
                                else
                                {
                                    dialogueTimer = 60;
                                    dialogueAudio = sounds[6];
                                }
                                break;
                            }
                        case "gear":
                            {
                                // Only the item with exactly this name fits. Any other held item
                                // is thrown away, with a log line when one was held.
                                if (inventory == "WaterTankGear (5)")
                                {
                                    script.ignore = true;
                                    inventory = string.Empty;
                                    // Shows objects[0] and hides the other entries, skipping null
                                    // ones. Light 2 then marks the next task.
                                    script.objects[0].transform.GetComponent<MeshRenderer>().enabled = true;
                                    for (int i = 1; i < script.objects.Length; i++)
                                    {
                                        if (script.objects[i] != null)
                                        {
                                            script.objects[i].GetComponent<interactableScript>().isVisible = false;
                                        }
                                    }
                                    // triggers[0] is enabled here, as the next narration point.
                                    triggers[0].SetActive(true);
                                    source.PlayOneShot(sounds[9]);
                                    turnOffLights();
                                    lights[2].transform.FindChild("Light").GetComponent<Light>().enabled = true;
                                }
                                else
                                {
                                    if (inventory != string.Empty)
                                    {
                                        Debug.Log("That's not the gear!");
                                    }
                                    inventory = string.Empty;
                                }
                                break;
                            }
                        case "udder":
                            {
                                // Freezing hands control to MinigameDynamic. Its canPlayDialogue
                                // flag makes the intro line play only on the first visit, since
                                // nothing here sets it back.
                                freezePosition = true;
                                if (script.GetComponent<MinigameDynamic>().canPlayDialogue)
                                {
                                    script.GetComponent<MinigameDynamic>().canPlayDialogue = false;
                                    source.PlayOneShot(sounds[1]);
                                }
                                break;
                            }
                        case "tea lever":
                            {
                                script.ignore = true;
                                script.transform.rotation = Quaternion.Euler(45, 270, 0);
                                source.PlayOneShot(sounds[9]);
                                source.PlayOneShot(sounds[10]);
                                // If objects[0] is still clickable, the lever starts its own timer
                                // at 121. Otherwise it unlocks objects[1].
                                if (!script.objects[0].GetComponent<interactableScript>().ignore)
                                {
                                    script.timer = 121;
                                }
                                else
                                {
                                    script.objects[1].GetComponent<interactableScript>().ignore = false;
                                }
                                break;
                            }
                        case "tea dial":
                            {
                                script.ignore = true;
                                // The dial is a one-time switch: it is ignored after turning.
                                script.transform.rotation = Quaternion.Euler(0, 90, 270);
                                source.PlayOneShot(sounds[7]);
                                break;
                            }
                        case "leak":
                            {
                                // The leak object is the one MinigameDynamic shows after an easy
                                // win. Clicking it removes it and moves the cue to light 3.
                                GameObject.Destroy(script.gameObject);
                                turnOffLights();
                                turnOnLight(3);
                                canMove = false;
                                source.PlayOneShot(sounds[2]);
                                break;
                            }
                        case "tea bag":
                            {
                                // The special bag starts the hard stage. It lights warning lights
                                // 1 and 2, shows the water and milk effects, and re-arms the udder
                                // minigame in hard mode with the score at 0.
                                if (script.special)
                                {
                                    Destroy(script.transform.parent.gameObject);
                                    turnOffLights();
                                    turnOnLight(1);
                                    turnOnLight(2);
                                    AlarmSoundSource.SetActive(true);
                                    Water3.SetActive(true);
                                    Milk2.SetActive(true);
                                    canMove = false;
                                    dialogueTimer = 30;
                                    dialogueAudio = sounds[4];
                                    teabags++;
                                    MinigameDynamic obj = GameObject.FindObjectOfType<MinigameDynamic>();
                                    obj.GetComponent<interactableScript>().ignore = false;
                                    obj.isHard = true;
                                    obj.won = false;
                                    obj.currentScore = 0.0f;
                                }
                                else
                                {
                                    Destroy(script.transform.parent.gameObject);
                                    Debug.Log(GameObject.FindGameObjectsWithTag("teabags").Length);
                                    // Destroy only takes effect after the current frame, so the
                                    // count still includes the bag just clicked. A count of 1
                                    // means it was the last tagged bag.
                                    if (GameObject.FindGameObjectsWithTag("teabags").Length == 1)
                                    {
                                        turnOffLights();
                                        turnOnLight(1);
                                        source.PlayOneShot(sounds[17]);
                                        dialogueTimer = 60;
                                        dialogueAudio = sounds[18];
                                        canMove = false;
                                    }
                                }
                                break;
                            }
                        case "sugar cane":
                            {
                                script.isVisible = false;
                                // sugarcane holds the cane until the hopper uses it up.
                                sugarcane = true;
                                source.PlayOneShot(sounds[10]);
                                break;
                            }
                        case "hopper":
                            {
                                // The hopper does nothing without cane, and it is ignored once
                                // fed.
                                if (sugarcane)
                                {
                                    sugarcane = false;
                                    script.ignore = true;
                                    source.PlayOneShot(sounds[11]);
                                }
                                break;
                            }
                        case "sugar button 1":
                            {
                                sugarCaneButtons[0] = true;
                                source.PlayOneShot(sounds[7]);
                                if (sugarCaneButtons[1])
                                {
                                    turnOffLights();
                                    turnOnLight(3);
                                    source.PlayOneShot(sounds[12]);
                                    Udder.PlayOneShot(sounds[13]);
                                    dialogueTimer = 2;
                                    dialogueAudio = sounds[16];
                                    // Only non-special bags are unlocked here. Each object tagged
                                    // teabags needs a child named Tea Bag.
                                    foreach (GameObject obj in GameObject.FindGameObjectsWithTag("teabags"))
                                    {
                                        interactableScript teabagScript = obj.transform.FindChild("Tea Bag").GetComponent<interactableScript>();
                                        if (teabagScript.special == false)
                                        {
                                            teabagScript.ignore = false;
                                        }
                                    }
                                }
                                break;
                            }
                        case "sugar button 2":
                            {
                                source.PlayOneShot(sounds[7]);
                                // Only acts while objects[0] is ignored. It re-enables that
                                // object, shows objects[1] and clears both button flags, so the
                                // button pair must be pressed again.
                                if (script.objects[0].GetComponent<interactableScript>().ignore)
                                {
                                    script.objects[0].GetComponent<interactableScript>().ignore = false;
                                    script.objects[1].GetComponent<interactableScript>().isVisible = true;
                                    sugarCaneButtons[0] = false;
                                    sugarCaneButtons[1] = false;
                                }
                                break;
                            }
                        case "sugar button 3":
                            {
                                sugarCaneButtons[1] = true;
                                source.PlayOneShot(sounds[7]);
                                if (sugarCaneButtons[0])
                                {
                                    turnOffLights();
                                    turnOnLight(3);
                                    source.PlayOneShot(sounds[12]);
                                    Udder.PlayOneShot(sounds[13]);
                                    dialogueTimer = 2;
                                    dialogueAudio = sounds[16];
                                    foreach (GameObject obj in GameObject.FindGameObjectsWithTag("teabags"))
                                    {
                                        interactableScript teabagScript = obj.transform.FindChild("Tea Bag").GetComponent<interactableScript>();
                                        if (teabagScript.special == false)
                                        {
                                            teabagScript.ignore = false;
                                        }
                                    }
                                }
                                break;
                            }
                        case "water tank dial":
                            {
                                turnOffLights();
                                turnOnLight(5);
                                canMove = false;
                                source.PlayOneShot(sounds[19]);
                                break;
                            }
                        case "tea cup":
                            {
                                // The cup cannot be clicked again once taken.
                                script.isVisible = false;
                                script.ignore = true;
                                hasCup = true;
                                break;
                            }
                        case "tap1":
                            {
                                // Taps only count while the cup is held. Whichever tap is pressed
                                // second opens the ending: light 6, the narrator, the tray and the
                                // End Game trigger.
                                if (hasCup)
                                {
                                    taps[0] = true;
                                    if (taps[1])
                                    {
                                        turnOffLights();
                                        turnOnLight(6);
                                        narrator.SetActive(true);
                                        trayAndTea.SetActive(true);
                                        GameObject triggers = GameObject.FindGameObjectWithTag("triggers");
                                        triggers.transform.FindChild("End Game").gameObject.SetActive(true);
                                    }
                                }
                                break;
                            }
                        case "tap2":
                            {
                                if (hasCup)
                                {
                                    taps[1] = true;
                                    if (taps[0])
                                    {
                                        turnOffLights();
                                        turnOnLight(6);
                                        narrator.SetActive(true);
                                        trayAndTea.SetActive(true);
                                        GameObject triggers = GameObject.FindGameObjectWithTag("triggers");
                                        triggers.transform.FindChild("End Game").gameObject.SetActive(true);
                                    }
                                }
                                break;
                            }
                    }
                }
            }			
        }
    }
    #endregion

    #region Functions

    /// <summary>
    /// Every entry in lights needs a child named Light. The lights act as numbered stage cues.
    /// </summary>
    public void turnOffLights()
	{
		for (int i = 0; i < lights.Length; i++)
		{
			lights[i].transform.FindChild("Light").GetComponent<Light>().enabled = false;
		}
	}

	/// <summary>
	/// i must be a valid index into lights. Other lights are left as they are, so callers clear
	/// them first with turnOffLights.
	/// </summary>
	public void turnOnLight(int i)
	{
		lights[i].transform.FindChild("Light").GetComponent<Light>().enabled = true;
	}
	#endregion
}
