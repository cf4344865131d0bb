/*
 * Fades a UI image's alpha toward a target across frames; fading in to 1 then loads the Game
 * scene, and either way the image is deactivated at the end.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Fade : MonoBehaviour {

	public Image image;
	public float target;

	void Start () {

	}
	
	IEnumerator FadeToTarget(){
		// Runs until the alpha is within 0.01 of the target.
		while (Mathf.Abs(image.color.a - target) > 0.01f) {
			// Each frame closes a 2*deltaTime share of the remaining gap, so from alpha 0 at
			// deltaTime 0.016 it reaches 0.032 and slows as it nears the target.
			image.color = Color.Lerp(image.color,new Color(image.color.r,image.color.g,image.color.b,target),2 * Time.deltaTime);
			yield return new WaitForEndOfFrame();
		}

		if (target == 1) {
			Application.LoadLevel("Game");
		}

		image.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets the target before starting the coroutine, because the loop and the scene-load check
	/// both read it.
	/// </summary>
	public void FaideIn(){
		target = 1;
		StartCoroutine("FadeToTarget");
	}

}
