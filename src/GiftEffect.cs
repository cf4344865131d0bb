/*
 * Spawns a coin-gift popup at the centre of the Canvas and grants 25 coins, saved at once.
 */
using UnityEngine;

public class GiftEffect : MonoBehaviour {

	public Transform giftMoney;

	void Start () {
		RectTransform rt = Instantiate(giftMoney,Vector2.zero,Quaternion.identity) as RectTransform;
		// Reparenting under the Canvas and then resetting scale and anchored position centres the
		// popup in UI space.
		rt.parent = GameObject.Find("Canvas").transform;
		rt.localScale = new Vector2(1,1);
		rt.anchoredPosition = Vector2.zero;
	
		Data.s.coins += 25;
		Data.Save();
	}
}
