/*
 * Plays a sprite-sheet animation on a Unity renderer by moving and scaling the main texture's UV
 * window each frame. Awake hides the renderer. Each OnEnable starts the play coroutine, which
 * waits for startDelay, shows the renderer, steps through cells once per frame and hides the
 * renderer again when done. increaseIndex turns elapsed time into a cell index, and
 * setSpriteAnimation maps that index to a column and row inside a block that starts at colNumber
 * and rowNumber.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
	public class AnimatedTextureUV : MonoBehaviour
	{
		public int colCount =  4;
		public int rowCount =  4;

		public int rowNumber =  0; //Zero Indexed
		public int colNumber =  0; //Zero Indexed
		public int totalCells =  4;
		public int fps = 10;
		public float startDelay = 0;
		public int loopCount = -1; // <=0 : infinite
		public float duration = 0; // 0 : 무한대기
		public WrapMode wrapMode = WrapMode.ClampForever;
		
		Renderer _renderer;
		float _currentTime;
		int _currentIndex = 0;
		
		void Awake()
		{
			_renderer = GetComponent<Renderer>();
			_renderer.enabled = false;
		}

		void OnEnable()
		{
			StartCoroutine(play());
		}

		IEnumerator play()
		{
			bool isFinalCell;
			float playTime = 0;
			int loopCnt = 0;

			// The start time is taken before startDelay, so the delay counts toward duration.
			playTime = Time.timeSinceLevelLoad;

			if (startDelay > 0)
			{
				yield return new WaitForSeconds(startDelay);
			}

			_renderer.enabled = true;
			_currentIndex = 0;

			if (loopCount > 0)
			{
				// With a positive loopCount, each pass resets time and index. A Once pass ends
				// after showing the final cell, while Loop and ClampForever passes end only when
				// isExpired reports true.
				for (loopCnt = 0; loopCnt < loopCount; ++loopCnt)
				{
					_currentTime = 0;
					_currentIndex = 0;
					isFinalCell = false;

					while (true)
					{
						//calculate index
						isFinalCell = (_currentIndex >= totalCells - 1);

						//repeat when exhausting all cells, clamp otherwise
						if (!isFinalCell || wrapMode == WrapMode.Loop)
						{
							increaseIndex();
							setSpriteAnimation();
						}

						yield return null;

						if (wrapMode == WrapMode.Once)
						{
							if (isFinalCell)
							{
								break;
							}
						}
						else if (isExpired(playTime))
						{
							break;
						}
					}
				}
			}
			else
			{
				_currentTime = 0;

				while (true)
				{
					if (isExpired(playTime))
					{
						break;
					}

					increaseIndex();
					setSpriteAnimation();
					yield return null;
				}
			}
			
			_renderer.enabled = false;
		}

		bool isExpired(float startTime)
		{
			float time;

			if (duration <= 0)
			{
				return false;
			}

			time = Time.timeSinceLevelLoad - startTime;

			if (time < duration)
			{
				return false;
			}

			return true;
		}
		
		void increaseIndex()
		{
			int index;

			//increase _currentTime
			_currentTime += Time.deltaTime;

			//calculate index
			index = (int)(_currentTime * fps);

			// At fps 10 and 0.35 s elapsed, index is 3. With totalCells 4, the modulo keeps it in
			// 0..3, so at 0.45 s index 4 wraps to 0.
			_currentIndex = index % totalCells;
		}
		
		void setSpriteAnimation()
		{
			int u;  //Column Index
			int v;  //Row Index

			float width = 1f/colCount;
			float height = 1f / rowCount;

			u = _currentIndex % colCount;
			v = _currentIndex / colCount;
			
			Vector2 size = new Vector2(width, height);
			
			var xOffset = (u + colNumber) * size.x;
			// Texture V runs bottom-up, so rows are counted down from the top. With rowCount 4,
			// row 0 gets yOffset 0.75 and row 1 gets 0.5.
			var yOffset = (1.0f - size.y) - (v + rowNumber) * size.y;
			var offset = new Vector2(xOffset, yOffset);
			
			// Renderer.material gives this renderer its own material instance, so these offsets do
			// not change other objects that share the original material.
			Material mat = _renderer.material;
			mat.SetTextureOffset("_MainTex", offset);
			mat.SetTextureScale("_MainTex", size);
		}

		public enum WrapMode
		{
			Once,
			Loop,
			ClampForever
		}
	}
}
