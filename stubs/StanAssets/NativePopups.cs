// Stand-in for the native pop-ups of Stan's Android Native and Mobile Native Pop Up plug-ins: each
// pop-up is an object on the device's screen that waits for the user's answer (a `tap` of its
// onYes/onNo/onOk/onRate/onRemind/onDecline), then reports it once and closes.
using System;
using UnityEngine;

public enum AndroidDialogResult
{
	YES,
	NO,
	CLOSED
}

public abstract class AndroidPopUpBase : MonoBehaviour
{
	public string title;
	public string message;
	public event Action<AndroidDialogResult> ActionComplete = delegate { };

	protected void answer(AndroidDialogResult result)
	{
		ActionComplete(result);
		Destroy(gameObject);
	}

	protected static T make<T>(string title, string message) where T : AndroidPopUpBase
	{
		T popup = new GameObject(typeof(T).Name).AddComponent<T>();
		popup.title = title;
		popup.message = message;
		return popup;
	}
}

public class AndroidDialog : AndroidPopUpBase
{
	public string yes;
	public string no;

	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		AndroidDialog dialog = make<AndroidDialog>(title, message);
		dialog.yes = yes;
		dialog.no = no;
		return dialog;
	}

	public void onYes() { answer(AndroidDialogResult.YES); }
	public void onNo() { answer(AndroidDialogResult.NO); }
}

public class AndroidMessage : AndroidPopUpBase
{
	public string ok;

	public static AndroidMessage Create(string title, string message, string ok)
	{
		AndroidMessage popup = make<AndroidMessage>(title, message);
		popup.ok = ok;
		return popup;
	}

	public void onOk() { answer(AndroidDialogResult.YES); }
}

public static class AndroidToast
{
	public static void ShowToastNotification(string text)
	{
		// This only writes to the Unity log, whereas the plug-in shows a native Android toast on
		// the device.
		Debug.Log("[toast] " + text);
	}
}

public class MobileNativeRateUs
{
	public string title;
	public string message;
	public string yes;
	public string later;
	public string no;
	public string androidAppUrl;
	public Action<MNDialogResult> OnComplete;

	public MobileNativeRateUs(string title, string message, string yes, string later, string no)
	{
		this.title = title;
		this.message = message;
		this.yes = yes;
		this.later = later;
		this.no = no;
	}

	public void SetAndroidAppUrl(string url)
	{
		androidAppUrl = url;
	}

	public void Start()
	{
		MNRateUsPopup popup = new GameObject("MNRateUsPopup").AddComponent<MNRateUsPopup>();
		popup.rateUs = this;
	}
}

public class MNRateUsPopup : MonoBehaviour
{
	public MobileNativeRateUs rateUs;

	public void onRate() { answer(MNDialogResult.RATED); }
	public void onRemind() { answer(MNDialogResult.REMIND); }
	public void onDecline() { answer(MNDialogResult.DECLINED); }

	private void answer(MNDialogResult result)
	{
		if (rateUs.OnComplete != null)
			rateUs.OnComplete(result);
		Destroy(gameObject);
	}
}
