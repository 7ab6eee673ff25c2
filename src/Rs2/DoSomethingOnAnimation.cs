/*
 * Adds animation events to clips that, when they fire on this object, either invoke the assigned
 * animationEvent delegate or play a named effect sound through the AudioManager.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class DoSomethingOnAnimation : MonoBehaviour
	{
		public delegate void dAnimationFunc();
		public dAnimationFunc animationEvent;
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void addEvent( AnimationClip clip )
		{
			var eventObj = new AnimationEvent();
			eventObj.time = clip.length;
			// Unity finds the handler by this name on the animated GameObject's components, so the
			// string must match doSomething; each call adds another event to the clip.
			eventObj.functionName = "doSomething";
			
			clip.AddEvent( eventObj );
		}
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void addEvent( AnimationClip clip, float time )
		{
			var eventObj = new AnimationEvent();
			eventObj.time = time;
			eventObj.functionName = "doSomething";
			
			clip.AddEvent( eventObj );
		}
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void addSoundEvent( AnimationClip clip, float time, string effectName )
		{
			var eventObj = new AnimationEvent();
			eventObj.time = time;
			eventObj.functionName = "playEffectSound";
			eventObj.stringParameter = effectName;
			
			clip.AddEvent( eventObj );
		}
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void doSomething()
		{
			// animationEvent must be assigned before the event fires, or this call throws.
			animationEvent();
		}
		
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		void playEffectSound( string effectName )
		{
			MonoSingleton<AudioManager>.instance.playEffectSound( effectName );
		}
	}
}
