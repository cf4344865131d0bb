/*
 * Repeatedly spawns trams at this point, flipped to the other side of the road half the time.
 */
using UnityEngine;

public class TramSpawner : MonoBehaviour {

	public Transform tram;

	void Start(){

		if (Random.Range(0,2) == 0) {
			Debug.Log("sc pozitia");
			// Mirrors the spawner across x = 0 and turns it 180 degrees so its trams come from the
			// opposite side.
			transform.position = new Vector3(-transform.position.x,transform.position.y,transform.position.z);
			transform.Rotate(0,180,0);

		}
		// The first tram appears after 1 to 3 seconds, since both bounds are integers, and each
		// later one after 7 to 11.
		Invoke("SpawnTram",Random.Range(1,4));
	}

	void SpawnTram(){

		if (Network.isClient || Network.isServer) {
			Network.Instantiate(tram,transform.position,transform.rotation,0);
		}else{
			Instantiate(tram,transform.position,transform.rotation);
		}
		Invoke("SpawnTram",Random.Range(7,12));
	}
}
