/*
 * Keeps one selectable prefix entry in a rank-up slot and mirrors that state in its sprites.
 * setIcon fills the slot with an index and data, then shows the icon and grade, plus a blessed
 * marker if the prefix has one. removeSlot clears it back to empty with index -1 and hides every
 * visual. gevRemoveSlot first asks the owning DialogEquipment to drop the selected scroll, so
 * setDialoEquipment must be called before it.
 */
using UnityEngine;

namespace Rs2
{
	public class PrefixRankUpSlot : MonoBehaviour
	{
		private DialogEquipment _dialogEquipment;

		private bool _isEmpty;

		private int _index;

		private PrefixData _data;

		[SerializeField]
		private UISprite prefixIcon;

		[SerializeField]
		private UISprite prefixGrade;

		[SerializeField]
		private GameObject rankUpEffect;

		[SerializeField]
		private UISprite blessedIcon;

		public bool isEmpty
		{
			get
			{
				return this._isEmpty;
			}
		}

		public int prefixIndex
		{
			get
			{
				return this._index;
			}
		}

		public PrefixData prefixData
		{
			get
			{
				return this._data;
			}
		}

		public void setDialoEquipment(DialogEquipment dialogEquipment)
		{
			this._dialogEquipment = dialogEquipment;
		}

		public void removeSlot()
		{
			// An index of -1 means the slot holds nothing; gevRemoveSlot checks for it and then
			// skips notifying the dialog.
			this._index = -1;
			this._isEmpty = true;
			this._data = null;
			this.prefixIcon.gameObject.SetActive(false);
			this.prefixGrade.gameObject.SetActive(false);
			this.rankUpEffect.SetActive(false);
			this.blessedIcon.gameObject.SetActive(false);
		}

		public void setIcon(int prefixIndex, PrefixData data)
		{
			this._index = prefixIndex;
			this._isEmpty = false;
			this._data = data;
			this.prefixIcon.gameObject.SetActive(true);
			this.prefixGrade.gameObject.SetActive(true);
			this.prefixIcon.atlas = ContentHelper.Item.getAtlas(data.prefixCode);
			this.prefixIcon.spriteName = ContentHelper.Item.getIconName(data.prefixCode);
			this.prefixGrade.spriteName = ContentHelper.Item.getGradeSpriteName(data.prefixCode);
			// The blessed marker shows only for prefixes whose blessedType is not None, tinted
			// with that prefix code's scroll color.
			if (data.blessedType == BlessedType.None)
			{
				this.blessedIcon.gameObject.SetActive(false);
				return;
			}
			this.blessedIcon.gameObject.SetActive(true);
			this.blessedIcon.color = PrefixCode.getBlessedScrollColor(data.prefixCode);
		}

		public void showEffect(bool show)
		{
			this.rankUpEffect.SetActive(show);
		}

		public void gevRemoveSlot()
		{
			// An empty slot never calls removeSelectScroll, so clearing it twice is harmless; a
			// filled slot needs _dialogEquipment set.
			if (this._index != -1)
			{
				this._dialogEquipment.removeSelectScroll(this._index);
			}
			this.removeSlot();
		}
	}
}
