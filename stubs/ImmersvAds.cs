// Stand-in for the Immersv ad SDK plug-in: there is no ad network here, so ShowAd only prints that an ad
// was shown.
using UnityEngine;

namespace Assets.SyranexSDK.AdditionalPlugins.Immersv {
	public class ImmersvAds : MonoBehaviour {
		public void ShowAd () {
			print("Immersv ad shown");
		}
	}
}
