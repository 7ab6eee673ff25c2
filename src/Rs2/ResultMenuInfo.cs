/*
 * Fills result-screen panels that show experience gain for a supporter card, the player, or a
 * supporter portrait. Each panel is initialized first, which stores the avatar and sets up its
 * AvatarExpProgressBar. After that, the immediate method moves the bar straight to the avatar's
 * state, while the coroutine method animates it. The card panel also redraws its card once the
 * animation reports back.
 */
using UnityEngine;
using System;
using Rs2.Protocol;

namespace Rs2
{
	public class ResultMenuAvatarCardInfo : MonoBehaviour
	{
		[SerializeField]
		private Transform					_cardTransform;

		[SerializeField]
		private AvatarExpProgressBar		_avatarExpProgressBar;


		private AvatarCard					_avatarCard;
		private GameObject					_avatarCardObject;

		private Supporter					_avatar;
		private PartyType					_partyType;

		/// <summary>
		/// Set only by initialize; until then the gain methods return early, since the card and
		/// avatar are still null.
		/// </summary>
		private bool						initialized;


		public void initialize(Supporter supporter, PartyType partyType)
		{
			this._avatar = supporter;

			this._avatarExpProgressBar.initialize(supporter, false);

			this._avatarCard = GUIObject.activate<AvatarCard>(ref this._avatarCardObject, "AvatarCardMini", this._cardTransform);
			this._avatarCard.setAvatarCard(supporter, false, partyType, true);

			this._partyType = partyType;
			this.initialized = true;
		}

		public void gainExpImmediate(ulong gainExp)
		{
			if(false == this.initialized) return;

			this._avatarExpProgressBar.gainExpImmediate(this._avatar);

			// Redraws the card from the same Supporter so it matches the values the bar was just
			// updated with.
			this._avatarCard.setAvatarCard(this._avatar, false, this._partyType, true);
		}

		public void gainExpSupporterInfo(ulong gainExp, Action callBack = null)
		{
			if(false == this.initialized) return;

			// The coroutine runs on this component, so it stops if the object is deactivated. The
			// first delegate redraws the card, and callBack goes to the progress bar unchanged.
			this.StartCoroutine(this._avatarExpProgressBar.gainExpProgressBar(this._avatar, delegate()
			{
				this._avatarCard.setAvatarCard(this._avatar, false, this._partyType, true);
			}, callBack));
		}
	}


	public class ResultMenuPlayerInfo : MonoBehaviour
	{
		[SerializeField]
		private GUIResultMenuInfo		guiLinker;

		[SerializeField]
		private AvatarExpProgressBar	avatarExpProgressBar;

		private AvatarBase				_avatar;


		public void initialize(AvatarBase avatar)
		{
			this._avatar = avatar;

			PlayerTemplate		playerTemplate = PlayerTable.instance.getTemplate(avatar.dataCode);

			// Without a player template the portrait texture is left as it was, but the name and
			// exp bar are still set.
			if(playerTemplate != null)
			{
				guiLinker.portrait.mainTexture	= ResourceManager.instance.loadTalkTexture(playerTemplate.entry.dialog_portrait_name);
			}

			guiLinker.name.text = avatar.name;

			this.avatarExpProgressBar.initialize(avatar, false);
		}

		public void gainExpImmediate()
		{
			// Relies on initialize having stored _avatar first.
			this.avatarExpProgressBar.gainExpImmediate(this._avatar);
		}

		public void gainExpPlayerInfo(Action callBack = null)
		{
			this.StartCoroutine(this.avatarExpProgressBar.gainExpProgressBar(this._avatar, callBack));
		}
	}


	public class ResultMenuSupporterInfo : MonoBehaviour
	{
		[SerializeField]
		private GUIResultSupporterInfo		guiLinker;

		[SerializeField]
		private AvatarExpProgressBar		avatarExpProgressBar;

		Supporter	_avatar;

		bool		initialized;

		public void initialize(Supporter avatar)
		{
			guiLinker.name.text = avatar.name;

			this._avatar = avatar;

			guiLinker.portrait.mainTexture = ResourceManager.instance.loadCardIconTexture(avatar.portaitName);

			this.avatarExpProgressBar.initialize(avatar, false);

			this.initialized = true;
		}

		public void gainExpImmediate(ulong gainExp)
		{
			if(false == this.initialized) return;

			this.avatarExpProgressBar.gainExpImmediate(this._avatar);
		}

		public void gainExpSupporterInfo(ulong gainExp)
		{
			if(false == this.initialized) return;

			// An empty delegate is passed where the card panel redraws its card, because this
			// panel has nothing to refresh afterwards.
			this.StartCoroutine(this.avatarExpProgressBar.gainExpProgressBar(this._avatar, delegate()
			{
			}));
		}
	}
}
