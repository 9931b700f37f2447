using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System.Collections;

/**using needed libraries 

Make sure your code implements IRewardedVideoAdListener  if you want to handle events in rewarded video.
**/
public class AdManager : MonoBehaviour, IRewardedVideoAdListener
{

	string appKey = "YOUR_APPODEAL_APP_KEY";

	/// <summary>
	/// Remembers which reward the pending video is for. Only "gold", "troops" and "multiply" grant
	/// anything.
	/// </summary>
	string pendingReward;

	bool goldAdWatched;
	bool troopsAdWatched;
	bool multiplyAdWatched;


	bool failedload;

	void Start () {
		//initial

		goldAdWatched = false;
		troopsAdWatched = false;
		multiplyAdWatched = false;

		failedload = false;


		//make the Ad manager a reward listener
		Appodeal.setRewardedVideoCallbacks(this);

		//initialize the Appodeal package
		Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO );


		StartCoroutine (Checker());
	}

	/**while the Ad manager is up, make sure that it keeps checking if its true or false to perform a task.**/
	IEnumerator Checker(){
		// Flags set by the finish callback are applied here on the next frame, once each, and then
		// cleared.
		while (true) {
			yield return null;

			/**ad gives gold reward**/
			if (goldAdWatched) {
				GameManager.instance.currentMoney += GameManager.instance.rwgold;
				GameManager.instance.watchadBtngold.SetActive (false);

				goldAdWatched = false;
			}

			/**ad gives unit reward**/
			if (troopsAdWatched) {
				// Raises the troop cap of the current mission only.
				GameManager.instance.maxTroops [GameManager.instance.currentMis] += GameManager.instance.rwtroops;
				GameManager.instance.watchAdBtnTroops.SetActive (false);

				troopsAdWatched = false;
			}

			/**ad multiplies score results**/
			if (multiplyAdWatched) {
				// The text shows reward plus the ad bonus, but only rewardfromad is added to the
				// saved Diamonds here.
				GameManager.instance.earnedTxt.text = "+ " + (GameManager.instance.reward + GameManager.instance.rewardfromad);
				PlayerPrefs.SetInt ("Diamonds", PlayerPrefs.GetInt ("Diamonds")+ GameManager.instance.rewardfromad);
				GameManager.instance.watchAdMultiply.SetActive (false);

				multiplyAdWatched = false;
			}

			/**player fails to load ad for a set amount of time**/
			if (failedload) {
				GameManager.instance.waitForad.gameObject.SetActive (true);
				GameManager.instance.waitForad.text = "Couldn't play ad";

                Invoke ("TurnOFF", 1.5f);

				failedload = false;

			}
		}
	}

	/** JUST IN CASE...this is the function in the appodeal package that will allow the user to show the ad from the package**/
	public void LoadRewardBasedAd(string scenario){
		// The scenario is stored even when no video is loaded, in which case nothing is shown.
		pendingReward = scenario;
		/**check if package is loaded then show the ad to the user**/
		if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO)){
			Appodeal.show(Appodeal.REWARDED_VIDEO);
		}
	}


    public void ShowIntersitial(){
        // A missing NoAds key reads as 0, so interstitials show until it is set to 1.
        if (PlayerPrefs.GetInt("NoAds") != 1)
        {
            if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
            {
                Appodeal.show(Appodeal.INTERSTITIAL);
            }
        }
    }

    //callbacks invoked by the Appodeal package for rewarded videos

    #region IRewardedVideoAdListener implementation
    public void onRewardedVideoLoaded() {}
	public void onRewardedVideoFailedToLoad() { failedload = true; }
    public void onRewardedVideoShown() { print("Video shown"); }
    public void onRewardedVideoClosed(bool finished) { print("Video closed"); }
	public void onRewardedVideoFinished(int amount,string name) { 

		if(pendingReward == "gold" ){
			goldAdWatched = true;
		}
		if (pendingReward == "troops") {
			troopsAdWatched = true;
		}	
		if(pendingReward == "multiply"){
			multiplyAdWatched = true;
		}

	}

	#endregion
	void TurnOFF(){
		GameManager.instance.waitForad.gameObject.SetActive (false);
	}
}
