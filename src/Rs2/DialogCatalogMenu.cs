/*
 * Shows the catalog menu and marks which catalogs have unclaimed rewards. On activation it sets
 * the localized title, refreshes the base UI, then shows each "new" badge only if the account
 * holds a catalog entry with a nonzero reward flag. The event handlers open the supporter,
 * equipment or prefix catalog through the dialog menu manager.
 */
using UnityEngine;

namespace Rs2
{
	public class DialogCatalogMenu : DialogBase
	{
		[SerializeField]
		private GameObject equipNew;
		[SerializeField]
		private GameObject supporterNew;

		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();

			init(L10n.getText("txt_ui_catalog"), gameObject);

			base.uiUpdate();

			// Badges are recomputed only on activation, so rewards claimed while this menu is open
			// leave them unchanged until it is reopened.
			equipNew.SetActive(hasEquipCatalogReward());
			supporterNew.SetActive(hasSupporterCatalogReward());
		}

		public bool hasEquipCatalogReward()
		{
			// Stops at the first entry with a reward; an empty collection yields false.
			foreach (var catalogData in Singleton<Account>.instance.equipCatalogs)
			{
				if(catalogData.Value.hasReward != 0)
				{
					return true;
				}
			}

			return false;
		}

		public bool hasSupporterCatalogReward()
		{
			foreach (var catalogData in Singleton<Account>.instance.supporterCatalogs)
			{
				if (catalogData.Value.hasReward != 0)
				{
					return true;
				}
			}

			return false;
		}

		///////////
		// EVENT //
		///////////
		public void gevSupporterCatalog()
		{
			// Without a manager instance the button press is silently ignored.
			if (MonoSingleton<DialogMenuManager>.hasInstance() == false)
			{
				return;
			}

			MonoSingleton<DialogMenuManager>.instance.openSuppoterCatalog();
		}

		public void gevWeaponCatalog()
		{
			if (MonoSingleton<DialogMenuManager>.hasInstance() == false)
			{
				return;
			}

			MonoSingleton<DialogMenuManager>.instance.openEquipmentCatalog();
		}

		public void gevPrefixCatalog()
		{
			if (MonoSingleton<DialogMenuManager>.hasInstance() == false)
			{
				return;
			}

			MonoSingleton<DialogMenuManager>.instance.openPrefixCatalog();
		}
	}
}
