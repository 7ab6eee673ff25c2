/*
 * Unity component that spawns one fishing-area object under each configured spawn point and keeps
 * the resulting FishingArea components so their head messages can be shown or hidden together.
 * createFishingAreas must run first, because the show and hide methods reach only the areas it has
 * collected.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rs2
{
	public class FishingAreaEventController : MonoBehaviour
	{
		//FishingArea가 붙어있는 산과 영역 정보
		[SerializeField] private SquareMenuObjectGenInfo[] fishingAreaGenInfos;

		//머리 위에 뜰 대화창 Prefab
		[SerializeField] private GameObject fishingAreaHeadMessagePrefab;

		private List<FishingArea> _fishingAreas = new List<FishingArea>();
		
		//낚시터의 이벤트 트리거를 만들고 필요한 정보를 셋팅한다.
		public void createFishingAreas()
		{
			// Without a SquareManager instance nothing is created, and the list stays empty.
			if (!MonoSingleton<SquareManager>.hasInstance())
				return;

			var fishingAreaCount = fishingAreaGenInfos.Length;

			for (var index = 0; index < fishingAreaCount; index++)
			{
				var fishingAreaGenInfo = fishingAreaGenInfos[index];
				
				var trigger = fishingAreaGenInfo.generatePos.transform;
				var fishingAreaPrefab = MonoSingleton<ResourceManager>.instance.loadSquareNpcPrefab("o_fishingArea");
				var fishingAreaObject = Unity.instantiate(fishingAreaPrefab, trigger);
				
				//이벤트 트리거와 연결한다. 어느 오브젝트에 걸려 있는 지 알 수 있도록 이름을 바꾸어준다.
				fishingAreaObject.name = fishingAreaGenInfo.generatePos.name;
				var fishingArea = fishingAreaObject.GetComponent<FishingArea>();
				// An object lacking a FishingArea component stays instantiated but is not tracked,
				// so the show and hide helpers skip it.
				if (fishingArea != null)
				{
					// Passes the area trigger, the shared message prefab and the entry's own hide
					// flag.
					fishingArea.initialize(fishingAreaGenInfo.areaTrigger, fishingAreaHeadMessagePrefab, fishingAreaGenInfo.hideHeadMessage);
				
					_fishingAreas.Add(fishingArea);
				}
			}
		}

		public void showHeadMessageHelper()
		{
			var fishingAreaCount = _fishingAreas.Count;
			for (var index = 0; index < fishingAreaCount; ++index)
				_fishingAreas[index].showHeadMessageHelper();
		}

		public void hideHeadMessageHelper()
		{
			var fishingAreaCount = _fishingAreas.Count;
			for (var index = 0; index < fishingAreaCount; ++index)
				_fishingAreas[index].hideHeadMessageHelper();
		}
	}
}
