/*
 * Shows a progress box while a raid party is being matched, and cancels the match either when the
 * player confirms cancelling or after a fixed timeout. show hides any open common message box,
 * adds the "progress_box" GUI prefab under the UI root, then calls start. start routes both close
 * sources to a yes/no confirmation, sets the title and runs the progress coroutine. close can
 * raise eventCancelClicked, telling listeners whether the cause was a timeout, and then destroys
 * the box.
 */
using System;
using System.Collections;

namespace Rs2 {

// 파티 매칭용
public class MultiPlayRaidPartyMatcher : UnityEngine.MonoBehaviour {
	public delegate void CancelledDelegate(bool isTimeout);

	public event CancelledDelegate eventCancelClicked;
	
	private ProgressBox _progressBox;

	// MonoBehaviour overrides --------------------------------------------------------------------
	void Awake() {
		// loadPrefab activates the new instance, so this cache is filled before show calls start.
		_progressBox = GetComponent<ProgressBox>();
	}
	// --------------------------------------------------------------------------------------------
	void closeClicked() {
		MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_raid_cancel_partymatch"), action => {
			// The box may already be destroyed, for example by the timeout, while the dialog is
			// open; Unity's null check on a destroyed object prevents closing twice.
			if (this != null && action == MessageBoxAction.Yes) {
				// A player cancel passes isTimeout as false to listeners.
				close(true);
			}
		});
	}

	//------------------------------------------------------------------------------	
	public static MultiPlayRaidPartyMatcher show(UIRoot uiRoot)	{
		if (MonoSingleton<CommonMessageBox>.hasInstance()) {
			MonoSingleton<CommonMessageBox>.instance.hide();
		}

		MultiPlayRaidPartyMatcher inst = loadPrefab(uiRoot);
		inst.start();
		return inst;
	}

	//------------------------------------------------------------------------------
	static MultiPlayRaidPartyMatcher loadPrefab(object uiRoot) {
		UnityEngine.GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("progress_box");
		UnityEngine.GameObject instance = NGUITools.AddChild(((UnityEngine.Component)uiRoot).gameObject, prefab);
		instance.SetActive(true);

		return instance.GetComponent<MultiPlayRaidPartyMatcher>();
	}

	//------------------------------------------------------------------------------	
	public void start() {
		GUIDepthObject box = gameObject.GetComponent<GUIDepthObject>();
		// The depth object's close and the progress box's close button both lead to the same
		// confirmation.
		box.closeEvent = closeClicked;

		ProgressBox progressBox = GetComponent<ProgressBox>();
		progressBox.eventClose += closeClicked;

		string title	= L10n.getText("txt_ui_raid_party_match");
		_progressBox.setTitle(title);

		StartCoroutine(doStartProgress());
	}

	//------------------------------------------------------------------------------	
	public void close(bool shouldFireEvent, bool isTimeout = false)	{
		if ( shouldFireEvent && eventCancelClicked != null ) {
			eventCancelClicked(isTimeout);
		}
		UnityEngine.Object.Destroy(gameObject);
	}

	//------------------------------------------------------------------------------
	IEnumerator doStartProgress() {
		string msg;
		const float totalTime = 21f;
		float elapsedTime = 0;
		float progress;
		// Three passes of 21 seconds each, so the timeout fires after about 63 seconds; the first
		// pass shows the matching text and the two later passes show the time-over text.
		for (int i = 0; i < 3; ++i) {
			_progressBox.setProgress(0f);
			if (i == 0) {
				msg = L10n.getText("txt_ui_raid_party_matching");
			} else {
				msg = L10n.getText("txt_ui_raid_match_timeover");
			}
			_progressBox.setMessage(msg);
			elapsedTime = 0;
			while (elapsedTime <= totalTime)	{
				// Yielding first makes each step add one frame's deltaTime, e.g. 10.5 seconds
				// elapsed gives progress 0.5.
				yield return null;
				elapsedTime += UnityEngine.Time.deltaTime;
				progress = UnityEngine.Mathf.Clamp01((float)elapsedTime / totalTime);
				_progressBox.setProgress(progress);
			}
		}

		close(true, true);
	}
}

} // namespace Rs2
