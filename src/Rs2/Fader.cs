/*
 * Draws a full-screen colour overlay with immediate-mode GUI and animates it linearly from a start
 * colour to a target colour. FadeIn and FadeOut set the overlay to their configured start colour,
 * then StartFade stores the target and a per-second colour step. Each Repaint pass of OnGUI adds
 * that step scaled by frame time until the alpha is within one step of the target. The overlay
 * colour lives in a single-pixel texture that is rewritten whenever the colour changes.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
	[System.Serializable]
	public class FadeData
	{
		public bool enable = false;
		public Color startColor = Color.white;
		public Color targetColor = Color.white;
		public float duration = 1.0f;
	}

	public class Fader : MonoBehaviour
	{
		// -----------------------------------------

		[SerializeField]	private FadeData fadeInData;
		
		[SerializeField]	private FadeData fadeOutData;
		
		private GUIStyle bgGuiStyle = new GUIStyle();
		
		private Texture2D fadeTexture;
		
		private Color currentOverlayColor = Color.clear;
		
		private Color targetOverlayColor = Color.clear;
		
		private Color deltaColor = Color.clear;

		private int fadeGuiDepth = 3;
		
		private bool doFading = false;

		private Camera _guiCamera;

		/// <summary>
		/// True from StartFade until the overlay reaches its target; FadeCameraAdapter polls this
		/// to know when a fade-out has finished.
		/// </summary>
		public bool fading									{ [MethodImpl(MethodImplOptions.NoInlining)] get { return doFading; } }

		private Camera guiCamera
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Looked up once by layer and cached for later calls.
				if(null == _guiCamera)
					_guiCamera = NGUITools.FindCameraForLayer(30);
				return _guiCamera;
			}
		}

		// -----------------------------------------

		// Called when the game stats
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
		{
			// 화면에 fading 기능을 수행하는 Texture2D 생성
			fadeTexture = new Texture2D(1, 1);

			// 관련 GUI Component 설정
			bgGuiStyle.normal.background = fadeTexture;

			// The texture starts transparent, so nothing is drawn until a fade begins.
			SetScreenOverlayColor(currentOverlayColor);
		}
		
		// Called when rendering the GUI
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnGUI()
		{
			if(!doFading)
				return;

			// OnGUI runs several times per frame; advancing only on Repaint applies one step per
			// frame.
			if(Event.current.type == EventType.Repaint && currentOverlayColor != targetOverlayColor)
			{
				// Only alpha decides completion. For example, alpha from 1 to 0 over 1 second
				// gives a step of -1 per second, about -0.017 per frame at 60 fps. When the
				// remaining gap is smaller than one frame's step, the colour snaps to the target.
				if (Mathf.Abs(currentOverlayColor.a - targetOverlayColor.a) < Mathf.Abs(deltaColor.a) * Time.deltaTime)
				{
					currentOverlayColor = targetOverlayColor;

					SetScreenOverlayColor(currentOverlayColor);

					deltaColor = new Color(0, 0, 0, 0);

					doFading = false;
				}
				else
				{
					SetScreenOverlayColor(currentOverlayColor + deltaColor * Time.deltaTime);
				}
			}
					
			if (currentOverlayColor.a > 0.0f)
			{
				GUI.depth = fadeGuiDepth;

				// 위아래 10픽셀을 여분으로 추가
				Rect rect;
				if (GameManager.instance.needForceCameraRatio)
				{
					// 현재 camRect의 xMin에 해당하는 pixel 좌표
					float screenMinX = Screen.width * guiCamera.rect.xMin;

					// Limits the overlay to the camera's viewport columns: with a 1920-pixel
					// screen, xMin 0.125 and width 0.75, it spans x 240 to 1680.
					rect = new Rect(screenMinX, -10, Screen.width * guiCamera.rect.width, Screen.height + 10);
				}
				else
				{
					rect = new Rect(-10, -10, Screen.width + 10, Screen.height + 10);
				}
				
				GUI.Label(rect, fadeTexture, bgGuiStyle);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartFade(Color newScreenOverlayColor, float fadeDuration)
		{	
			doFading = true;
			
			targetOverlayColor = newScreenOverlayColor;
			
			// Step per second measured from the current colour, so a fade starts from whatever
			// colour is showing.
			deltaColor = (targetOverlayColor - currentOverlayColor) / fadeDuration;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetScreenOverlayColor(Color newScreenOverlayColor)
		{
			currentOverlayColor = newScreenOverlayColor;
			
			fadeTexture.SetPixel(0, 0, currentOverlayColor);
			
			// Apply uploads the pixel change; without it the drawn texture would keep its old
			// colour.
			fadeTexture.Apply();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FadeIn()
		{
			SetScreenOverlayColor(fadeInData.startColor);
			StartFade(fadeInData.targetColor, fadeInData.duration);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FadeOut()
		{
			SetScreenOverlayColor(fadeOutData.startColor);
			StartFade(fadeOutData.targetColor, fadeOutData.duration);
		}
	}
}
