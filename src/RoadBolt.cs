/*
 * Spins a coin bolt on the road, gives the local player one coin when touched, and removes the
 * bolt when a remote car reaches it.
 */
using UnityEngine;

public class RoadBolt : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		transform.Rotate(0,0,2);
	}

	void OnTriggerEnter(Collider c){
		if (c.gameObject.tag == "Player" ) {
			Data.s.coins++;
			GameObject.Find("MenuMoney").GetComponent<Animation>().Play();
			GetComponent<AudioSource>().Play();
			// Only the mesh and collider are removed, not the object, so its AudioSource can
			// finish the pickup sound.
			Destroy (GetComponent<MeshRenderer>());
			Destroy (GetComponent<BoxCollider>());
		}

		if (c.gameObject.tag == "MultiplayerCar") {
			Destroy (gameObject);
		}
	}
}
