using System.Collections.Generic;
using UnityEngine;

namespace Assets.SyranexAPI.Scripts {
	// The face of the trial state that SyranexTrial2 keeps: purchase, membership and the tries left.
	public class SyranexAPI {
		public static SyranexAPI Instance = new SyranexAPI();

		public bool IsPurchased {
			get { return SyranexTrial2.instance.CheckIsPaid(); }
		}

		public bool PremiumCodeActive {
			get { return SyranexTrial2.instance.CheckIsMember(); }
		}

		// One set of tries, "default": a copy read from FibT_tri, stored back with SetTrialsData.
		public Dictionary<string, int> Trials {
			get {
				SyranexTrial2 trial = SyranexTrial2.instance;
				return new Dictionary<string, int> { { "default", trial.TriDecode(PlayerPrefs.GetInt("FibT_tri", trial.TriCode(0))) } };
			}
		}

		public void SetTrialsData (string key, int count) {
			PlayerPrefs.SetInt("FibT_tri", SyranexTrial2.instance.TriCode(count));
			SyranexTrial2.instance.SetOfflineSign();
		}
	}
}
