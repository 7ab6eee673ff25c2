/*
 * Shows the name, sub-description and description of a guild hall item at its current level,
 * chooses which button layout appears, and routes the button presses. Level-up is allowed only for
 * the guild master and below the table's max level, and then hands over to the controller, as
 * detail info does. The additional action opens the guild shop or lights a campfire. setController
 * and openGuildHallItemInfo must come before any button handler, since the handlers read the
 * stored controller, item info and max-level flag. Lighting a campfire asks for a gold payment at
 * the orb-discounted cost, sends the server request, then broadcasts or applies the result,
 * announces it in guild chat and reports the gold spent.
 */
using Rs2;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class GuildHallItemInfoPopup : MonoBehaviour
	{
		[SerializeField]
		private UILabel    _nameLabel			= null;
		
		[SerializeField]
		private UILabel    _descLabel   		= null;

		[SerializeField]
		private UILabel	   _subDescLabel		= null;

		[SerializeField]
		private GameObject _singleButton		= null;

		[SerializeField]
		private GameObject _multiButton			= null;

		[SerializeField]
		private GameObject _additionalActionButton = null;

		[SerializeField]
		private UILabel    _additionalActionLabel  = null;
		
		/// <summary>
		/// Set by setPopupInfo; read by gevLevelUp, gevShowDetailInfo and gevAdditionalction.
		/// </summary>
		private GuildObjectInfo _guildItemInfo  = null;

		private GuildHallItemController _itemController = null;

		/// <summary>
		/// True when the next level is above the table's max, e.g. lv 3 with max level 3 gives 4
		/// &gt; 3, so true.
		/// </summary>
		private bool _isMaxLevel				= false;

		/// <summary>
		/// Holds the shop dialog object between calls; passed by ref to GUIObject.activate.
		/// </summary>
		private GameObject _guildShopObject		= null;

		private Account _account				= null;

		// -------------------------------------------------------------------------------------------------
		private void Awake()
		{
			GUIDepthObject guiDepth = this.gameObject.GetComponent <GUIDepthObject>();
			guiDepth.closeEvent = gevClose;

			_account = Account.instance;
		}
		
		// -------------------------------------------------------------------------------------------------
		public void setController(GuildHallItemController controller)
		{
			_itemController = controller;
        }
		
		// -------------------------------------------------------------------------------------------------
		public void openGuildHallItemInfo(GuildObjectInfo info)
		{
			setPopupInfo(info);
			setButtonInfo(info);
		}

		// -------------------------------------------------------------------------------------------------
		private void setPopupInfo(GuildObjectInfo info)
		{
			_guildItemInfo = info;
			// The code built from item type and level selects both the table row and the localized
			// text keys.
			DataCode.Value dvCode = Rs2.GuildHallCode.makeCode(info.itemType, info.lv);
			GuildHallTemplate template = Rs2.BaseDataTable<Rs2.GuildHallTable, Rs2.GuildHallTemplate, Rs2.DataCode.Value>.instance.getTemplate(dvCode);
			// With no template the method returns after storing info, so the labels and
			// _isMaxLevel keep their earlier values.
			if (null == template)
			{
				return;
			}

			_nameLabel.text = L10n.getDataCodeName(dvCode);
			_subDescLabel.text = L10n.getDataCodeSubDesc(dvCode);
			_descLabel.text = L10n.getDataCodeDesc(dvCode);

			_isMaxLevel = ((info.lv + 1) > BaseDataTable<GuildHallTable, GuildHallTemplate, DataCode.Value>.instance.getMaxLevel(info.itemType));
		}

		// -------------------------------------------------------------------------------------------------
		private void setButtonInfo(GuildObjectInfo info)
		{
			// The guild shop always uses the multi-button layout with its action button shown.
			if (info.itemType == GuildHallItemType.GuildShop)
			{
				_singleButton.SetActive(false);
				_multiButton.SetActive(true);
				_additionalActionButton.SetActive(true);
				_additionalActionLabel.text = L10n.getText("txt_ui_guildhall_guildshop");
				return;
			}

			// A bonfire at level 0 falls through to the single-button layout; above that, the
			// action button is shown only when the upgrade state is Ready.
			if (info.itemType == GuildHallItemType.BonFire && info.lv > 0)
			{
				_singleButton.SetActive(false);
				_multiButton.SetActive(true);

				var upgradeState = _account.guild.guildInfo.getUpgradeState(info);
				_additionalActionButton.SetActive(upgradeState == GuildHallIconState.Ready);
				_additionalActionLabel.text = L10n.getText("txt_ui_guildhall_bonfire");
				return;
			}

			// Here the additional action button's active state is left as it was.
			_singleButton.SetActive(true);
			_multiButton.SetActive(false);
        }

		// -------------------------------------------------------------------------------------------------
		private void openGuildShop()
		{
			// The popup is hidden first; the shop dialog is then activated under the lobby's
			// transform.
			this.gevClose();

			DialogGuildShop dialogGuildShopInfo = GUIObject.activate<DialogGuildShop>(ref _guildShopObject, "DialogGuildShop(Popup)", DialogLobby.instance.transform);
			
			dialogGuildShopInfo.openGuildShopPopup();
		}

		// -------------------------------------------------------------------------------------------------
		private uint getOrbDiscount(uint amount)
		{
			var orbCode			= GuildHallCode.makeCode(GuildHallItemType.Orb, _account.guild.guildInfo.getGuildObjectLevel(GuildHallItemType.Orb));
			var orbTemplate		= Rs2.BaseDataTable<GuildHallTable, GuildHallTemplate, DataCode.Value>.instance.getTemplate(orbCode);

			// Cuts the amount by the orb's buff1Value percent and floors it, e.g. 1000 with
			// buff1Value 20 gives 1000 * 0.01 * 80 = 800.
			return (uint)Mathf.FloorToInt(amount * 0.01f * (float)(100 - orbTemplate.buff1Value));
		}
		
		// -------------------------------------------------------------------------------------------------
		private void makeGuildCampFire()
		{
			// While a fire is burning only a notice is shown and no payment is offered.
			if (null != _itemController.guildBonFire && _itemController.guildBonFire.isOnFire)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_guildhall_campfire_onfire"), null);
			}
			else
			{
				var titleText   = L10n.getText("txt_ui_guildhall_campfire");
				var messageText = L10n.getText("txt_msg_guildhall_make_campfire");
				// The discounted cost is computed once and captured, so the pay box and the gold
				// usage report use the same value.
				var cost        = getOrbDiscount(PropertyTable.costGuildCampFire);

				MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Gold, cost, titleText, messageText, (action) =>
				{
					if (action == PaymentMessageBoxAction.PurchaseOk)
					{
						reqMakeGuildCampFire(() =>
						{
							// Runs only after the server request succeeds, so gold use is reported
							// only for a lit campfire.
							MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Gold, cost);
						});
					}
				});
			}
		}

		// -------------------------------------------------------------------------------------------------
		private void reqMakeGuildCampFire(System.Action callback)
		{
			MonoSingleton<SessionManager>.instance.makeGuildCampfire(_account.id, _account.guild.guildId,
				(RequestResultCode requestResultCode, GuildCampfireInfo value, System.Action retryCallback) =>
				{
					// On failure the error handler gets the retry callback and nothing else in
					// this handler runs.
					if (!SessionManager.isOK(requestResultCode))
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
						return;
					}

					gevClose();

					// With chat connected the result goes out as a guild GUI message; without it
					// the guild info and controller are updated here directly.
					if (MonoSingleton<ChatManager>.instance.isConnected)
					{
						sendGuildGUIMessageMakeCampfire(value);
					}
					else
					{
						_account.guild.guildInfo.setCampfireInfo(value);
						_itemController.makeCampfire();
					}

					// The chat announcement is sent whether or not the update went through chat.
					showGuildfireInfoName(value);

					if (null != callback)
					{
						callback();
					}
				});
		}

		// -------------------------------------------------------------------------------------------------
		private void showGuildfireInfoName(GuildCampfireInfo fireInfo)
		{
			// isBig arrives as a number; only 1 counts as big.
			var isBig = (fireInfo.isBig == 1);
			var colonCount = Common.guildGUIMessagesNonHistoryType[(int)GuildHistory.NonHistoryType.showGuildCampfireMsg];
			// The buff index modulo 100 is shown as the level, e.g. 203 % 100 = 3 gives "Lv3".
			var buffIndex = BuffCode.getBuffIndex((DataCode.Value)fireInfo.buffCode) % 100;
			string bonFireHostName = string.Format(Colors.bonfireHost, fireInfo.nickname);
			string buffIndexLevel = string.Format(Colors.characterLevelColor, "Lv" + buffIndex.ToString());
			string message = string.Format(L10n.getText("txt_alert_guild_make_campfire_3"), bonFireHostName, buffIndexLevel, isBig ? L10n.getText("txt_ui_campfire_big") : string.Empty);
			// The chat line is the table prefix, then the guild id, a comma and the formatted
			// message.
			string chat = colonCount + Singleton<Account>.instance.guild.guildId + "," + message;
			MonoSingleton<ChatManager>.instance.sendGuildChatMessage(chat);
		}

		// -------------------------------------------------------------------------------------------------
		private void sendGuildGUIMessageMakeCampfire(GuildCampfireInfo info)
		{
			// Four comma-separated fields: end time, nickname, isBig flag, buff code.
			string parameter = string.Format("{0},{1},{2},{3}", info.endTimeUTC.ToString(), info.nickname, info.isBig.ToString(), info.buffCode.ToString());
			MonoSingleton<ChatManager>.instance.sendGuildGUIMessageNonHistoryType(GuildHistory.NonHistoryType.makeGuildCampfire, _account.guild.guildId, parameter);
		}
		
		// -------------------------------------------------------------------------------------------------
		public void gevClose()
		{
			this.gameObject.SetActive(false);
		}
		
		// -------------------------------------------------------------------------------------------------
		public void gevLevelUp()
		{
			string     messageString = string.Empty;
			
			// Non-masters are stopped first, so they see the master-only message even at max
			// level.
			if (!Singleton<Account>.instance.guild.guildInfo.isMaster(Singleton<Account>.instance.id))
			{
				messageString = L10n.getText("txt_msg_guildhall_level_up_only_allowed_guild_master");
				MonoSingleton<CommonMessageBox>.instance.showOk(messageString, null);
				return;
			}

			if (_isMaxLevel)
			{
				messageString = L10n.getText("txt_msg_limit_lv");
				MonoSingleton<CommonMessageBox>.instance.showOk(messageString, null);
				return;
			}

			// The info popup is closed before the level-up popup is opened with the stored item.
			gevClose();
			_itemController.openGuildHallLevelUpPopup(_guildItemInfo);
		}

		// -------------------------------------------------------------------------------------------------
		public void gevShowDetailInfo()
		{
			// Unlike level-up, this popup stays open while the detail popup is shown.
			_itemController.openGuildHallDetailInfoPopup(_guildItemInfo.itemType);
		}

		// -------------------------------------------------------------------------------------------------
		public void gevAdditionalction()
        {
			// Item types other than bonfire and guild shop do nothing here.
			switch (_guildItemInfo.itemType)
			{
				case GuildHallItemType.BonFire:
					makeGuildCampFire();
					break;
				case GuildHallItemType.GuildShop:
					openGuildShop();
					break;
			}
        }
	}
}
