/*
 * Turns clicks on links in an NGUI label into tooltips or an NPC info popup. OnClick reads the URL
 * under the last touch position and splits it on colons into a type and a payload. showTooltip
 * then dispatches on the lowercased type: word and buff payloads are parsed as numbers into a data
 * code for the shared name/description tooltip, while summon payloads go to a
 * SummonableNpcInfoPopup that is loaded on first use. Both paths ask getSkillInfo for caster and
 * skill levels, which it reads from components around popupRoot according to the serialized
 * summonerSkillType.
 */
using UnityEngine;
using System;

namespace Rs2
{
	public class UrlTooltipLinker : MonoBehaviour
	{
		enum LinkType
		{
			Word,
			Summon,
			Buff,
			Boundary
		}
		
		enum ComponentType
		{
			LinkTooltipType,
			Data,
			Boundary
		};

		public enum SummonerSkillType
		{
			PlayerSkill,
			SupporterSkill,
			CatalogSupporterSkill,
			SupporterSkillLevelUp,
			SummonableNpcInfo,
			PetTooltip,
			PetManagement,
		}

		[SerializeField] string supporterNpcInfoPopupName;

		[SerializeField] SummonerSkillType summonerSkillType;
		[SerializeField] GameObject popupRoot;

		NameDescTooltip tooltip;

		SummonableNpcInfoPopup summonableNpcInfoPopup;

		void OnClick()
		{
			UILabel label = base.GetComponent<UILabel>();

			Vector3 worldPos = UICamera.lastWorldPosition;

			// An empty result means the click did not land on a link, so nothing happens.
			string url = label.GetUrlAtPosition(worldPos);
			if(string.IsNullOrEmpty(url))
				return;

			// For example, "word:1234" splits into ["word", "1234"], while a URL with no colon is
			// only logged.
			string[] split = url.Split(':');

			if (split.Length < 2)
			{
				Debug.Log("Clicked on: " + url);
				return;
			}

			// The tooltip receives the click position as an offset from the UIRoot's position, not
			// the raw world position.
			Vector3 localPos = worldPos - NGUITools.FindInParents<UIRoot>(UICamera.mainCamera.gameObject).transform.position;
			showTooltip(split, label, localPos);
		}

		DataCode.Value getDataCode(string contents)
		{
			// A payload of "1234" becomes the code 1234. Convert.ToUInt32 throws on non-numeric
			// text or on values outside the uint range.
			return (DataCode.Value)Convert.ToUInt32(contents);
		}

		void showTooltip(string[] tooltipContents, UILabel label, Vector3 worldPos)
		{
			// Both sides are lowercased, so "Word" and "WORD" both match. A type with no branch,
			// such as boundary, shows nothing.
			string type = tooltipContents[0].ToLower();

			if(type.CompareTo(LinkType.Word.ToString().ToLower()) == 0)
			{
				showCommonNameDescTooltip(getDataCode(tooltipContents[1]), worldPos);
			}
			else if(type.CompareTo(LinkType.Summon.ToString().ToLower()) == 0)
			{
				showSummonableNpcInfoPopup(tooltipContents[1]);
			}
			else if(type.CompareTo(LinkType.Buff.ToString().ToLower()) == 0)
			{
				showCommonNameDescTooltip(getDataCode(tooltipContents[1]), worldPos);
			}
				
		}

		void showCommonNameDescTooltip(DataCode.Value code, Vector3 worldPos)
		{
			int casterLevel = 0;
			int skillLevel = 0;

			getSkillInfo(out casterLevel, out skillLevel);

			MonoSingleton<CommonNameDescTooltip>.instance.showTooltip(code, casterLevel, skillLevel, worldPos);
		}

