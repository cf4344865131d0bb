/*
 * Plays a coin effect after a random delay of 0.5 to 3 seconds and removes the object 2 seconds
 * later.
 */
using UnityEngine;

public class UIBolt : MonoBehaviour {

	void Start () {

		Invoke("Kill",Random.Range(0.5f,3f));
	}

	void Kill(){
		// The sound is played from the parent, so the parent must have an AudioSource.
		transform.parent.GetComponent<AudioSource>().Play();
		GetComponent<Animation>().Play();
		Destroy(gameObject,2);
	}
}
