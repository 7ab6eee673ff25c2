/*
 * Scales this object's and the close-up camera's local positions once at startup to fit the
 * screen's aspect ratio.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class AdjustPlayerDetailViewPosition : MonoBehaviour
	{
		[SerializeField] Transform closeUpCam;
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void Awake()
		{
			float h;
			
			// A 1280x720 screen gives a factor of 1, while 2340x1080 gives about 0.82.
			h = ( float )Screen.height / ( float )Screen.width * 1280f / 720f;
			
			transform.localPosition *= h;
			closeUpCam.localPosition *= h;
		}
	}
}
