/*
 * Renders one floor entry of a tower list. setData stores the current and next floor numbers and
 * the floor's template, then updateContents fills the floor label, reward icon, base texture and
 * lock and clear markers. A floor is locked when it is not cleared and is neither the current nor
 * the next floor. gevSelectFloor raises selectFloor with the floor number taken from the
 * template's tower code.
 */
using System;
using UnityEngine;

namespace Rs2
{
	public class TowerFloorItem : MonoBehaviour
	{
		public event Action<int> selectFloor = delegate(int floor) { };

		[SerializeField]
		private GUITowerFloor guiLinker;

		private TowerTemplate floorTemplate;

		private int currFloor;

		private int nextFloor;

		public void setData(int current, int next, int maxFloor, TowerTemplate tableValue)
		{
			currFloor = current;
            nextFloor = next;
			floorTemplate = tableValue;
			updateContents(maxFloor);
        }

		private void updateContents(int maxFloor)
		{
			// A missing template or a zero tower code leaves the GUI untouched, and gevSelectFloor
			// uses the same guard.
			if (floorTemplate == null || (int)floorTemplate.towerCode == 0)
			{
				return;
			}
			int floor = TowerCode.getFloor(floorTemplate.towerCode);
			guiLinker.floorLabel.text = floor.ToString();
			bool isCleared = Singleton<Account>.instance.clearedTowersManager.isClearedFloor(floorTemplate);
			DataCode.Value rewardCode = floorTemplate.reward_code;
			uint amountMin = floorTemplate.reward_amount_min;
			uint amountMax = floorTemplate.reward_amount_max;
			guiLinker.rewardSprite.atlas = ContentHelper.Item.getAtlas(rewardCode);
			bool isReachable = currFloor == floor || nextFloor == floor;
			bool isLocked = !isCleared && !isReachable;
			// Locked floors show only the reward grade sprite, so the actual reward icon stays
			// hidden until the floor is reachable or cleared.
			if (isLocked)
			{
				guiLinker.rewardGrade.spriteName = ContentHelper.Item.getGradeSpriteName(rewardCode);
			}
			else
			{
				guiLinker.rewardSprite.spriteName = ContentHelper.Item.getIconName(rewardCode);
			}
			// The %10 test comes first, so floor 10 gets Middle3 and floor 15 gets Middle2. Other
			// floors keep their current base texture.
			if (floor % 10 == 0)
			{
				guiLinker.baseTexture.mainTexture = MonoSingleton<ResourceManager>.instance.loadTowerTexture("towerFloor_Middle3");
			}
			else if (floor % 5 == 0)
			{
				guiLinker.baseTexture.mainTexture = MonoSingleton<ResourceManager>.instance.loadTowerTexture("towerFloor_Middle2");
			}
			if (isLocked)
			{
				guiLinker.rewardAmount.text = string.Empty;
			}
			else if (amountMin != amountMax)
			{
				guiLinker.rewardAmount.text = string.Format("{0:N0}~{1:N0}", amountMin, amountMax);
			}
			else
			{
				guiLinker.rewardAmount.text = L10n.toIntString(amountMin);
			}
			guiLinker.lockObject.SetActive(isLocked);
			guiLinker.clearObject.SetActive(isCleared);
			// lastFloorFx is only switched on here and is never turned off for other floors.
			if (maxFloor == floor)
			{
				guiLinker.lastFloorFx.SetActive(true);
			}
		}

		public void gevSelectFloor()
		{
			if (floorTemplate != null && (int)floorTemplate.towerCode != 0)
			{
				this.selectFloor(TowerCode.getFloor(floorTemplate.towerCode));
			}
		}
	}
}
