/*
 * Drag-and-drop item that shows a supporter's avatar card and, when dropped onto a team slot,
 * registers its supporter code in that slot's TeamMemberInfo. When a drag begins, OnClone copies
 * the supporter code, callback and custom scale from the original item and blocks the original
 * card. While dragging, the hovered slot is highlighted. On release the drop is either checked
 * against the tutorial's main/sub supporter order or registered directly, and readyToInsert is
 * then told the drag ended with DataCode.Value.Invalid.
 */
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class SupporterDragDropItem : UIDragDropItem
	{
		/// <summary>
		/// Callback raised with the dragged supporter code when drag-drop starts, and with
		/// DataCode.Value.Invalid when it is released.
		/// </summary>
		public delegate void dReadyToInsert(DataCode.Value supporterCode);
		[SerializeField]
		private Transform avatarCardStand;
		[SerializeField]
		private GameObject selected;
		public dReadyToInsert readyToInsert;
		private GameObject _avatarCardObject;
		private AvatarCard _avatarCard;
		/// <summary>
		/// Card of the item this clone was made from; it stays blocked for the whole drag and is
		/// unblocked on release.
		/// </summary>
		private AvatarCard _originalAvatarCard;
		private DataCode.Value _supporterCode;
		/// <summary>
		/// Slot last found under the pointer inside a container, kept so its toggle can be switched
		/// off once the pointer leaves all containers.
		/// </summary>
		private TeamMemberInfo _targetMemberInfo;
		public AvatarCard avatarCard
		{
			get
			{
				return this._avatarCard;
			}
		}
		public DataCode.Value supporterCode
		{
			get
			{
				return this._supporterCode;
			}
		}
		public bool isCustomPressedScale
		{
			get;
			private set;
		}
		public float appliedPressedScale
		{
			get;
			private set;
		}
		protected override void Awake()
		{
			base.Awake();
		}
		/// <summary>
		/// Once set, a clone made from this item disables its UIButtonScale and TweenScale and
		/// holds this uniform scale while dragged.
		/// </summary>
		public void setCustomPressedScale(float scale)
		{
			this.appliedPressedScale = scale;
			this.isCustomPressedScale = true;
		}
		public void refresh()
		{
			this._avatarCard.refresh();
		}
		public void setAvatarCard(AvatarBase avatarBase, PartyType partyType)
		{
			this._supporterCode = avatarBase.dataCode;
			this.openCard();
			this._avatarCard.setAvatarCard(avatarBase, true, partyType, true);
		}
		/// <summary>
		/// The restriction uses the axis across the scroll direction, so in a horizontal list
		/// drag-drop starts on vertical motion and horizontal motion is left to scrolling.
		/// </summary>
		public void setDragMovement(UIScrollView.Movement movement)
		{
			if (movement != UIScrollView.Movement.Horizontal)
			{
				this.restriction = UIDragDropItem.Restriction.Horizontal;
			}
			else
			{
				this.restriction = UIDragDropItem.Restriction.Vertical;
			}
		}
		public void freeMoveWhenScrollviewFits()
		{
			this.restriction = UIDragDropItem.Restriction.None;
		}
		public void setBlock(bool isBlock)
		{
			this._avatarCard.setBlock(isBlock);
			this.interactable = !isBlock;
		}
		public void setTotalWarParty(bool isDim)
		{
			this._avatarCard.setTotalWarParty(isDim);
		}
		public void updateSupporterContents(NpcTemplate npcTemplate, Supporter supporter = null, bool isLongCard = true)
		{
			this.openCard();
			this._avatarCard.updateSupporterContents(npcTemplate, supporter, isLongCard);
		}
		public void focusAvatar(bool state)
		{
			this.selected.SetActive(state);
		}
		/// <summary>
		/// Activates or reuses the AvatarCard object under avatarCardStand and caches its
		/// component; setAvatarCard and updateSupporterContents call this before filling the card.
		/// </summary>
		private void openCard()
		{
			this._avatarCard = GUIObject.activate<AvatarCard>(ref this._avatarCardObject, "AvatarCard", this.avatarCardStand);
		}
		private void registSupporter(GameObject surface)
		{
			// A drop only counts on a container or team member item, and slots holding a Player
			// code are left untouched.
			UIDragDropContainer uIDragDropContainer = (!(surface != null)) ? null : NGUITools.FindInParents<UIDragDropContainer>(surface);
			TeamMemberDragDropItem teamMemberDragDropItem = (!(surface != null)) ? null : NGUITools.FindInParents<TeamMemberDragDropItem>(surface);
			if (uIDragDropContainer != null || teamMemberDragDropItem != null)
			{
				TeamMemberInfo teamMemberInfo = NGUITools.FindInParents<TeamMemberInfo>(surface);
				if (teamMemberInfo != null && DataCode.getCodeType(teamMemberInfo.avatarCode) != CodeType.Value.Player)
				{
					teamMemberInfo.registMember(this._supporterCode);
				}
			}
		}
		private bool registSupporter_Tutorial(GameObject surface)
		{
			UIDragDropContainer uIDragDropContainer = (!(surface != null)) ? null : NGUITools.FindInParents<UIDragDropContainer>(surface);
			TeamMemberDragDropItem teamMemberDragDropItem = (!(surface != null)) ? null : NGUITools.FindInParents<TeamMemberDragDropItem>(surface);
			if (uIDragDropContainer == null && teamMemberDragDropItem == null)
			{
				return false;
			}
			TeamMemberInfo teamMemberInfo = NGUITools.FindInParents<TeamMemberInfo>(surface);
			if (null == teamMemberInfo)
			{
				return false;
			}
			if (DataCode.getCodeType(teamMemberInfo.avatarCode) == CodeType.Value.Player)
			{
				return false;
			}
			Account instance = Singleton<Account>.instance;
			// Tutorial order: slot 1 accepts only while there is no main supporter, and slot 2
			// only after a main and before a sub. For example, with a main set and no sub, a drop
			// on slot 1 fails and a drop on slot 2 succeeds. Any other index is accepted.
			if (teamMemberInfo.index == 1)
			{
				if (instance.mainSupporter != null)
				{
					return false;
				}
			}
			else if (teamMemberInfo.index == 2)
			{
				if (instance.mainSupporter == null)
				{
					return false;
				}
				if (instance.subSupporter != null)
				{
					return false;
				}
			}
			teamMemberInfo.registMember(this._supporterCode);
			return true;
		}
		public void gevLoadSelectedAvatar()
		{
		}
		protected override void OnDragStart()
		{
			// Multi-touch gestures do not start a drag.
			if (UnityEngine.Input.touchCount > 1)
			{
				return;
			}
			base.OnDragStart();
		}
		protected override void OnDragDropStart()
		{
			base.OnDragDropStart();
			if (this.readyToInsert != null)
			{
				this.readyToInsert(this._supporterCode);
			}
		}
		protected override void OnDragDropMove(Vector2 delta)
		{
			base.OnDragDropMove(delta);
			GameObject hoveredObject = UICamera.hoveredObject;
			UIDragDropContainer uIDragDropContainer = (!(hoveredObject != null)) ? null : NGUITools.FindInParents<UIDragDropContainer>(hoveredObject);
			if (uIDragDropContainer != null)
			{
				// Highlight the slot under the pointer.
				this._targetMemberInfo = NGUITools.FindInParents<TeamMemberInfo>(hoveredObject);
				if (null != this._targetMemberInfo)
				{
					this._targetMemberInfo.setToggle(true);
				}
			}
			else if (null != this._targetMemberInfo)
			{
				this._targetMemberInfo.setToggle(false);
			}
			if (this.isCustomPressedScale)
			{
				// Reapplied on every move so the clone keeps the custom scale.
				base.transform.localScale = Vector.one3 * this.appliedPressedScale;
			}
		}
		protected override void OnClone(GameObject original)
		{
			base.OnClone(original);
			SupporterDragDropItem component = original.gameObject.GetComponent<SupporterDragDropItem>();
			this._supporterCode = component.supporterCode;
			this.readyToInsert = component.readyToInsert;
			this._originalAvatarCard = component.avatarCard;
			// The original card stays blocked until this clone's OnDragDropRelease unblocks it.
			this._originalAvatarCard.setBlock(true);
			if (component.isCustomPressedScale)
			{
				this.setCustomPressedScale(component.appliedPressedScale);
				base.GetComponent<UIButtonScale>().enabled = false;
				base.GetComponent<TweenScale>().enabled = false;
				base.transform.localScale = Vector.one3 * this.appliedPressedScale;
			}
			if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.registerSupperters))
			{
				// Gives the tutorial the clone's transform while the supporter registration
				// tutorial runs.
				MonoSingleton<TutorialManager>.instance.setClonedSupporterCardForDrag(base.transform, true, false);
			}
		}
		protected override void OnDragDropRelease(GameObject surface)
		{
			if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.registerSupperters))
			{
				bool isRegisted = this.registSupporter_Tutorial(surface);
				// The last argument is true only when the tutorial drop failed; a successful drop
				// advances the tutorial step.
				MonoSingleton<TutorialManager>.instance.setClonedSupporterCardForDrag(null, false, !isRegisted);
				if (isRegisted)
				{
					MonoSingleton<TutorialController>.instance.tryNextStep();
				}
			}
			else
			{
				this.registSupporter(surface);
			}
			base.OnDragDropRelease(surface);
			// Signals the end of the drag with an invalid code.
			if (this.readyToInsert != null)
			{
				this.readyToInsert.Invoke(DataCode.Value.Invalid);
			}
			this._originalAvatarCard.setBlock(false);
		}
	}
}
