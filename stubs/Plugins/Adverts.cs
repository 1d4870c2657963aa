// Stand-in for the RevMob and MoPub advert plug-ins: they show nothing and print what was asked.
using System;
using System.Collections.Generic;

public class RevMob {
	public static RevMob Start (Dictionary<string, string> appIds, string gameObjectName) {
		Console.WriteLine("[ad] RevMob.Start(" + gameObjectName + ")");
		return new RevMob();
	}

	/// <summary>
	/// Only prints in this stub; the RevMob plug-in shows a fullscreen advert.
	/// </summary>
	public void ShowFullscreen () { Console.WriteLine("[ad] RevMob.ShowFullscreen()"); }

	public void ShowPopup () { Console.WriteLine("[ad] RevMob.ShowPopup()"); }
}

public class MoPubAndroid {
	public static void reportApplicationOpen () { Console.WriteLine("[ad] MoPubAndroid.reportApplicationOpen()"); }

	public static void requestInterstitalAd (string adUnitId) { Console.WriteLine("[ad] MoPubAndroid.requestInterstitalAd(" + adUnitId + ")"); }

	public static void showInterstitalAd () { Console.WriteLine("[ad] MoPubAndroid.showInterstitalAd()"); }
}
