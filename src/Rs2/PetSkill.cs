/*
 * Builds the skill set of a pet NPC from its PetData. Initialisation puts the pet's single active
 * skill into activeSkills and registers any LimitedSkill under its list index for the AI.
 * Preloading loads effects and summonee prefabs for each non-null skill. Casts are also reported
 * to the HUD, and passive skills are applied to the summoner's CharacterSkill rather than the
 * pet's.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;




namespace Rs2
{
	public class PetSkill : NpcSkill
	{
		public PetSkill()
		{
		}

		protected override void initializeSkills()
		{
			PetData petData = (_npc as PetEntity).petData;
			if (petData == null)
			{
				return;
			}

			addPetActiveSkill(petData.activeSkill);

			// _limitedSkills stays null unless addPetActiveSkill found a limited skill, so the AI
			// receives nothing otherwise.
			if (_limitedSkills != null)
			{
				_ai.setLimitedSkills(_limitedSkills);
			}
		}

		protected override IEnumerator preloadSkillEffects()
		{
			if (!_npc.isPet)
			{
				yield break;
			}

			int count = activeSkills.Count;
			for (int i = 0; i < count; i++)
			{
				SkillTemplate skillTemplate = activeSkills[i];
				if (skillTemplate == null)
				{
					continue;
				}

				loadSkillEffects(skillTemplate);
				loadSummoneePrefabs(skillTemplate);

				// This is true for i = 1, 5, 9 and so on, yielding one frame per four entries. A
				// single skill (i = 0) never yields.
				if ((i & 3) == 1)
				{
					yield return null;
				}
			}
		}

		protected override void activeSkillCasted(SkillTemplate skillTemplate, int skillNumber, bool shouldIgnoreCooldown, int fixedCooldownTime = 0)
		{
			base.activeSkillCasted(skillTemplate, skillNumber, shouldIgnoreCooldown, fixedCooldownTime);

			if (MonoSingleton<HudController>.hasInstance())
			{
				MonoSingleton<HudController>.instance.petSkillCasted(_npc as PetEntity, skillTemplate, fixedCooldownTime);
			}
		}

		public void activatePetPassiveSkills()
		{
			PetData petData = (_npc as PetEntity).petData;
			DataCode.Value[] passiveSkills = petData.passiveSkill;

			for (int i = 0; i < passiveSkills.Length; i++)
			{
				DataCode.Value optionCode = passiveSkills[i];
				// Invalid codes in the passive list are skipped.
				if (DataCode.isValid(optionCode))
				{
					activatePetPassiveSkill(optionCode);
				}
			}
		}

		private void addPetActiveSkill(DataCode.Value skillCode)
		{
			SkillTemplate skillTemplate = null;

			if (DataCode.isValid(skillCode))
			{
				skillTemplate = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance.getTemplate(skillCode);

				if (skillTemplate.limitedSkill != null)
				{
					if (_limitedSkills == null)
					{
						_limitedSkills = new Dictionary<int, LimitedSkill>();
					}

					LimitedSkill limitedSkill = skillTemplate.limitedSkill;
					// The index is taken before the add at the end, so it equals the skill's
					// position: with an empty list it is 0.
					limitedSkill.skillIndex = activeSkills.Count;
					_limitedSkills.Add(limitedSkill.skillIndex, limitedSkill);
				}
			}

			// Invalid codes still add a null entry, which preloading skips.
			activeSkills.Add(skillTemplate);
		}

		private void activatePetPassiveSkill(DataCode.Value equipOptionCode)
		{
			// Passives boost the summoning character, so they go to the summoner's skill
			// component.
			CharacterSkill cachedSkill = _entity.summoner.cachedSkill as CharacterSkill;
			cachedSkill.applyPetPassiveSkills(equipOptionCode);
		}
	}
}
