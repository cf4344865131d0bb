using UnityEngine;

/// <summary>
/// Drives traffic cars and trams straight ahead.
/// </summary>
public class Car : MonoBehaviour {

	public float speed;

	void Update () {
		transform.position += transform.forward * speed * Time.deltaTime;
	}
}
