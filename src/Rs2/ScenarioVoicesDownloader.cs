/*
 * Shows a progress popup that downloads extra asset bundles through the shared AssetUpdateManager,
 * which reports progress and results back through the callback methods. show loads the prefab
 * under the UI root and calls start. start closes at once if the voices are already marked
 * downloaded; otherwise it wires the close controls and registers the popup. Success, failure, a
 * declined retry or a confirmed cancel all end by destroying the popup.
 */
using UnityEngine;

namespace Rs2
{
	public class ScenarioVoicesDownloader : MonoBehaviour, AssetUpdateManager.ICallback
	{
		private ProgressBox _progressBox;
		/// <summary>
		/// True while the cancel confirmation is open, so that completion can hide it first.
		/// </summary>
		private bool _isPromptingToStop;
		
		private void Awake()
		{
			_progressBox = GetComponent<ProgressBox>();
			_progressBox.setProgress(0.0f, null);
		}
		
		public void onUpdateStarted()
		{
		}
		
		public void onUpdateNeeded(Lanroto.UpdateInfo info, System.Action yesCallback, System.Action noCallback)
		{
			var size = Gui.getSizeString(info.totalSize);
			var message = string.Format(L10n.getText("txt_msg_voice_download"), info.numBundle, size);
			// Yes lets the manager proceed; any other choice runs the decline callback.
			MonoSingleton<CommonMessageBox>.instance.showYesNo(message, value => {
				if (value == MessageBoxAction.Yes)
				{
					yesCallback();
				}
				else
				{
					noCallback();
				}
			});
		}
		
		public void onUpdateCompleted(bool byUpdater)
		{
			_progressBox.setProgress(1.0f, null);
			Settings.setScenarioVoicesDownloaded();
			// Dismisses the stop prompt from closeClicked, which is still on screen.
			if (_isPromptingToStop)
			{
				MonoSingleton<CommonMessageBox>.instance.hide();
			}
			var text = L10n.getText("txt_msg_voice_complete");
			MonoSingleton<CommonMessageBox>.instance.showOk(text, onCompleteMessageClosed);
		}
		
		public void onUpdateFailed(string message)
		{
			MonoSingleton<CommonMessageBox>.instance.showOk(message, onFailedMessageClosed);
		}
		
		public void onUpdating(Lanroto.UpdateInfo info)
		{
			// Example: 30 of 120 units updated gives 0.25. A value below the one shown is ignored,
			// so the bar never moves backward.
			var progress = (float)info.totalSizeUpdated / (float)info.totalSize;
			if (progress >= _progressBox.getProgress())
			{
				_progressBox.setProgress(progress, null);
			}
		}
		
		public void onQueryRetry(string message, System.Action callback)
		{
			MonoSingleton<CommonMessageBox>.instance.showYesNo(message, action => {
				if (action == MessageBoxAction.Yes)
				{
					callback();
				}
				else
				{
					// Declining a retry abandons the download and removes the popup.
					close();
				}
			});
		}
		
		private void closeClicked()
		{
			_isPromptingToStop = true;
			// The download is paused while the user decides. It is then either stopped and closed,
			// or resumed.
			MonoSingleton<AssetUpdateManager>.instance.pause();
			var message = L10n.getText("txt_msg_voice_cancel_download");
			MonoSingleton<CommonMessageBox>.instance.showYesNo(message, action => {
				_isPromptingToStop = false;
				if (action == MessageBoxAction.Yes)
				{
					MonoSingleton<AssetUpdateManager>.instance.stop();
					close();
				}
				else
				{
					MonoSingleton<AssetUpdateManager>.instance.resume();
				}
			});
		}
		
		public static void show(UIRoot uiRoot)
		{
			var downloader = loadPrefab(uiRoot);
			downloader.start();
		}
		
		private static ScenarioVoicesDownloader loadPrefab(UIRoot uiRoot)
		{
			var prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("progress_box");
			var popup = NGUITools.AddChild(uiRoot.gameObject, prefab);
			popup.SetActive(true);
			return popup.GetComponent<ScenarioVoicesDownloader>();
		}
		
		public void start()
		{
			var alreadyDownloaded = Settings.wasScenarioVoicesDownloaded();
			if (alreadyDownloaded)
			{
				// Nothing is registered or started, and the popup is removed from the scene.
				close();
				return;
			}

			var depth = gameObject.GetComponent<GUIDepthObject>();
			// The depth object's close event and the progress box's close button both lead to the
			// stop prompt.
			depth.closeEvent = closeClicked;

			var progressBox = GetComponent<ProgressBox>();
			progressBox.eventClose += closeClicked;

			_progressBox.setTitle(L10n.getText("txt_download_character_voices_title"));
			_progressBox.setMessage(L10n.getText("txt_download_character_voices_msg"));

			_isPromptingToStop = false;
			var assetUpdateManager = MonoSingleton<AssetUpdateManager>.instance;
			// Routes the manager's progress, retry and result calls to this popup.
			assetUpdateManager.setCallback(this);
			assetUpdateManager.updateExtraBundles(onExtraBundlesUpdated);
		}
		
		private void close()
		{
			Destroy(gameObject);
		}
		
		private void onCompleteMessageClosed(MessageBoxAction actionType) { close(); }
		private void onFailedMessageClosed(MessageBoxAction actionType) { close(); }
		/// <summary>
		/// Closes the popup once the extra-bundle update reports that it has finished.
		/// </summary>
		private void onExtraBundlesUpdated() { close(); }
	}
}
