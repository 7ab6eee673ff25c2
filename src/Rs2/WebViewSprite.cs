using UnityEngine;
using System;

namespace Rs2
{
	/// <summary>
	/// Shows an embedded web page laid over this sprite's on-screen rectangle.
	/// </summary>
	[RequireComponent (typeof (WebViewObject))]
	public class WebViewSprite : UISprite
	{
		public string url { get; private set; }
		
		WebViewObject _webView = null;

		/// <summary>
		/// Hides the page whenever the sprite is disabled; the web view is kept, so a later load
		/// reuses it.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();
			close();
		}
		
		//
		// call this function to open web using given url
		//
		public void open(string url)
		{
			// Deferred to the main thread, so open can be called from other threads.
			MainThreadManager.Run( () => {
				load(url);
			});
		}
		
		//
		// call this function to close web
		//
		public void close()
		{
			hide();
		}
		
		//
		// call this function to load web using given url
		//
		public void load(string url)
		{
			// The url is recorded even when no web view exists.
			this.url = url;
			initWebView();
			if(_webView != null)
				_webView.LoadURL(url);
		}

		//
		// call this function to view previous web in history
		//
		public void goBack()
		{
			if(_webView != null)
			{
				_webView.GoBack();
			}
		}

		//
		// Return true if webview can back
		//
		public bool canGoBack()
		{
			return (_webView != null)  && _webView.CanGoBack();
		}
		
		//
		// INTERNAL METHODS
		//

		//
		// initialize WebView once
		//
		[System.Diagnostics.Conditional("NOT_IN_UNITY_EDITOR")]
		void initWebView()
		{
			if(_webView == null)
			{
				_webView = GetComponent<WebViewObject>();
				_webView.Init(
					(msg) => {
					},
					false,
					"Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",
					(msg) => {
					},
					(msg) => {
						// Margins are re-applied from this callback, which can run after
						// initialization.
						setMargins();
					});
			}
			setMargins();
			_webView.SetVisibility(true);
		}
		
		//
		// show WebView
		//
		void show ()
		{
			if(_webView != null)
			{
				setMargins();
				_webView.SetVisibility(true);
			}
		}
		
		//
		// hide WebView
		//
		void hide ()
		{
			if(_webView != null)
				_webView.SetVisibility(false);
		}
		
		//
		// calculate margins for WebView
		//
		void setMargins()
		{
			if(_webView == null) return;

			// The margins are the sprite's distance from each screen edge. For example, on a
			// 1080x1920 screen with the top-left corner at (100,1700) and the bottom-right at
			// (980,200), the call is SetMargins(100,220,100,200).
			Camera cam = NGUITools.FindCameraForLayer(base.gameObject.layer);

			Vector2 botLeft = cam.WorldToScreenPoint(worldCorners[3]);
			Vector2 topRight = cam.WorldToScreenPoint(worldCorners[1]);
			int left = (int)topRight.x;
			int bottom = Screen.height - (int)topRight.y;
			int right = Screen.width - (int)botLeft.x;
			int top = (int)botLeft.y;	

			_webView.SetMargins(left, bottom, right, top);
		}
	}
}
