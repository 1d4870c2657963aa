// Stand-in for the Google Play Games plug-in: activating it is printed; sign-in (through Social) reports not signed in.
using System;

namespace GooglePlayGames {
	public class PlayGamesPlatform {
		public static PlayGamesPlatform Activate () {
			Console.WriteLine("[social] PlayGamesPlatform.Activate()");
			return new PlayGamesPlatform();
		}
	}
}
