using UnityEngine;

public class SplashScene : MonoBehaviour {

	/// <summary>
	/// Loads the Game scene when called.
	/// </summary>
	public void Go(){
		Application.LoadLevel("Game");
	}
}
