using UnityEngine;

/// <summary>
/// Reports the achievement for buying a car.
/// </summary>
public class AchievementController : MonoBehaviour {

	/// <summary>
	/// One achievement id per car, in the order of the store's cars.
	/// </summary>
	public string[] ids;

	public void CheckBuy(int car){
		Social.ReportProgress(ids[car], 100, (bool success) => {
			if (!success) {Debug.Log("Achievement not reported: " + ids[car]);}
		});
	}
}
