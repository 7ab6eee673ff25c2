/*
 * Scales both cameras' local positions once at startup by the screen's height-to-width ratio, so
 * that a 1280x720 screen leaves them unchanged.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class AdjustVSCameraPosition : MonoBehaviour
	{
		[SerializeField] Transform leftCam;
		[SerializeField] Transform rightCam;
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void Awake()
		{
			float h;
			
			// Wider screens give a factor below 1, which pulls both cameras toward their parent's
			// origin.
			h = ( float )Screen.height / ( float )Screen.width * 1280f / 720f;
			
			leftCam.localPosition *= h;
			rightCam.localPosition *= h;
		}
	}
}
