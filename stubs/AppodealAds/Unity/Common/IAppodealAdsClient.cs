// Stand-in for the Appodeal ad plug-in: the client interface that the platform clients implement.
namespace AppodealAds.Unity.Common
{
	public interface IAppodealAdsClient
	{
		void initialize(string appKey, int adTypes);
		bool isLoaded(int adTypes);
		bool show(int adTypes);
	}
}
