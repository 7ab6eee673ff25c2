/*
 * Fills a Unity card widget with either a supporter or a player avatar: portrait, name, frame,
 * role and element sprites, level text, grade stars and a status label. setAvatarCard is the main
 * path. It stores the avatar, routes it by isSupporter to updateSupporterContents or
 * updatePlayerContents, resets the status, evolution, new and total-war overlays, and then picks
 * one status writer by party type. The grade-star child is kept in shared fields between the
 * supporter paths, and the player path only hides it. updateSupporterState calls setGrade on that
 * cached star, so a supporter path must have run on this card first.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class AvatarCard : MonoBehaviour
	{
		[SerializeField]
		private AvatarCardInfo guiLinker;

		[SerializeField]
		private Transform gradeStand;

		[SerializeField]
		private UILabel avatarJob;

		/// <summary>
		/// Grade-star instance kept across calls and passed by ref to GUIObject.activate with the
		/// "GradeStar" name and gradeStand as parent, so later supporter redraws go through the
		/// same field.
		/// </summary>
		private GameObject _gradeStarObject;

		private GradeStar _gradeStar;

		/// <summary>
		/// Last avatar given to setAvatarCard, which refresh redraws.
		/// </summary>
		private AvatarBase _avatar;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setAvatarCard(AvatarBase avatarBase, bool isLongCard = true, PartyType partyType = PartyType.None, bool isMine = true)
		{
			_avatar = avatarBase;
			updateContents(avatarBase, isLongCard, partyType, isMine);
			setRepresentativeSupporterIcon(avatarBase, isMine);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UITexture getAvatarPortrait()
		{
			return guiLinker.avatarImage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void refresh()
		{
			// Only the avatar is passed, so a card first drawn as short, for a total-war party or
			// as someone else's is redrawn with the defaults: long card, normal party status and
			// isMine true.
			setAvatarCard(_avatar);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setBlock(bool isBlock)
		{
			guiLinker.dimSprite.enabled = isBlock;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setTotalWarParty(bool isDim)
		{
			guiLinker.totalWarDimSprite.enabled = isDim;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updateSupporterContents(NpcTemplate npcTemplate, Supporter supporter = null, bool isLongCard = true)
		{
			// The name label is written only for long cards, so a short card keeps whatever text
			// it had before.
			guiLinker.avatarImage.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(npcTemplate.iconName);
			if (isLongCard)
			{
				guiLinker.npcNameLabel.text = L10n.getDataCodeName(npcTemplate.npcCode);
			}
			guiLinker.roleSprite.gameObject.SetActive(true);
			guiLinker.roleSprite.spriteName = ContentHelper.Supporter.getMarkByTypeAvatarCard(npcTemplate.roleType);
			guiLinker.elementSprite.spriteName = Elements.getIconNameAvatarCard(npcTemplate.elementType);
			// Hides the job caption that the player path turns on.
			avatarJob.gameObject.SetActive(false);
			guiLinker.frame.spriteName = ContentHelper.Supporter.getFrameByType(npcTemplate.roleType, isLongCard);
			// With a supporter instance, the stars come from its groupIndex and the level from
			// currentLevel. With only a template, the star is left as it was and the level label
			// shows the npc code's grade text in white.
			if (supporter != null)
			{
				_gradeStar = GUIObject.activate<GradeStar>(ref _gradeStarObject, "GradeStar", gradeStand);
				_gradeStar.setGrade(guiLinker.avatarImage.width, supporter.groupIndex, isLongCard);
				updateLevel(supporter.currentLevel);
			}
			else
			{
				guiLinker.levelLabel.color = Color.white;
				guiLinker.levelLabel.text = NpcCode.getGradeText(npcTemplate.npcCode);
			}
			guiLinker.jobLabel.text = string.Empty;
			guiLinker.statusLabel.gameObject.SetActive(false);
			// A null supporter turns the representative icon off.
			setRepresentativeSupporterIcon(supporter);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updatePlayerContents(PlayerTemplate playerTemplate, string playerName, bool isLongCard, int level)
		{
			guiLinker.avatarImage.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(playerTemplate.portraitName);
			if (isLongCard)
			{
				guiLinker.npcNameLabel.text = playerName;
			}
			guiLinker.frame.spriteName = ContentHelper.Supporter.getFrameByType(playerTemplate.roleType, isLongCard);
			guiLinker.jobLabel.text = L10n.getDataCodeName(playerTemplate.playerCode);
			guiLinker.roleSprite.gameObject.SetActive(true);
			guiLinker.roleSprite.spriteName = ContentHelper.Supporter.getMarkByTypeAvatarCard(playerTemplate.roleType);
			// Players always show the neutral element icon, whatever their template says.
			guiLinker.elementSprite.spriteName = Elements.getIconNameAvatarCard(ElementType.neutral);
			// The star object exists only if this card has shown a supporter before.
			if (_gradeStarObject != null)
			{
				_gradeStarObject.SetActive(false);
			}
			avatarJob.gameObject.SetActive(true);
			avatarJob.text = L10n.getDataCodeName(playerTemplate.playerCode);
			guiLinker.statusLabel.gameObject.SetActive(false);
			updateLevel(level);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updatePlayerContents(Protocol.BaseAvatarInfo avatarInfo, bool isLongCard = true)
		{
			// The level is cast to int before being passed on.
			PlayerTemplate template = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(avatarInfo.playerDataCode);
			updatePlayerContents(template, avatarInfo.name, isLongCard, (int)avatarInfo.level);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updateLevel(int level)
		{
			// For example, level 12 gives "Lv12" with no space.
			guiLinker.levelLabel.text = "Lv" + level;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void enableLevelLabel(bool enable)
		{
			guiLinker.levelLabel.enabled = enable;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void enableCardCount(int cardAmount)
		{
			// The label is switched on with every call, and nothing in this class hides it again.
			guiLinker.cardAmount.gameObject.SetActive(true);
			guiLinker.cardAmount.text = cardAmount.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updateSupporterState(AvatarBase avatarBase)
		{
			// The cast comes before the null check, which is harmless because as yields null for
			// null input. The supporter branch then relies on the cast succeeding and on
			// _gradeStar already existing.
			Supporter supporter = avatarBase as Supporter;
			if (avatarBase == null)
			{
				return;
			}
			if (avatarBase.isSupporter)
			{
				_gradeStar.setGrade(guiLinker.avatarImage.width, supporter.groupIndex, true);
				guiLinker.evolIcon.gameObject.SetActive(supporter.isEvolutionable());
				guiLinker.newIcon.gameObject.SetActive(Singleton<Account>.instance.isNewSupporter(supporter.dataCode));
			}
			// The icon is updated for every non-null avatar, with isMine left at true.
			setRepresentativeSupporterIcon(avatarBase);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void updateFriendSupporterInfo(DataCode.Value supporterId, ulong exp, bool isLongCard)
		{
			// The card is built from only a data code and an experience total. If no template is
			// found, the card is left untouched.
			NpcTemplate template = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(supporterId);
			if (template == null)
			{
				return;
			}
			guiLinker.avatarImage.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(template.iconName);
			if (isLongCard)
			{
				guiLinker.npcNameLabel.text = L10n.getDataCodeName(template.npcCode);
			}
			guiLinker.frame.spriteName = ContentHelper.Supporter.getFrameByType(template.roleType, isLongCard);
			guiLinker.roleSprite.gameObject.SetActive(true);
			guiLinker.roleSprite.spriteName = ContentHelper.Supporter.getMarkByTypeAvatarCard(template.roleType);
			guiLinker.elementSprite.spriteName = Elements.getIconNameAvatarCard(template.elementType);
			guiLinker.statusLabel.gameObject.SetActive(false);
			_gradeStar = GUIObject.activate<GradeStar>(ref _gradeStarObject, "GradeStar", gradeStand);
			// The group index is derived from the data code, because there is no Supporter
			// instance here.
			_gradeStar.setGrade(guiLinker.avatarImage.width, NpcCode.getNpcGroupIndex(supporterId), isLongCard);
			// The level is looked up from the experience total through ExpTable, not read from a
			// stored level.
			ExpTemplate templateByExp = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByExp(exp);
			updateLevel(templateByExp.level);
			// Passing null forces the representative icon off on friend cards.
			setRepresentativeSupporterIcon(null, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateContents(AvatarBase avatarBase, bool isLongCard, PartyType partyType, bool isMine)
		{
			// Assigned only on the player branch.
			string avatarName;
			if (avatarBase.isSupporter)
			{
				Supporter supporter = avatarBase as Supporter;
				NpcTemplate npcTemplate = supporter.npcTemplate;
				updateSupporterContents(npcTemplate, supporter, isLongCard);
			}
			else
			{
				// Anything that is not a supporter is treated as an Avatar.
				Avatar avatar = avatarBase as Avatar;
				avatarName = avatar.name;
				PlayerTemplate playerTemplate = avatar.playerTemplate;
				updatePlayerContents(playerTemplate, avatarName, isLongCard, avatarBase.currentLevel);
			}
			// These overlays are cleared after the content step because neither content method
			// hides the evolution or new icons. Every redraw of a reused card therefore starts
			// hidden, and the status writers below switch on only what applies.
			guiLinker.statusLabel.gameObject.SetActive(false);
			guiLinker.evolIcon.gameObject.SetActive(false);
			guiLinker.newIcon.gameObject.SetActive(false);
			guiLinker.totalWarDimSprite.enabled = false;
			// The total-war check comes first. Guild total war is second, and every other type,
			// including None, falls through to the normal party status.
			if (PartyDef.isTotalWarParty(partyType))
			{
				setTotalWarStatus(avatarBase, partyType, isMine);
			}
			else if (PartyDef.isGuildTotalWarParty(partyType))
			{
				setGuildTotalWarStatus(avatarBase, partyType);
			}
			else
			{
				setPartyStatus(avatarBase);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void setPartyStatus(AvatarBase avatarBase)
		{
			// The menu manager may not exist, so hasInstance is checked before reading the menu.
			// On the expedition register screen, only the expedition label can show, and the
			// evolution, new and party labels are skipped.
			if (MonoSingleton<DialogMenuManager>.hasInstance() && MonoSingleton<DialogMenuManager>.instance.currnetMenu == SceneSubType.ExpeditionRegister)
			{
				if (avatarBase.isInExpedition)
				{
					guiLinker.statusLabel.gameObject.SetActive(true);
					guiLinker.statusLabel.text = L10n.getText("txt_ui_title_expedition");
				}
				return;
			}
			if (!avatarBase.isSupporter)
			{
				return;
			}
			Supporter supporter = avatarBase as Supporter;
			if (supporter.isEvolutionable())
			{
				guiLinker.evolIcon.gameObject.SetActive(true);
			}
			if (Singleton<Account>.instance.isNewSupporter(supporter.dataCode))
			{
				guiLinker.newIcon.gameObject.SetActive(true);
			}
			// Normal party membership takes precedence, so a supporter in both parties shows only
			// the normal label.
			if (Singleton<SupporterManager>.instance.isNormalPartyMember(avatarBase.dataCode))
			{
				guiLinker.statusLabel.gameObject.SetActive(true);
				guiLinker.statusLabel.text = L10n.getText("txt_ui_normal_party");
			}
			else if (Singleton<SupporterManager>.instance.isRaidPartyMember(avatarBase.dataCode))
			{
				guiLinker.statusLabel.gameObject.SetActive(true);
				guiLinker.statusLabel.text = L10n.getText("txt_ui_raid_party");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void setTotalWarStatus(AvatarBase avatarBase, PartyType partyType, bool isMine)
		{
			// For the player's own cards, the supporter's own total-war team is looked up and the
			// partyType argument is ignored. If it is in none, the label stays hidden.
			if (isMine)
			{
				PartyType totalWarPartyType = Singleton<SupporterManager>.instance.getTotalWarPartyType(avatarBase.dataCode);
				if (!PartyDef.isTotalWarParty(totalWarPartyType))
				{
					return;
				}
				guiLinker.statusLabel.gameObject.SetActive(true);
				// The key is built by suffix: TotalWarParty2 gives "txt_ui_totalwar_team_second".
				string textKey = "txt_ui_totalwar_team_";
				if (totalWarPartyType == PartyType.TotalWarParty1)
				{
					textKey += "first";
				}
				else if (totalWarPartyType == PartyType.TotalWarParty2)
				{
					textKey += "second";
				}
				else if (totalWarPartyType == PartyType.TotalWarParty3)
				{
					textKey += "third";
				}
				guiLinker.statusLabel.text = L10n.getText(textKey);
			}
			else
			{
				// For other players' cards, the label follows the party type the card is being
				// shown for.
				guiLinker.statusLabel.gameObject.SetActive(true);
				string textKey = "txt_ui_totalwar_team_";
				if (partyType == PartyType.TotalWarParty1)
				{
					textKey += "first";
				}
				else if (partyType == PartyType.TotalWarParty2)
				{
					textKey += "second";
				}
				else if (partyType == PartyType.TotalWarParty3)
				{
					textKey += "third";
				}
				guiLinker.statusLabel.text = L10n.getText(textKey);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void setGuildTotalWarStatus(AvatarBase avatarBase, PartyType partyType)
		{
			// Membership comes from SupporterManager and not from partyType. Guild teams reuse the
			// same total-war text keys, so GuildTotalWarParty1 gives "txt_ui_totalwar_team_first".
			PartyType guildTotalWarPartyType = Singleton<SupporterManager>.instance.getGuildTotalWarPartyType(avatarBase.dataCode);
			if (PartyDef.isGuildTotalWarParty(guildTotalWarPartyType))
			{
				guiLinker.statusLabel.gameObject.SetActive(true);
				string textKey = "txt_ui_totalwar_team_";
				if (guildTotalWarPartyType == PartyType.GuildTotalWarParty1)
				{
					textKey += "first";
				}
				else if (guildTotalWarPartyType == PartyType.GuildTotalWarParty2)
				{
					textKey += "second";
				}
				else if (guildTotalWarPartyType == PartyType.GuildTotalWarParty3)
				{
					textKey += "third";
				}
				guiLinker.statusLabel.text = L10n.getText(textKey);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void setRepresentativeSupporterIcon(AvatarBase avatarBase, bool isMine = true)
		{
			// Cards that have no representative icon assigned skip this step entirely.
			if (!(null == guiLinker.representativeSupporterIcon))
			{
				bool isRepresentative = false;
				// Only the player's own supporters can be marked. Player avatars and other
				// players' cards always hide the icon.
				if (avatarBase != null && avatarBase.isSupporter && isMine)
				{
					isRepresentative = Singleton<Account>.instance.isRepresentativeSupporter(avatarBase as Supporter);
				}
				guiLinker.representativeSupporterIcon.SetActive(isRepresentative);
			}
		}
	}
}
