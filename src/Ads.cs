/*
 * Shows one Appodeal ad once the SDK reports it loaded. UpdateAds, called each frame after
 * InstantiateAds, checks once every AdTimePeriod seconds, and setting AdShown stops all later
 * checks.
 */
using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;


public class Ads : MonoBehaviour {
	public static float AdTimePeriod=1f;
	public static bool AdShown;
	public static float AdTime;
	public static void ShowAd()
	{
		Appodeal.show(1);
	}
	public static bool IsAdLoaded()
	{
		bool res=Appodeal.isLoaded(1);
		return res;
	}
	public static void InstantiateAds()
	{
		string appKey ="YOUR_APPODEAL_APP_KEY";
		Appodeal.initialize(appKey, 1);
	}
	public static void UpdateAds()
	{
		if(AdShown==false)
		{
			AdTime+= Time.deltaTime;
			if(AdTime== 0 || AdTime>=AdTimePeriod)
			{
				AdTime=0;
				if(IsAdLoaded()==true)
				{
					ShowAd ();
					AdShown=true;
				}
			}
		}
	}
}
