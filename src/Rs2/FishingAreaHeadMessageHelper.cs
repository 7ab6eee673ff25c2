/*
 * Keeps a UI label following a target transform and, when triggered, opens a fishing area's menu
 * or walks the local player to that area.
 */
using UnityEngine;

namespace Rs2
{
	public class FishingAreaHeadMessageHelper : MonoBehaviour
	{
		FishingArea _fishingArea;

		public FishingAreaHeadMessageHelper()
		{
		}
		
		public void setFishingArea(FishingArea fishingArea)
		{
			// Must be set before gevGotoTargetObject runs, which uses this field unchecked.
			_fishingArea = fishingArea;
		}
		
		public void setTarget(Transform target)
		{
			UIFollowTarget comp = GetComponent<UIFollowTarget>();
			comp.target = target;
			// Without the camera singleton, the follow camera is left unchanged.
			if (MonoSingleton<MainPlayCamera>.hasInstance())
			{
				comp.gameCamera = MonoSingleton<MainPlayCamera>.instance.mainCamera;	
			}
		}
		
		public void gevGotoTargetObject()
		{
			if (MonoSingleton<SquareManager>.hasInstance())
			{
				SquareManager squareManager = MonoSingleton<SquareManager>.instance;
				if (squareManager.localPlayer.isInFishingArea && _fishingArea.hasPlayerIn)
				{
					_fishingArea.enterMenu();
					return;
				}
				squareManager.localPlayer.isMoveToFishing = true;
				squareManager.tryToGoToTargetTransform(_fishingArea);
			}
		}
	}
}
