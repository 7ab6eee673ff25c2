/*
 * Fades the screen in when a watched camera object becomes active and out when it becomes
 * inactive, by polling its active state every frame and calling the required Fader. A small state
 * machine allows a fade-in only from Ready and a fade-out only after a fade-in. A coroutine
 * returns the state to Ready once the fader stops fading.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Rs2
{
	[RequireComponent(typeof(Fader))]
	public class FadeCameraAdapter : MonoBehaviour
	{
		[SerializeField]	private GameObject camerObject;

		private Fader fader;
		private bool prevCam;
		private bool currCam;

		private FadeStateType stateType = FadeStateType.None;
		
		private enum FadeStateType
		{
			None = 0,
			Ready,
			FadeIn,
			FadeOut
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void Awake()
		{
			fader = GetComponent<Fader>();

			currCam = camerObject.activeSelf;
			prevCam = currCam;
			stateType = FadeStateType.Ready;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		void Update()
		{
			if(null == fader)
				return;

			if(null == camerObject)
				return;

			if(camerObject.activeSelf)
			{
				if(!currCam)
					currCam = true;
			}
			else
			{
				if(currCam)
					currCam = false;
			}
			
			if(currCam == prevCam)
				return;

			if(stateType == FadeStateType.Ready && currCam)
			{
				if(fader != null)
					fader.FadeIn();

				stateType = FadeStateType.FadeIn;
			}
			else if(stateType == FadeStateType.FadeIn && !currCam)
			{
				if(fader != null)
					fader.FadeOut();

				stateType = FadeStateType.FadeOut;
				StartCoroutine(checkCompleteFadeOut());
			}

			// prevCam is updated even when no transition was applied, so a toggle made during a
			// fade-out is dropped rather than replayed later.
			prevCam = currCam;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerator checkCompleteFadeOut()
		{
			WaitForSeconds waitFrame = new WaitForSeconds(0.15f);

			// Polled every 0.15 seconds; the state stays FadeOut until the fader reports it has
			// finished.
			while(stateType == FadeStateType.FadeOut && fader.fading)
			{
				yield return waitFrame;
			}

			stateType = FadeStateType.Ready;
		}
	}
}
