/*
 * Shows the tap and swipe hints and hides them as the Player reports a tap, a left swipe and then
 * a right swipe.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {

	public Transform swipe;
	public Transform tap;

	
	void Start(){
		// Registers itself with the tagged Player, which calls Tap, SwipeLeft and SwipeRight on
		// it.
		GameObject.FindGameObjectWithTag("Player").GetComponent<Player>().tutorial = this;
	}

	public void Tap(){
		tap.gameObject.SetActive(false);
		swipe.gameObject.SetActive(true);
	}

	bool destroy;
	public void SwipeLeft(){
		if (destroy) {return;}

		// Flips the hint once to point the other way; the flag then ignores further left swipes.
		swipe.transform.Rotate(0,180,0);
		destroy = true;
	}
	public void SwipeRight(){
		// A right swipe ends the tutorial only after a left swipe.
		if (destroy) {Destroy(gameObject);}
	}
}
