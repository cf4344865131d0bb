/*
 * Shows rewarded video ads: the button is shown only when an ad is ready, and a finished ad grants
 * 20 coins with a popup.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class VideoAds : MonoBehaviour {

	public GameObject button;

	public Transform giftMoney;

	void Start(){
		Advertisement.Initialize ("YOUR_GAME_ID", false);
	}

	public void Check(){
		// Call this whenever the button should reflect whether an ad can be shown right now.
		button.SetActive(Advertisement.IsReady ());
	}

	public void ShowVideo(){

		ShowOptions options = new ShowOptions { resultCallback = AdCallbackhandler };

		// A null placement shows the default ad, and the result arrives in AdCallbackhandler.
		Advertisement.Show(null,options);
	}
	
	void AdCallbackhandler (ShowResult result){

		switch (result) {
		// Only a finished ad pays out; it hides the button, saves the coins, and shows the same
		// popup as GiftEffect with its text set to 20.
		case ShowResult.Finished : Data.s.coins += 20;
			button.SetActive(false);
			Data.Save();
			RectTransform rt = Instantiate(giftMoney,Vector2.zero,Quaternion.identity) as RectTransform;
			rt.parent = GameObject.Find("Canvas").transform;
			rt.localScale = new Vector2(1,1);
			rt.anchoredPosition = Vector2.zero;
			
			rt.FindChild("Money").GetComponent<UnityEngine.UI.Text>().text = "20";
			
			GameObject.Find("MenuMoney").GetComponent<Animation>().Play();
			break;
			
		
			
		case ShowResult.Skipped : Debug.Log("Ad skipped. Son, I am dissapointed in you");
			break;
			
		case ShowResult.Failed : Debug.Log ("I swear this has never happened to me before");
			break;
		}
	}
}
