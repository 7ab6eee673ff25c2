/*
 * Scrolls a UITexture by moving its uvRect offset each frame at speedX and speedY, keeping the
 * width and height it had in Awake.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class TextureOffsetScrollerForNGUITexture : MonoBehaviour
	{
		[SerializeField] float speedY;
		[SerializeField] float speedX;
		[SerializeField] bool ignoreTimeScale;										// use real time, not scaled deltaTime.
		
		float timeWentX;
		float timeWentY;
		
		UITexture _uiTexture;
		
		Vector2 _rectWidthHeight;
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void Awake()
		{
			_uiTexture = GetComponent<UITexture>();
			
			_rectWidthHeight = new Vector2( _uiTexture.uvRect.width, _uiTexture.uvRect.height );
		}
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void Update()
		{
			float delta;
			
			if( ignoreTimeScale )
				delta = RealTime.deltaTime;
			else
				delta = Time.deltaTime;
			
			timeWentX += delta * speedX;
			
			// Wraps the offset back by one whole unit once it leaves the -1 to 1 range; for
			// example, 0.95 plus 0.1 gives 1.05, which becomes 0.05.
			if( timeWentX > 1 )
				timeWentX -= 1;
			else if( timeWentX < -1 )
				timeWentX += 1;
			
			
			timeWentY += delta * speedY;
			
			if( timeWentY > 1 )
				timeWentY -= 1;
			else if( timeWentY < -1 )
				timeWentY += 1;
			
			var pos = new Vector2( timeWentX, timeWentY );
			
			// Width and height come from Awake, so any uvRect size change made elsewhere is
			// overwritten every frame.
			_uiTexture.uvRect = new Rect( pos.x, pos.y, _rectWidthHeight.x, _rectWidthHeight.y );
		}
	}
}
