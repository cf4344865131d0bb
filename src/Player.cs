/*
 * Drives the player's car: touch swipes move it between two lanes and a held touch accelerates it,
 * while in multiplayer the owner broadcasts its position and remote copies glide toward the last
 * position they received.
 */
using UnityEngine;

public class Player : MonoBehaviour {

	public static bool multiplayer = false;
	public float acceleration = 2200f;
	public float maxSpeed;
	private float x;
	/// <summary>
	/// Lane x is always either 3.55 or -3.55, and Update eases the car toward it.
	/// </summary>
	public float lane = 3.55f;

	public int income;
	public string incomeMessage;
	public bool canMove;
	public TrailRenderer[] wheelTrails;

	private Rigidbody rgb;

	private NetworkView nv;
	public Tutorial tutorial;


	private AudioSource engine;

	void Start () {
		rgb = GetComponent<Rigidbody>();
		nv = GetComponent<NetworkView>();
		
		transform.position = new Vector3(lane,0,transform.position.z);
		engine = GetComponent<AudioSource>();
		
		if (Network.isClient || Network.isServer) {
			// Copies owned by another peer are tagged MultiplayerCar and moved to layer 9, the tag
			// that RoadBolt and Segment check, and lose their audio and listener so only the local
			// car is heard.
			if (!nv.isMine){
				gameObject.tag = "MultiplayerCar";
				gameObject.layer = 9;
				Destroy (GetComponent<AudioSource>());
				Destroy (GetComponent<AudioListener>());
			}
		}
	}
	private float nx,nz;
	void Update () {

		if (multiplayer && !nv.isMine) {
			// Remote cars move at most 2 units per frame toward the position set by Misca, and
			// skip all local input.
			transform.position = Vector3.MoveTowards(transform.position,new Vector3(nx,0,nz),2);
			return;
		}

		// tranmitem po,poz
		if (multiplayer) {
			// Sends this car's x and z to the other peers every frame, where Misca stores them.
			nv.RPC ("Misca",RPCMode.Others, new object[]{transform.position.x, transform.position.z});
		}

		// Pitch rises with speed along z, e.g. half of maxSpeed gives a pitch of 1.5.
		engine.pitch = 1 + (rgb.velocity.z/maxSpeed);
		
		if (!canMove) {return;}
		
		if (Input.touches.Length != 0) {
			
		
			if (Input.touches[0].phase == TouchPhase.Began) {
				// Remembers where the touch began, so a swipe is measured from that point.
				x = Input.touches[0].position.x;
				if (tutorial != null) {
					tutorial.Tap();
				}
			}
			if (Input.touches[0].phase == TouchPhase.Moved) {
				// Lane changes are accepted only once the car moves faster than 1 along z.
				if (rgb.velocity.z > 1) {
					
					// A drag of more than 50 pixels to the right picks the right lane; x is reset
					// so that a further swipe has to cover another 50 pixels.
					if (x - Input.touches[0].position.x < -50) {
						x = Input.touches[0].position.x;
						// The steering animation plays only when the lane actually changes.
						if (lane != 3.55f) {
							GetComponent<Animation>().Play("SteerRight");
						}
						
						lane = 3.55f;
						if (tutorial != null) {
							tutorial.SwipeRight();
						}
					}
					
					if (x - Input.touches[0].position.x > 50) {
						x = Input.touches[0].position.x;
						
						if (lane != -3.55f) {
							GetComponent<Animation>().Play("SteerLeft");
						}
						lane = -3.55f;
						if (tutorial != null) {
							tutorial.SwipeLeft();
						}
					}
				}
			}
			
			// Force is applied only while a finger is down and the z speed is below maxSpeed.
			if (rgb.velocity.z < maxSpeed) {
				rgb.AddForce(-transform.forward * acceleration);
			}
			
		}

		transform.position= Vector3.Lerp(transform.position,new Vector3(lane,0,transform.position.z),4 * Time.deltaTime);
	}
	[RPC]public void Misca(float x1,float z1){
		nx = x1;
		nz = z1;
	}
	/// <summary>
	/// Zero start and end widths stop the wheel trails from drawing anything further.
	/// </summary>
	void FinishTrail(){
		foreach (TrailRenderer t in wheelTrails){
			t.startWidth = 0;
			t.endWidth = 0;
		}
	}
	
}