		/// <summary>
		/// Both outputs start at 0, so any early return yields zeros or only the values set so far.
		/// </summary>
		void getSkillInfo(out int casterLevel, out int skillLevel)
		{
			casterLevel = 0;
			skillLevel = 0;

			// The first component found decides the levels: a DialogSupporterDetail on popupRoot's
			// grandparent, then a SupporterEvolView on its parent, then a SummonableNpcInfoPopup
			// on popupRoot itself.
			if(summonerSkillType == SummonerSkillType.CatalogSupporterSkill)
			{
				var parentDialog = popupRoot.transform.parent.parent.GetComponent<DialogSupporterDetail>();
				if(null == parentDialog)
				{
					var supporterParent = popupRoot.transform.parent.GetComponent<SupporterEvolView>();
					if(null == supporterParent)
					{
						var npc = popupRoot.GetComponent<SummonableNpcInfoPopup>();
						if(null == npc)
							return;

						// Without a base character, the tooltip's supporter skill level becomes
						// the caster level and the skill level stays 0.
						if(null == npc.baseCharacter)
						{
							var skillTooltip = popupRoot.GetComponentInChildren<DialogSkillTooltip>();
							if(null == skillTooltip)
								return;

							casterLevel = skillTooltip.supporterSkill.level;
							skillLevel = 0;
						}
						else
						{
							casterLevel = npc.baseCharacter.getLevel();
							var skillTooltip = popupRoot.GetComponentInChildren<DialogSkillTooltip>();
							if(null == skillTooltip)
								return;
							
							skillLevel = skillTooltip.supporterSkill.level;
						}
						
					}
					else
					{
						var skillTooltip = popupRoot.GetComponentInChildren<DialogSkillTooltip>();
						if(null == skillTooltip)
							return;

						casterLevel = supporterParent.supporter.currentLevel;
						skillLevel = skillTooltip.supporterSkill.level;
					}
				}
				else
				{
					casterLevel = parentDialog.supporterTempLevel;
					skillLevel = 0;
				}
			}
			else if(summonerSkillType == SummonerSkillType.PlayerSkill)
			{
				var skillTooltip = popupRoot.GetComponentInChildren<DialogSkillTooltip>();
				if(null == skillTooltip)
					return;
				
				casterLevel = Account.instance.activeAvatar.currentLevel;
				skillLevel = skillTooltip.playerSkill.level;
			}
			else if(summonerSkillType == SummonerSkillType.SupporterSkillLevelUp)
			{
				var skillLevelUpPopup = popupRoot.GetComponent<SupporterSkillLevelUpPopup>();
				if(null == skillLevelUpPopup)
					return;
				
				if(skillLevelUpPopup.supporter == null)
					return;
				
				casterLevel = skillLevelUpPopup.supporter.currentLevel;
				skillLevel = skillLevelUpPopup.targetActiveSkillLevel;
			}
			else if(summonerSkillType == SummonerSkillType.SupporterSkill)
			{
				var skillTooltip = popupRoot.GetComponentInChildren<DialogSkillTooltip>();
				if(null == skillTooltip)
					return;
				
				casterLevel = skillTooltip.supporterLevel;
				skillLevel = skillTooltip.supporterSkill.level;
			}
			else if(summonerSkillType == SummonerSkillType.SummonableNpcInfo)
			{
				var npc = popupRoot.GetComponent<SummonableNpcInfoPopup>();
				if(null == npc)
					return;
				
				// This mode reports zeros whether or not the popup is found.
				casterLevel = 0;
				skillLevel = 0;
			}
			else if(summonerSkillType == SummonerSkillType.PetTooltip)
			{
				var pet = popupRoot.GetComponent<PetToolTip>();
				if(null == pet)
					return;
				
				// The caster level is set before the pet data check, so a pet with no data yields
				// (1, 0).
				casterLevel = 1;
				if(pet.getPetData == null)
					return;
				
				skillLevel = pet.getPetData.skillLevel;
			}
			else if(summonerSkillType == SummonerSkillType.PetManagement)
			{
				var pet = popupRoot.GetComponent<DialogPetManagement>();
				if(null == pet)
					return;
				
				casterLevel = 1;
				if(pet.getPetData == null)
					return;
				
				skillLevel = pet.getPetData.skillLevel;
			}
		}

		void showSummonableNpcInfoPopup(string effectScriptName)
		{
			// The popup is loaded only when none is cached and is then reused. If the name is
			// empty or loading fails, nothing is shown and the next click tries again.
			if(null == summonableNpcInfoPopup)
			{
				if(string.IsNullOrEmpty(supporterNpcInfoPopupName))
					return;

				GameObject popup = MonoSingleton<ResourceManager>.instance.loadGui(supporterNpcInfoPopupName);
				if(null == popup)
					return;

				Transform tran = popup.transform;

				DialogBase parentDialog = popupRoot.GetComponentInParent<DialogBase>();

				// The popup is attached under the nearest DialogBase above popupRoot and given an
				// identity local transform, so it sits at that dialog's origin.
				tran.parent = parentDialog.transform;
				tran.localPosition = Vector.zero3;
				tran.localRotation = Rotation.identity;
				tran.localScale = Vector.one3;

				summonableNpcInfoPopup = popup.GetComponent<SummonableNpcInfoPopup>();
				if(null == summonableNpcInfoPopup)
					return;
			}

			int casterLevel = 0;
			int skillLevel = 0;

			getSkillInfo(out casterLevel, out skillLevel);

			summonableNpcInfoPopup.setNpc(effectScriptName, casterLevel, skillLevel);
		}

	}
}
