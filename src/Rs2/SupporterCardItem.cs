/*
 * Wraps an AvatarCard child for supporter and catalog lists. Each update method first calls
 * openCard, which activates the card under this transform and caches it. The catalog path also
 * toggles the question mark, new flag and reward effect.
 */
using UnityEngine;

namespace Rs2
{
	public class SupporterCardItem : MonoBehaviour
	{
		[SerializeField]
		private GameObject selectArrow;
		[SerializeField]
		private GameObject selectedBorders;
		[SerializeField]
		private GameObject questionMark;
		[SerializeField]
		private GameObject newFlag;
		[SerializeField]
		private GameObject rewardFx;

		private GameObject _avatarCardObject;
		private AvatarCard _avatarCard;

		private bool _isOwned;
		private bool _hasReward;

		public DataCode.Value supporterCode { get; private set; }
		public bool isBlocked { get; private set; }

		private void Awake()
		{
			// The arrow stays hidden until activateArrow shows it.
			this.selectArrow.SetActive(false);
		}

		public void refresh()
		{
			// _avatarCard is set only by openCard, so an update method must run before refresh or
			// setBlock.
			this._avatarCard.refresh();
		}

		public void setfriendSupporterCard(DataCode.Value supporterId, ulong exp, bool isLongCard)
		{
			openCard();
			supporterCode = supporterId;
			_avatarCard.updateFriendSupporterInfo(supporterId, exp, isLongCard);
		}

		public void setBlock(bool isBlock)
		{
			isBlocked = isBlock;
			_avatarCard.setBlock(isBlock);
		}

		public void activateArrow(bool isSelectFromList)
		{
			this.selectArrow.SetActive(isSelectFromList);
		}

		public void updateSupporterContents(NpcTemplate npcTemplate, Supporter supporter = null, bool isLongCard = true)
		{
			openCard();
			_avatarCard.updateSupporterContents(npcTemplate, supporter, isLongCard);
		}

		public void updateCatalogContents(NpcTemplate npcTemplate, bool isOwned, bool hasReward)
		{
			openCard();
			// Catalog cards pass only the template, with no supporter data.
			_avatarCard.updateSupporterContents(npcTemplate);

			_isOwned = isOwned;
			_hasReward = hasReward;

			upateMarks();
		}

		public void focusAvatar(bool state)
		{
			this.selectedBorders.SetActive(state);
		}

		private void openCard()
		{
			this._avatarCard = GUIObject.activate<AvatarCard>(ref this._avatarCardObject, "AvatarCard", this.transform);
		}

		public void upateMarks()
		{
			// Each mark object is optional and is skipped when unassigned. The question mark shows
			// while the card is not owned, and the new flag and effect follow _hasReward.
			if (null != this.questionMark)
			{
				this.questionMark.SetActive(!_isOwned);
			}

			if (null != this.newFlag)
			{
				this.newFlag.SetActive(_hasReward);
			}
			if(null != this.rewardFx)
			{
				this.rewardFx.SetActive(_hasReward);
			}
		}
	}
}
