/*
 * Shows a prefix entry in one of two modes: inventory, with the name and level, an equipped label
 * and a buff or blessed description, or catalog, with the name stripped of its level suffix.
 * GUIPrefixItem holds the widget references and activates an item icon under itemIconTransform
 * when a prefix is present. PrefixItemSlot keeps the current PrefixData and forwards button clicks
 * as sell or attach events, or opens the unit forum for its prefix code. Selection state lives in
 * the selectd widget, and activation state lives in _isActivated.
 */
using System;
using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// Because this is a struct stored in a field, calls such as guiLinker.setPrefixInfo update its
	/// private icon fields in place.
	/// </summary>
	[Serializable]
	public struct GUIPrefixItem
	{
		public GameObject InventoryInfo;

		public UILabel prefixName;

		public UILabel prefixDesc;

		public UILabel enchantedLabel;

		public GameObject selectd;

		public GameObject CatalogInfo;

		public UILabel prefixNameInCatalog;

		public GameObject spriteBlock;

		public UIButton spriteBtn;

		public Transform itemIconTransform;

		private GameObject _itemIconObject;

		private InventoryItemIcon _itemIcon;

		public void setPrefixInfo(PrefixData prefixData)
		{
			// A null prefix only hides an icon that is already shown; no icon is created for it.
			if (prefixData == null)
			{
				if (null != _itemIconObject && _itemIconObject.activeInHierarchy)
				{
					_itemIconObject.SetActive(false);
				}
				return;
			}
			_itemIcon = GUIObject.activate<InventoryItemIcon>(ref _itemIconObject, "InventoryItemIcon", itemIconTransform);
			_itemIcon.setPrefixInfo(prefixData);
		}
	}

	public class PrefixItemSlot : MonoBehaviour
	{
		public delegate void CallbackDelegate(PrefixData data);

		public GUIPrefixItem guiLinker;

		private PrefixData _prefixData;

		private bool _isActivated;

		public bool isActivated => _isActivated;

		public bool isSelected => guiLinker.selectd.activeSelf;

		public event CallbackDelegate eventAttach;

		public event Action<PrefixData> eventSell;

		public void updateData(PrefixData data)
		{
			_prefixData = data;
			updateContents();
		}

		public void updataDataInCatalog(PrefixData data)
		{
			guiLinker.CatalogInfo.SetActive(true);
			guiLinker.InventoryInfo.SetActive(false);
			_prefixData = data;
			guiLinker.setPrefixInfo(_prefixData);
			// Strips the level suffixes Lv1 through Lv4 so catalog entries show the bare name,
			// e.g. "X Lv3" becomes "X"; other levels stay in the text.
			string text = data.getNameWithLevel().Replace(" Lv1", string.Empty);
			text = text.Replace(" Lv2", string.Empty);
			text = text.Replace(" Lv3", string.Empty);
			text = text.Replace(" Lv4", string.Empty);
			guiLinker.prefixNameInCatalog.text = text;
		}

		private void updateContents()
		{
			if (_prefixData == null)
			{
				return;
			}
			guiLinker.InventoryInfo.SetActive(true);
			guiLinker.CatalogInfo.SetActive(false);
			guiLinker.setPrefixInfo(_prefixData);
			guiLinker.prefixName.text = _prefixData.getNameWithLevel();
			if (_prefixData.isEquipped)
			{
				guiLinker.enchantedLabel.text = L10n.getText("txt_prefix_attach");
				guiLinker.enchantedLabel.gameObject.SetActive(true);
			}
			else
			{
				guiLinker.enchantedLabel.gameObject.SetActive(false);
			}
			// A blessedType of 0 uses the plain buff text; any other value uses the blessed text.
			if (_prefixData.blessedType == 0)
			{
				guiLinker.prefixDesc.text = _prefixData.getBuffdesc(_prefixData.prefixCode);
			}
			else
			{
				guiLinker.prefixDesc.text = _prefixData.getBlessedBuffDesc(_prefixData.prefixCode);
			}
		}

		public void selectScroll(bool select)
		{
			guiLinker.selectd.SetActive(select);
		}

		/// <summary>
		/// Inactive slots show the block sprite and disable the button; isActivated reports the
		/// last value set here.
		/// </summary>
		public void activateScroll(bool select)
		{
			_isActivated = select;
			guiLinker.spriteBlock.SetActive(!select);
			guiLinker.spriteBtn.enabled = select;
		}

		public void gevSellPrefix()
		{
			this.eventSell.Invoke(_prefixData);
		}

		public void gevAttachPrefix()
		{
			this.eventAttach.Invoke(_prefixData);
		}

		public void gevOpenUnitforum()
		{
			MonoSingleton<Four33UnitForum>.instance.open(_prefixData.prefixCode, UnitforumType.Prefix);
		}
	}
}
