// Stand-in for Unity's ad service (UnityEngine.Advertisements): no ad is shown. An initialized
// service is ready for any named zone, and Show answers at once with the result that a test may set.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Finished, Skipped, Failed }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		/// <summary>
		/// The result of the next ads shown; a test may set another.
		/// </summary>
		public static ShowResult result = ShowResult.Finished;
		static bool initialized;

		public static void Initialize(string gameId) {
			initialized = !string.IsNullOrEmpty(gameId);
		}

		public static bool isReady(string zoneId) {
			return initialized && !string.IsNullOrEmpty(zoneId);
		}

		public static void Show(string zoneId, ShowOptions options) {
			Debug.Log("[ad] " + zoneId + ": " + result);
			options.resultCallback(result);
		}
	}
}
