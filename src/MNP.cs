/*
 * Shows and hides the native Android preloader, taking its dialog theme from platform settings.
 */
using UnityEngine;

public class MNP  {
	
	
	public static void ShowPreloader(string title, string message) {
		MNAndroidNative.ShowPreloader(title, message, MNP_PlatformSettings.Instance.AndroidDialogTheme);
	}

	public static void HidePreloader() {
		MNAndroidNative.HidePreloader();
	}

}
