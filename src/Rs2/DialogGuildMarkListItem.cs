/*
 * Displays one numbered guild mark choice, keeps whether it is the selected one, and shows that
 * state through a highlight object. setInitValue must run first to assign the index and sprite
 * name. gevToggleSelection raises eventIsSelected only when the item was not already selected,
 * while setSelection changes the state silently.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class DialogGuildMarkListItem : MonoBehaviour
	{
		[SerializeField]
		private UISprite markIcon;

		public UISprite markSprite
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.markIcon;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnEnable()
		{
			// Restores the highlight from the stored flag each time the item is enabled.
			this.activeObject.SetActive(this.isSelected);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setInitValue(int index, string selectedName)
		{
			this._index = index;
			// The index is one-based and padded to two digits, so index 0 gives "Guildmark01" and
			// index 9 gives "Guildmark10".
			this.markIcon.spriteName = string.Format("{0}{1:D2}", DialogGuildMarkListItem.baseGuildMarkName, this._index + 1);
			this.isSelected = (0 == string.Compare(this.markIcon.spriteName, selectedName));
			this.activeObject.SetActive(this.isSelected);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setSelection(bool selection)
		{
			this.isSelected = selection;
			this.activeObject.SetActive(this.isSelected);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevToggleSelection()
		{
			if (!this.isSelected)
			{
				this.isSelected = true;
				this.eventIsSelected(this.markIcon.spriteName, this._index);
			}
		}

		/// <summary>
		/// The empty default handler lets the event be raised without a null check.
		/// </summary>
		public event Action<string, int> eventIsSelected = delegate { };

		[MethodImpl(MethodImplOptions.NoInlining)]
		static DialogGuildMarkListItem()
		{
			DialogGuildMarkListItem.baseGuildMarkName = "Guildmark";
		}

		public static readonly string baseGuildMarkName;

		[SerializeField]
		private GameObject activeObject;

		private bool isSelected;

		private int _index;
	}
}
