/*
 * Shows a PvP matchmaking progress box under a UI root and fills its bar toward a timeout. It
 * raises a timeout event when the wait runs out, and a cancel event when the player confirms
 * cancelling. show loads the box prefab, attaches this component and calls start, which hooks up
 * the close actions, sets the texts and begins the progress coroutine. Callers subscribe to the
 * two events and call close to destroy the box.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
	public class PvPMatcher : MonoBehaviour
	{
		public delegate void CancelledDelegate();
		public delegate void TimeOutDelegate();

		private CancelledDelegate cancelClickedHandler;
		/// <summary>
		/// Each accessor reads the current delegate, builds the new one, and stores it only if the
		/// field is unchanged, retrying otherwise, so concurrent subscriptions are not lost.
		/// </summary>
		public event CancelledDelegate eventCancelClicked
		{
			add {
				CancelledDelegate _deleg;
				do {
					_deleg = cancelClickedHandler;
				} while (System.Threading.Interlocked.CompareExchange (ref cancelClickedHandler, (CancelledDelegate)System.Delegate.Combine (_deleg, value), _deleg) != _deleg);
			}
			remove {
				CancelledDelegate _deleg;
				do {
					_deleg = cancelClickedHandler;
				} while (System.Threading.Interlocked.CompareExchange (ref cancelClickedHandler, (CancelledDelegate)System.Delegate.Remove (_deleg, value), _deleg) != _deleg);
			}
		}

		private TimeOutDelegate timeOutHandler;
		public event TimeOutDelegate eventTimeOut
		{
			add {
				TimeOutDelegate _deleg;
				do {
					_deleg = timeOutHandler;
				} while (System.Threading.Interlocked.CompareExchange (ref timeOutHandler, (TimeOutDelegate)System.Delegate.Combine (_deleg, value), _deleg) != _deleg);
			}
			remove {
				TimeOutDelegate _deleg;
				do {
					_deleg = timeOutHandler;
				} while (System.Threading.Interlocked.CompareExchange (ref timeOutHandler, (TimeOutDelegate)System.Delegate.Remove (_deleg, value), _deleg) != _deleg);
			}
		}

		private ProgressBox _progressBox;
		/// <summary>
		/// Seconds to wait; if still zero when the coroutine resumes, the bar jumps to full after
		/// one frame and the timeout fires.
		/// </summary>
		public float timeout { get; set; }

		#region 엔진 이벤트 핸들러
		void Awake()
		{
			this._progressBox = this.GetComponent<ProgressBox>();

		}
		#endregion

		#region UI 이벤트 핸들러
		private void closeClicked()
		{
			MonoSingleton<CommonMessageBox>.instance.showYesNo( 
				L10n.getText( "txt_msg_pvp_confirm_cancel_matching" ),
				(action) => 
				{
					// Any answer other than Yes just closes the dialog and matching continues.
					if( MessageBoxAction.Yes == action &&
						null != this.cancelClickedHandler )
					{
						cancelClickedHandler();
					}
				});
		}
		#endregion

		#region 외부 API - UI가 아니고 다른 객체/클래스가 이 객체를 다룰 때 사용할 함수
		/// <summary>
		/// PvPMatcher를 표시합니다.
		/// </summary>
		/// <param name="uiRoot">표시에 사용할 UIRoot</param>
		public static PvPMatcher show( UIRoot uiRoot )
		{
			var pvpMatcher = loadPrefab( uiRoot );
			pvpMatcher.start();
			return pvpMatcher;
		}

		/// <summary>
		/// PvPMatcher 전용 프리펩을 읽어들이고 프리펩으로 부터 인스턴스된 게임 오브젝트에 MonoBehaviour 컴포넌트를 붙입니다.
		/// <returns>MonoBehaviour 컴포넌트 (인스턴스를 컴포넌트로 돌려줌), 읽지 못하면 null</returns>
		/// </summary>
		private static PvPMatcher loadPrefab( object uiRoot )
		{
			GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab( "progress_box" );
			var newInstance = NGUITools.AddChild( ((UnityEngine.Component)uiRoot).gameObject, prefab );
			// Activating before AddComponent lets Awake run inside AddComponent, so _progressBox
			// is set before start uses it.
			newInstance.SetActive(true);
			
			return newInstance.AddComponent<PvPMatcher> ();
		}

		public void start()
		{		
			var depthObject = this.gameObject.GetComponent<GUIDepthObject>();
			// Both the depth object's close and the box's close button lead to the same
			// confirmation dialog.
			depthObject.closeEvent = this.closeClicked;

			var progressBox = this.GetComponent<ProgressBox>();
			progressBox.eventClose += (delegate() {
				this.closeClicked();
			});

			this._progressBox.setTitle( L10n.getText( "txt_ui_enter_to_pvp" ) );
			this._progressBox.setMessage( L10n.getText( "txt_msg_pvp_finding_rival" ) );
			this._progressBox.setBottomMessage( L10n.getText( "txt_msg_pvp_warning" ) );

			this.StartCoroutine(this.doStartProgress());
		}

		public void close()
		{
			GameObject.Destroy(this.gameObject);
		}
		#endregion
		private IEnumerator doStartProgress()
		{
			this._progressBox.setProgress(0.0f, null);
			float elapsedTimeInSec = 0f;
			// Because of <=, the loop can run one frame past the timeout before leaving.
			while (elapsedTimeInSec <= this.timeout)
			{
				yield return null;
				elapsedTimeInSec += Time.deltaTime;
				// With timeout 30 and elapsed 7.5, progress is 0.25 and the box shows 7 of 30
				// seconds.
				var progressPersent = Mathf.Clamp01(elapsedTimeInSec / this.timeout);
				this._progressBox.setProgressSecond(progressPersent, (int)elapsedTimeInSec, (int)this.timeout);
			}

			// Destroying the object through close stops this coroutine, so the timeout then never
			// fires.
			if (null != this.timeOutHandler)
			{
				this.timeOutHandler();
			}
		}
	}
}
