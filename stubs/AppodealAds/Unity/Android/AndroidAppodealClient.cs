// Stand-in for the Appodeal ad plug-in's Android client. With no ad network here, an ad type counts
// as loaded once it is initialised, and each show is recorded instead of displayed.
using System.Collections.Generic;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Android
{
	public class AndroidAppodealClient : IAppodealAdsClient
	{
		public static int InitializedTypes;
		public static readonly List<int> Shown = new List<int>();

		public void initialize(string appKey, int adTypes) { InitializedTypes |= adTypes; }

		public bool isLoaded(int adTypes) { return (InitializedTypes & adTypes) == adTypes; }

		public bool show(int adTypes)
		{
			if (!isLoaded(adTypes)) return false;
			Shown.Add(adTypes);
			return true;
		}
	}
}
