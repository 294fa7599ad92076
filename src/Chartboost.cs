/*
 * Ties one scene object's lifecycle to the Android Chartboost plugin and paces interstitial ads by
 * saved game time. Start and every resume re-run init and onStart, pause calls onStop, and Escape
 * is forwarded as a back press.
 */
using UnityEngine;

public class Chartboost : MonoBehaviour
{
	public static Chartboost m_singleton = null;

    void Awake()
	{
        // A second instance logs an error but stays alive, and m_singleton keeps pointing at the
        // first.
        if (m_singleton)
		{
            Debug.LogError( "Chartboost.Awake called for a second time!" );
            return;
		}
		m_singleton = this;
	}

	// Use this for initialization
	void Start()
    {
		StartUp();
	}

    void OnApplicationPause( bool paused )
    {
		if (paused)
        {
			ChartBoostAndroid.onStop();
        }
        else
		{
			StartUp();
		}
    }

	void OnDestroy()
	{
		ChartBoostAndroid.onDestroy();
	}
	
	// Update is called once per frame
	void Update()
    {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ChartBoostAndroid.onBackPressed();
		}
	}

	void StartUp()
	{
		ChartBoostAndroid.init("YOUR_CHARTBOOST_APP_ID", "YOUR_CHARTBOOST_APP_SIGNATURE");
		ChartBoostAndroid.onStart();
	}

	int m_lastAdGameTime = -1;
	
	public void ResetAdTime()
	{
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		m_lastAdGameTime = saveGameData.GetGameTimeMins();
	}

	public void CacheAd()
	{
		SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
		int currentGameTime = saveGameData.GetGameTimeMins();

		// Starting from -1, the first cache needs game time 9 or more; after that, 10 minutes past
		// the last reset.
		if (currentGameTime >= m_lastAdGameTime + 10)
		{
			ResetAdTime();
    		ChartBoostAndroid.cacheInterstitial(null);
		}
	}
	
	public void ShowAd()
	{
		if (ChartBoostAndroid.hasCachedInterstitial( null ))
		{
			SaveGameData saveGameData = SaveGame.m_singleton.m_saveGameData;
			int numInterstitialAds = saveGameData.IncrementInterstitialAdCount();
			Analytics.ViewInterstitialAd(numInterstitialAds);
			ChartBoostAndroid.showInterstitial(null);
		}
	}
}
