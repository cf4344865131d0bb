/*
 * Builds the endless road: each segment decorates itself with a random house, props, a parked car
 * and maybe a coin, and when the player enters its trigger it places the next road piece just
 * ahead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Segment : MonoBehaviour {

	public bool spawnAmbient;

	public float length;
	public float roadLength;
	public float riverLength;
	public float crossLength;
	public float tramLength;

	public Transform housePos;
	public Transform road;
	public Transform crossRoad;
	public Transform river;

	public Transform bolt;

	public Transform tramRoad;

	public bool canInstantiate = true;

	public List<Transform> ambientPos;
	public Transform[] grassAmbient;

	public Transform[] streetAmbient;
	public Transform[] streetAmbientPos;

	public Transform[] cars;
	public bool canSpawnParkedCars = true;

	public bool canSpawnCoin = true;
	/// <summary>
	/// Shared by all segments, so a parked car, or a coin spawned just before, blocks a parked car
	/// at the next check.
	/// </summary>
	public static bool lastWasParked = false;
	void Start () {

		if (spawnAmbient) {
			StartCoroutine("SpawnAmbient");
		}

		// Gives a one-in-six chance of a coin, placed in one of the two lanes at this segment's z.
		if (Random.Range(0,6) == 1 && canSpawnCoin) {

			float x  = (Random.Range(0,2) == 1)?3.55f:-3.55f;

			Transform b = Instantiate(bolt,new Vector3(x,1.6f,transform.position.z),bolt.localRotation) as Transform;
			b.parent = transform;
			lastWasParked = true;
		}
		
	}

	IEnumerator SpawnAmbient(){

		// Loads one of the houses named h (1) to h (32), since the integer Random.Range excludes
		// its upper bound.
		GameObject house = Resources.Load("Houses/h ("+Random.Range(1,33)+")") as GameObject;

		yield return new WaitForEndOfFrame();
		Transform hou = Instantiate(house.transform,housePos.position,Quaternion.Euler(0,-90,0)) as Transform;
		hou.parent = transform;
		yield return new WaitForEndOfFrame();

		// Places two or three grass props, each at a different slot taken out of ambientPos so
		// none is used twice.
		int k = Random.Range(2,4);

		for (int i = 0; i < k; i++) {

			if(ambientPos.Count == 0)break;
			int a = Random.Range(0,ambientPos.Count);

			Transform h2 = Instantiate(grassAmbient[Random.Range(0,grassAmbient.Length)],ambientPos[a].position,Quaternion.Euler(0,-90,0)) as Transform;
			ambientPos.RemoveAt(a);
			h2.parent = transform;
			yield return new WaitForEndOfFrame();
		}

		if (Random.Range(0,2) == 1) {

			Transform st = Instantiate(streetAmbient[Random.Range(0,streetAmbient.Length)],streetAmbientPos[Random.Range(0,streetAmbientPos.Length)].position,Quaternion.identity) as Transform;
			st.parent = transform;

		}
		// In a networked game the parked-car step is skipped, and lastWasParked keeps its current
		// value.
		if ( Network.isServer ||  Network.isClient) {yield break;}

		// Parked cars stand at x of plus or minus 4.9, outside the 3.55 lanes, within 3 units of
		// the segment centre, with their Car script disabled so they stay put.
		if ( Random.Range(0,3) == 1 && canSpawnParkedCars && !lastWasParked ) {

			Transform car = Instantiate(cars[Random.Range(0,cars.Length)],new Vector3((Random.Range(0,2) == 1)?4.9f:-4.9f,0,Random.Range(transform.position.z - 3,transform.position.z + 3)),Quaternion.Euler(0,(Random.Range(0,2)==1)?0:180,0)) as Transform;

			car.parent = transform;
			car.GetComponent<Car>().enabled = false;

			if (car.FindChild("ToDestroy") != null) {
				Destroy (car.FindChild("ToDestroy").gameObject);
			}

			lastWasParked = true;
		}
		else {
			lastWasParked = false;
		}
	}

	void OnTriggerEnter(Collider c){
		if (c.gameObject.tag == "MultiplayerCar") {
			Destroy (GetComponent<BoxCollider>());
			return;
		}
		// construim drumu

		GameObject[] g = GameObject.FindGameObjectsWithTag("Segment");
		for (int i = 0 ; i < g.Length; i++) {
			
			// If another segment lies ahead within 25 units, the next piece has already been
			// built, so nothing is added.
			if (g[i].GetInstanceID() == gameObject.GetInstanceID()) {continue;}
			if (Vector3.Distance(g[i].transform.position,transform.position) < 25) {
				
				if (g[i].transform.position.z > transform.position.z) {
					return;}}
		}

		if (c.gameObject.tag == "Player") {

			Destroy (GetComponent<BoxCollider>());

			Transform inst = null;

			// Values 0 and 1 give a crossroad, 2 a river, 3 a tram road, and 4 to 7 a plain road;
			// after a crossroad the range starts at 3, so the next piece can't be a crossroad or a
			// river.
			int a = Random.Range(0,8);
			if (lastWasCrossRoad) {
				a = Random.Range(3,8);
				lastWasCrossRoad = false;
			}

			if (a < 2) {
				lastWasCrossRoad = true;
			}

			if (Network.isClient || Network.isServer) {
				if (a < 2) {
					// Each new piece is centred at z + length/2 + its own length/2 so the edges
					// meet, e.g. z 100, length 20 and a road of 30 give 125.
					inst = Network.Instantiate(crossRoad,new Vector3(0,0,transform.position.z + length/2 + crossLength/2),Quaternion.identity,0) as Transform;
					// Networked copies have their car spawner children removed.
					Destroy(inst.FindChild("CarSpawnLeft").gameObject);
					Destroy(inst.FindChild("CarSpawnRight").gameObject);
				}

				if (a == 3 ) {
					inst = Network.Instantiate(tramRoad,new Vector3(0,0,transform.position.z + length/2 + tramLength/2),Quaternion.identity,0) as Transform;
					// The tram spawner child is removed from networked tram roads.
					Destroy(inst.FindChild("TramSpawner").gameObject);
				}

				if (a > 3) {
					inst = Network.Instantiate(Resources.Load("Road") as GameObject,new Vector3(0,0,transform.position.z + length/2 + roadLength/2),Quaternion.identity,0) as Transform;
				}
				if (a == 2) {
					inst = Network.Instantiate(river,new Vector3(0,0,transform.position.z + length/2 + riverLength/2),Quaternion.identity,0) as Transform;
				}

			}else{

				if (a < 2) {
					Instantiate(crossRoad,new Vector3(0,0,transform.position.z + length/2 + crossLength/2),Quaternion.identity);
				}
				
				if (a > 3) {
					Instantiate(Resources.Load("Road") as GameObject,new Vector3(0,0,transform.position.z + length/2 + roadLength/2),Quaternion.identity);
				}


				if (a == 3 ) {
					Instantiate(tramRoad,new Vector3(0,0,transform.position.z + length/2 + tramLength/2),Quaternion.identity);
				}
				if (a == 2) {
					Instantiate(river,new Vector3(0,0,transform.position.z + length/2 + riverLength/2),Quaternion.identity);
				}


			}
			Destroy (GetComponent<BoxCollider>());
		}
	}

	public static bool lastWasCrossRoad = false;
}
