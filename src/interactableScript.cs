/*
 * Each frame sets mesh visibility from flags, and returns an ignored lever to its start rotation
 * after a frame countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class interactableScript : MonoBehaviour {
	public string type;
	public Transform[] objects;
	public bool ignore;

	public bool isVisible=true;

	public Quaternion originalAngle;
	public int timer;

	public bool special;


	void Start () {
		if (type=="tea lever") {
			originalAngle=transform.rotation;
		}
	}
	
	void Update () {
		if (type=="tea lever") {
			// Counts frames: a timer of 3 restores the rotation on the fourth Update, but only
			// while objects[0]'s script is not ignored.
			if (ignore&&!objects[0].GetComponent<interactableScript>().ignore) {
				if (timer>0) {
					timer--;
				}
				else {
					transform.rotation=originalAngle;
					ignore=false;
				}
			}
		}
		else if (type=="tea bag") {
			GetComponent<MeshRenderer>().enabled=!ignore;
			objects[0].GetComponent<MeshRenderer>().enabled=!ignore;
		}
		else {
			if (GetComponent<MeshRenderer>()!=null) {
				GetComponent<MeshRenderer>().enabled=isVisible;
			}
		}
	}
}
