//
// This class is derived from EchoGameObject class, so it can use EchoGameObject methods.
//

using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class DissolveFx : EchoGameObject
	{
		public float firstDelayTime;
		public float restTime;
		public float playTime;
		public float beginMix;
		public float endMix;
		public bool	swapMaterial;
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void OnEnable()
		{
			EchoFXEvent evt;
			
			// Schedules a dissolve from beginMix to endMix after firstDelayTime, then the reverse
			// dissolve once the first has played and rested; with a delay of 1, playTime 2 and
			// restTime 3, the second starts at 6. Every enable schedules a new pair.
			evt = EchoFXEvent.Dissolve_echoShader( this, beginMix, endMix, playTime );
			evt.StartDelay( firstDelayTime );
			
			if( swapMaterial == true )
				evt.SetEventStart( swapStartCallback );
			
			
			evt = EchoFXEvent.Dissolve_echoShader( this, endMix, beginMix, playTime );
			evt.StartDelay( firstDelayTime + playTime + restTime );
			
			if( swapMaterial == true )
				evt.SetEventDone( swapDoneCallback );
		}
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void swapStartCallback()
		{
			SwapMaterial();
		}
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void swapDoneCallback( bool forceStop )
		{
			SwapMaterial();
		}
		
	}
}
