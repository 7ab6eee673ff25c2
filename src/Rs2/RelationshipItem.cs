/*
 * Shows one relationship entry: a title, a description line, an action button state and up to five
 * NPC avatar cards, each of which opens an NPC info tooltip while held. setRelationshipInfo must
 * run after Awake has sized the per-slot arrays. It derives a RelationshipState from the info,
 * fills the card slots through setAvatarCards and setAvatarCard, then sets the labels and buttons
 * through GUIRelationshipItem. gevActivateRelationship sends the activation request. On success it
 * updates the account, calls the delegate given to setRefreshList and sends a respawn message.
 */
using UnityEngine;
using System;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
	[Serializable]
	public struct GUIRelationshipItem
	{
		public UILabel		titleLabel;
		public UILabel		typeLabel;
		public GameObject	activeButton;
		public GameObject	deactiveButton;
		public GameObject	activatedMark;

		/// <summary>
		/// Each known state shows exactly one of the three widgets; any other state value leaves
		/// all three as they were.
		/// </summary>
		public void setButtonState(RelationshipState state)
		{
			switch (state)
			{
				case RelationshipState.Activated:
					this.activeButton.SetActive(false);
					this.deactiveButton.SetActive(false);
					this.activatedMark.SetActive(true);
					break;
				case RelationshipState.Activatable:
					this.activeButton.SetActive(true);
					this.deactiveButton.SetActive(false);
					this.activatedMark.SetActive(false);
					break;
				case RelationshipState.Deactivated:
					this.activeButton.SetActive(false);
					this.deactiveButton.SetActive(true);
					this.activatedMark.SetActive(false);
					break;
			}
		}
	}


	[Serializable]
	public struct GUIRelationshipInfoTooltip
	{
		public GameObject root;

		public UITexture		supporterSprite;
		public UILabel			nameLabel;
		public UILabel			gradeLabel;
		public GradeStar		gradeStar;

		/// <summary>
		/// When the table has no template for the code, nothing is changed, so the previous NPC's
		/// texture and text stay visible.
		/// </summary>
		public void setInfo(Value npcDataCode)
		{
			int npcGroupIndex = NpcCode.getNpcGroupIndex(npcDataCode);
			NpcTemplate npcTemplate = NpcTable.instance.getTemplate(npcDataCode);

			if(npcTemplate == null) return;

			this.supporterSprite.mainTexture = ResourceManager.instance.loadCardIconTexture(npcTemplate.iconName);

			this.nameLabel.text = L10n.getDataCodeName(npcDataCode);
			this.gradeLabel.text = NpcCode.getGradeText(npcGroupIndex);

			this.gradeStar.setGrade(25, npcGroupIndex, false);
		}
	}


	public class RelationshipItem : MonoBehaviour
	{
		public delegate void dRefreshList();

		[SerializeField]
		private GUIRelationshipItem			_guiRelationshipItem;

		[SerializeField]
		private Transform[]					_avatarCardTransforms;

		[SerializeField]
		private GameObject[]				_activatedEffect;

		[SerializeField]
		private UI_HoldController[]			_holdControl;

		[SerializeField]
		private GUIRelationshipInfoTooltip	_relationshipTooltip;


		private dRefreshList				_refreshList;
		private GameObject[]				_avatarCardObjects;
		private AvatarCard[]				_avatarCards;
		private Value[]						_npcDataCode;
		private Value						_relationshipCode;
		private RelationshipState			_relationshipState;


		private void Awake()
		{
			// The loop in setAvatarCards also uses five slots, so _avatarCardTransforms,
			// _activatedEffect and _holdControl each need at least five inspector entries.
			this._avatarCardObjects = new GameObject[5];
			this._avatarCards = new AvatarCard[5];
			this._npcDataCode = new Value[5];
		}


		public void setRelationshipInfo(RelationshipInfo info)
		{
			// Activated takes priority: info with both flags set is treated as activated, not
			// activatable.
			if(info.isActivated == true)
			{
				this._relationshipState = RelationshipState.Activated;
			}
			else if(info.isActivatable == true)
			{
				this._relationshipState = RelationshipState.Activatable;
			}
			else
			{
				this._relationshipState = RelationshipState.Deactivated;
			}

			bool isActivated = RelationshipState.Activated == this._relationshipState ? true : false;

			this.setAvatarCards(info, isActivated);

			this._relationshipCode = info.relationshipCode;

			this._guiRelationshipItem.titleLabel.text = L10n.getDataCodeName(this._relationshipCode);
			// Uses NGUI color markup, so the description and sub-description are wrapped in one
			// color code when activated and another otherwise, then closed by [-].
			this._guiRelationshipItem.typeLabel.text = string.Format("[{0}]{1} + {2}[-]", isActivated == true ? "50FF25FF" : "FFFFFFFF", L10n.getDataCodeDesc(this._relationshipCode), L10n.getDataCodeSubDesc(this._relationshipCode));
			this._guiRelationshipItem.setButtonState(this._relationshipState);

			// Hides any tooltip left open, so refilling the entry never leaves an outdated NPC
			// tooltip on screen.
			this._relationshipTooltip.root.SetActive(false);
		}


		public void setRefreshList(dRefreshList refresh)
		{
			this._refreshList = refresh;
		}

		void setAvatarCards(RelationshipInfo info, bool isActivated)
		{
			for(int i = 0; i < 5; ++i)
			{
				UI_HoldController	holdCtrl = this._holdControl[i];

				// The controller passes this index back to holdCtrl_OnHold, which uses it to pick
				// the slot's position and NPC code.
				holdCtrl.index = i;

				// A slot is filled only when it lies within npcCount and has a nonzero group. With
				// npcCount 3, slots 0 to 2 are filled and 3 and 4 fall to the else branch, which
				// acts only on cards that were created earlier.
				if(info.npcCount > i && info.npcGroups[i] != 0)
				{
					this._npcDataCode[i] = NpcCode.getDataCode(info.npcGroups[i], info.npcIndices[i]);

					// The card is shown unblocked when the player has this NPC or the relationship
					// is already activated.
					this.setAvatarCard(i, this._npcDataCode[i], (info.hasNpc[i] || isActivated));

					// FX
					this._activatedEffect[i].SetActive(isActivated);

					holdCtrl.OnHold = new UI_HoldController.onHold(this.holdCtrl_OnHold);
					holdCtrl.OnRelease = new UI_HoldController.onRelease(this.holdCtrl_OnRelease);
				}
				else if(null != this._avatarCardObjects[i])
				{
					// npc 가 없는 경우...

					this._npcDataCode[i] = Value.Invalid;

					this._avatarCardObjects[i].SetActive(false);
					this._activatedEffect[i].SetActive(false);

					holdCtrl.OnHold = null;
					holdCtrl.OnRelease = null;
				}
			}
		}


		private void setAvatarCard(int index, Value supporterCode, bool isExist)
		{
			// The object slot is passed by ref so the card object is kept in _avatarCardObjects,
			// where setAvatarCards can hide it once the slot is empty.
			this._avatarCards[index] = GUIObject.activate<AvatarCard>(ref this._avatarCardObjects[index], "AvatarCardMini", this._avatarCardTransforms[index]);

			NpcTemplate									template = NpcTable.instance.getTemplate(supporterCode);

			// A protocol record carrying only the NPC code is wrapped in a Supporter so the card
			// can draw a template-based preview.
			Rs2.Protocol.BaseSupporterInfo	supportInfo = new Rs2.Protocol.BaseSupporterInfo();

			supportInfo.npcCode = (uint)supporterCode;

			Supporter	supporter = new Supporter(supportInfo);

			this._avatarCards[index].updateSupporterContents(template, supporter, false);
			this._avatarCards[index].enableLevelLabel(false);
			this._avatarCards[index].setBlock(!isExist);
		}

		private void reqActivateRelationship()
		{
			Account		account = Account.instance;

			// The reply callback hands its retry callback to the session manager's error handling
			// when the request fails.
			SessionManager.instance.activeRelationship(account.id, (int)this._relationshipCode, delegate(RequestResultCode requestResultCode, Rs2.Protocol.PublicResult result, Action retryCallback)
			{
				if(SessionManager.isOK(requestResultCode) == true)
				{
					// Local state changes only after the server confirms. The active avatar's
					// stats are then recalculated and the list is redrawn through the refresh
					// delegate, if one was set.
					account.relationshipMgr.activateRelationship(this._relationshipCode);

					account.activeAvatar.updateStats(null);

					if(this._refreshList != null) this._refreshList();

					// 리스폰을 하면서 액티브한 relationship 가 결정된다...
					// respawn 이 없다면..발동이 안됨... --
					ChatManager.instance.sendRespwanMessage();

					string	infoMessage = L10n.getText("txt_msg_relationship_activated");

					// The completion alert appears only after the player closes the box with Ok.
					CommonMessageBox.instance.showOk(infoMessage, delegate(MessageBoxAction actionType)
					{
						if(actionType == MessageBoxAction.Ok)
						{
							AlertMessage.showCompleteRelationshipMessage(this._relationshipCode);
						}
					});
				}
				else
				{
					SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
				}
			});
		}

		void holdCtrl_OnHold(int index)
		{
			// Moves the tooltip onto the held slot's controller before filling it, so it appears
			// over that card.
			this._relationshipTooltip.root.transform.position = this._holdControl[index].gameObject.transform.position;

			this._relationshipTooltip.root.SetActive(true);
			this._relationshipTooltip.setInfo(this._npcDataCode[index]);
		}

		void holdCtrl_OnRelease()
		{
			this._relationshipTooltip.root.SetActive(false);
		}

		/// <summary>
		/// Sends the activation request without checking the current state itself.
		/// </summary>
		public void gevActivateRelationship()
		{
			this.reqActivateRelationship();
		}
	}
}
