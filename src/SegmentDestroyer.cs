/*
 * Removes a road segment once the player touches this trigger, which is a child of that segment.
 */
using UnityEngine;

public class SegmentDestroyer : MonoBehaviour {

	void OnTriggerEnter(Collider c){
		if (c.gameObject.tag != "Player") { return;}

		Destroy (transform.parent.gameObject);
	}
}
