// Stand-in for Unity Ads: no ad is shown; Show answers with the result that the host sets.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		static bool ready;
		/// <summary>The host's hook: what the next ad answers.</summary>
		public static ShowResult result = ShowResult.Finished;

		public static void Initialize(string gameId, bool testMode) { ready = true; }
		public static bool IsReady() { return ready; }
		public static void Show(string placement, ShowOptions options) { options.resultCallback(result); }
	}
}
