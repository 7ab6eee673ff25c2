/*
 * A dialog that lists the fish the account holds. Activating it rebuilds the grid: it clears the
 * grid, sorts the fish list, and adds one FishingNetItem for each fish with a positive count and a
 * known template. It then repositions the grid and resets the scroll. Deactivating it re-activates
 * the game info dialog UI when one is found. addedToShop hides the close button and the dim so the
 * popup can sit inside a shop.
 */
using System.Collections.Generic;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2
{

	public class FishingNetPopup : DialogBase
	{
		[SerializeField]	private GameObject	closeButton;
		[SerializeField]	private GameObject	dim;

		[SerializeField]	
		private GridController	gridCtrlr;

		[SerializeField]	
		private UIScrollView	scrollView;

		public override void onActivateDialogMenu()
		{
			this.updateContents();
		}

		public override void onDeactivateDialogMenu()
		{
			DialogGameInfoUI dialogUI	= this.getDialogUI();
			
			if (dialogUI != null)
			{
				dialogUI.activate(true);
			}
		}

		public void addedToShop()
		{
			this.closeButton.SetActive(false);

			this.dim.SetActive(false);
		}

		public void updateContents()
		{
			this.gridCtrlr.removeAllItem();

			List<Fish> fishes = Singleton<Account>.instance.getFishList();

			// Sort
			fishes.Sort(sortByGrade);

			int i;
			int count;
			for (i=0, count= fishes.Count; i<count; ++i)
			{
				Fish fish		= fishes[i];

				// Fish with a count of zero or less get no row.
				if (fish.value <= 0)	continue;

				DataCode.Value dataCode	= ContentHelper.Fish.getFishCode((PaymentMethod)fish.type);

				FishTemplate fishTemp	= BaseDataTable<FishTable,FishTemplate,DataCode.Value>.instance.getTemplate(dataCode);
				// Fish types that have no template are skipped.
				if (fishTemp == null) continue;

				GameObject go	= this.gridCtrlr.addItem(false);

				FishingNetItem item	= go.GetComponent<FishingNetItem>();

				item.setItem(fishTemp, fish.value);
			}

			// Layout runs once, after all rows have been added. The scroll view then returns to
			// its starting position.
			this.gridCtrlr.reposition();

			scrollView.ResetPosition();
		}

		/// <summary>
		/// Higher grades come first, and equal grades are ordered by ascending type. For example,
		/// two fish of the same grade with types 105 and 102 come out as 102, then 105.
		/// </summary>
		private int sortByGrade(Fish lhv, Fish rhv)
		{
			ItemGrade.Value	gradeLhv	= ContentHelper.Fish.getGrade((PaymentMethod)lhv.type);
			ItemGrade.Value	gradeRhv	= ContentHelper.Fish.getGrade((PaymentMethod)rhv.type);

			if(gradeLhv < gradeRhv)	return 1;
			if(gradeLhv > gradeRhv)	return -1;

			if(lhv.type < rhv.type) return -1;
			if(lhv.type > rhv.type) return 1;

			return 0;
		}

		public void gevClose()
		{
			this.closeDialogMenu();
		}
	}
}
