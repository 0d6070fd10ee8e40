// Stand-in for the Appodeal ad plug-in's entry point: each call goes through the client that the
// factory hands out.
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Api
{
	public class Appodeal
	{
		static IAppodealAdsClient client;

		static IAppodealAdsClient getInstance()
		{
			return client ?? (client = AppodealAdsClientFactory.GetAppodealAdsClient());
		}

		public static void initialize(string appKey, int adTypes) { getInstance().initialize(appKey, adTypes); }

		public static bool isLoaded(int adTypes) { return getInstance().isLoaded(adTypes); }

		public static bool show(int adTypes) { return getInstance().show(adTypes); }
	}
}
