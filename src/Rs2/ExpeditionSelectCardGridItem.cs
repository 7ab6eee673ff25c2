/*
 * A grid cell for choosing an avatar: it shows one avatar card under parent, keeps a blocked flag
 * and a selection highlight, and reports clicks through eventClicked. setAvatarCard has to run
 * first, because setBlock and _dataCode read the card and avatar it assigns. Selection is not held
 * in a field; isSelected reads the active state of the highlight object that setSelect toggles.
 */
using UnityEngine;

namespace Rs2
{
	public class ExpeditionSelectCardGridItem : MonoBehaviour
	{
		/// <summary>
		/// Handlers get the clicked cell itself, so one listener can tell many cells apart.
		/// </summary>
		public delegate void CallbackDelegate(ExpeditionSelectCardGridItem item);

		[SerializeField]
		private Transform parent;

		[SerializeField]
		private GameObject selected;

		private GameObject	_avatarCardObject	= null;
		private AvatarCard	_avatarCard;

		public event CallbackDelegate eventClicked;

		private	bool _isBlocked;

		public bool				isBlocked
		{
			get
			{
				return this._isBlocked;
			}
			private set
			{
				this._isBlocked = value;
			}
		}

		public bool				isSelected
		{
			get
			{
				return this.selected.activeSelf;
			}
		}

		public DataCode.Value	_dataCode
		{
			get
			{
				// Reads avatarBase, which is only assigned by setAvatarCard.
				return this.avatarBase.dataCode;
			}
		}


		private	AvatarBase	_avatarBase;

		public AvatarBase	avatarBase
		{
			get
			{
				return this._avatarBase;
			}
			private set
			{
				this._avatarBase = value;
			}
		}

		public void setAvatarCard(AvatarBase avatarBase)
		{
			// The card object must exist before it can be filled, so the card is activated under
			// parent on every call.
			this.openCard();

			this._avatarCard.setAvatarCard(avatarBase, true, PartyType.None, true);

			this.avatarBase	= avatarBase;
		}

		public void setBlock(bool isBlock)
		{
			this.isBlocked	= isBlock;
			// Needs an earlier setAvatarCard, since _avatarCard is only assigned in openCard.
			this._avatarCard.setBlock(isBlock);
		}

		public void setSelect(bool active)
		{
			this.selected.SetActive(active);
		}

		private void openCard()
		{
			this._avatarCard	= GUIObject.activate<AvatarCard>(ref this._avatarCardObject, "AvatarCard", this.parent);
		}

		public void gevClicked()
		{
			// Passes this cell to each subscriber and expects at least one to be attached.
			this.eventClicked(this);
		}
	}
}
