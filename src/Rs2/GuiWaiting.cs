using System;
using UnityEngine;

namespace Rs2
{
	public class GuiWaiting : MonoBehaviour 
	{
		public enum TextType { loading, waiting }

		/// <summary>
		/// Guards show and hide so waitingCount changes by exactly one per open wait.
		/// </summary>
		private bool _isVisible = false;

		[SerializeField] private UISprite spriteDim;
		[SerializeField] private GameObject loadingAnimation;
		[SerializeField] private UISprite textSprite;
		[SerializeField] private UILabel text;
		

        void OnDestroy()
        {
            // Releases this object's share of waitingCount if it is destroyed while still shown.
            this.hide();
        }

		/// <summary>
		/// テキストのスプライトを設定する(loading or waiting)
		/// </summary>
		/// <param name="type">Type.</param>
		 public void setTextSprite(TextType type)
		{
			var spriteName = string.Empty;

			switch(type)
			{
			case TextType.loading:    spriteName = "C_0032_Loading03"; break;
			case TextType.waiting:    spriteName = "C_0032_Loading_Waiting"; break;
			}

			textSprite.spriteName = spriteName;
		}

        /// <summary>
        /// 待機中を挿入して出す
        /// </summary>
        /// <param name="isInvisibleLoading">ローディング表示を隠すかどうか</param>
        public void show(bool isInvisibleLoading = false)
		{
			// A repeated show is ignored, so the count is not raised twice.
			if(_isVisible) return;

			this.checkForceCameraRatio();

			// Invisible loading keeps input blocked while hiding the dim, the animation and the
			// text.
			this.basicSet(!isInvisibleLoading);
	
			gameObject.SetActive(true);

            MonoSingleton<WaitingController>.instance.waitingCount++;

			this._isVisible = true;
        }

        /// <summary>
        /// 待機中を非表示
        /// </summary>
        public void hide()
        {
			if(!_isVisible) return;

			gameObject.SetActive(false);

			this.hideWaitngMsg();

			// During shutdown the controller may already be gone, and the count is then skipped.
			if(MonoSingleton<WaitingController>.hasInstance())
                MonoSingleton<WaitingController>.instance.waitingCount--;

			this._isVisible = false;

			// Restores the visible parts so a later show with default arguments looks normal.
			this.basicSet(true);
        }

		/// <summary>
		/// Ends a wait that WaitingController.show opened: it is hidden and its object destroyed,
		/// since every show makes a new instance.
		/// </summary>
		public void stop()
		{
			this.hide();
			Destroy(gameObject);
		}

		/// <summary>
		/// 背景が普通の黒に
		/// </summary>
		public void setBlackBackground()
		{
			this.spriteDim.color = Color.black;
		}

		/// <summary>
		/// 待機中メッセージのセッティング
		/// </summary>
		/// <param name="msg">待機中メッセージ</param>
		public void setWaitingMsg(string msg)
		{
			if(this.text != null)
			{
				this.text.gameObject.SetActive(true);

				this.text.text = msg;
			}
		}

		/// <summary>
		/// 待機中メッセージを隠す
		/// </summary>
		private void hideWaitngMsg()
		{
			if(this.text != null)
			{
				this.text.text = string.Empty;

				this.text.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 基本的なコンポーネントのセッティング
		/// </summary>
		private void basicSet(bool isShow)
		{
			this.loadingAnimation.SetActive( isShow );      // ローディング
			this.spriteDim.enabled       = isShow;      // 背景
			this.textSprite.enabled      = isShow;      // テキスト
		}

		/// <summary>
		/// 強制メイン画面比率が有効であれば、
		/// 自身のカメラも3Dモデルが見える用に調整する
		/// </summary>
		private void checkForceCameraRatio()
		{
			// メインカメラのビューポートを調整していない場合はやる必要は無い
			if(!MonoSingleton<GameManager>.instance.needForceCameraRatio) return;

			var cameras = this.GetComponentsInChildren<Camera>();

			for( int i = 0; i < cameras.Length; i++ )
			{
				MonoSingleton<ForceCameraRatioManager>.instance.CalculateAndSetCameraRatios( cameras[i] );
			}
		}
	}
}
