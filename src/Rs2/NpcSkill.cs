/*
 * Builds the skills an Npc uses in battle from its template's five active slots, five passive
 * slots and combo group, then answers the AI's questions about which skill can fire now. Awake
 * caches the NpcAI and the Npc, and initialize fills activeSkills, passiveSkills and comboSkills,
 * then starts an effect preload coroutine hosted on PlayManager. Target, random-target and AOE
 * queries ask the NpcAI first and fall back to the base skill logic when it has no answer. Active
 * skills are picked round-robin from the slot after the last one used, while combos are picked
 * from a freshly shuffled copy; both check squared range and cooldown, and active skills also
 * check limited-use state.
 */
namespace Rs2 {

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Npc가 사용하는 스킬.
	/// </summary>
	public class NpcSkill : CharacterSkill {

		/// <summary>
		/// The same object as _character, cast to Npc in Awake; it is null if the character is not
		/// an Npc.
		/// </summary>
		protected Npc _npc;
		protected NpcAI _ai;
		/// <summary>
		/// Maps an active slot position to its LimitedSkill. It stays null until a slot with a
		/// limited skill is added, so every reader checks it for null first.
		/// </summary>
		protected Dictionary<int, LimitedSkill> _limitedSkills;
		/// <summary>
		/// A copy of comboSkills made at the end of initializeSkills. getAvailableCombo reorders it
		/// in place on every call, while comboSkills keeps slot order for index lookups.
		/// </summary>
		private SkillTemplate[] _shuffledCombos;
		private SkillTemplate _counterattackSkill;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public NpcSkill() {
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Awake() {
			base.Awake();
			// Both references are cached once here, and later methods use them without null
			// checks, so this component expects an NpcAI on the same GameObject.
			_ai = GetComponent<NpcAI>();
			_npc = _character as Npc;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Start() {
			base.Start();

			// Monsters take the fixed monster-hittable AOE mask, and a summoned non-monster copies
			// its summoner's mask. Any other Npc keeps whatever mask the base class set.
			if (_character.isMonster) {
				this.aoeLayerMask = Layers.aoeMonsterHittableMask;

			} else if (_character.summoner != null) {
				this.aoeLayerMask = _character.summoner.getAoeLayerMask();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void initialize() {
			base.initialize();

			// Without a PlayManager instance no skills are built and _shuffledCombos stays null,
			// so getAvailableCombo must not be called in that case.
			if (PlayManager.hasInstance()) {
				initializeSkills();

				PlayManager.instance.StartCoroutine(this.preloadSkillEffects());
			}
		}

		/// <summary>
		/// Active 패시브를 발동한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void activatePassiveBuffs(bool byRevive) {
			base.activatePassiveBuffs(byRevive);

			int passiveSkillCount = this.passiveSkills.Count;

			// Each passive can be applied along two routes: to the summoner's buff controller when
			// its target type includes the summoner, and, for monsters with an ally target type,
			// to every other living monster.
			for (int i = 0; i < passiveSkillCount; ++i) {
				PassiveSkillTemplate passiveSkillTemplate = this.passiveSkills[i];

				// 자신을 소환한 플레이어에게 패시브를 건다.
				if (SkillTargetType.shouldIncludeSummoner(passiveSkillTemplate.targetType) == true) {
					if (_npc.summoner != null) {
						if (_npc.summoner.cachedSkill != null) {
							_npc.summoner.cachedSkill.buffController.applyPassiveSkillBuffFrom(_npc, passiveSkillTemplate, false);
						}
					}
				}

				// 몬스터는 아군 대상 패시브를 다른 몬스터에게도 건다.
				if (_npc.isMonster) {
					if (SkillTargetType.isToAlly(passiveSkillTemplate.targetType) == true) {
						this.applyPassiveSkillBuffToMonstersWithoutSummoner(passiveSkillTemplate);
					}
				}
			}
		}

		/// <summary>
		/// Active 패시브를 발동한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void activatePassiveBuffsTo(BaseEntity entity) {
			base.activatePassiveBuffsTo(entity);

			BaseEntity summoner = _npc.summoner;

			// Npcs without a summoner apply nothing beyond the base behaviour to a newly added
			// entity.
			if (summoner == null) {
				return;
			}

			// The entity must have a cachedSkill; its buff controller is fetched once and reused
			// for every passive.
			BuffController buffController = entity.cachedSkill.buffController;
			int passiveSkillCount = this.passiveSkills.Count;

			for (int i = 0; i < passiveSkillCount; ++i) {
				PassiveSkillTemplate passiveSkillTemplate = this.passiveSkills[i];
				SkillTargetType.Value targetType = passiveSkillTemplate.targetType;

				// 자신을 소환한 플레이어에게 패시브를 건다.
				if (SkillTargetType.shouldIncludeSummoner(targetType) == true) {
					// The continue stops a passive that was just applied to the summoner from
					// going on to the supporter check below.
					if (entity == summoner) {
						buffController.applyPassiveSkillBuffFrom(_npc, passiveSkillTemplate, false);
						continue;
					}
				}

				// 소환한 플레이어의 Supporter에게 패시브를 건다.
				if (SkillTargetType.shouldIncludeSupporter(targetType) == true) {
					if (entity.isSupporter) {
						// Only supporters that belong to this Npc's own summoner receive the
						// passive.
						if (summoner.isSummonerOf(entity) == true) {
							buffController.applyPassiveSkillBuffFrom(_npc, passiveSkillTemplate, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// 스킬 발동시 호출된다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void activeSkillCasted(SkillTemplate skillTemplate, int skillNumber, bool shouldIgnoreCooldown, int fixedCooldownTime = 0) {
			base.activeSkillCasted(skillTemplate, skillNumber, shouldIgnoreCooldown, fixedCooldownTime);

			// Supporter의 스킬 발동시 HUD에도 알려준다.
			if (_character.isSupporter) {
				if (HudController.hasInstance()) {
					HudController.instance.supporterSkillCasted(_npc, skillTemplate, fixedCooldownTime);
				}
			}
		}

		/// <summary>
		/// 실제 타겟을 세팅한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void selectTarget(BaseEntity target) {
			// The choice is stored in the AI, so later selectTargetBy calls return it for as long
			// as it stays alive.
			_ai.setCurrentTarget(target);
		}

		/// <summary>
		/// 스킬에서 사용하는 타겟을 무작위로 구한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override BaseEntity queryRandomAttacktableTarget(SkillTemplate skillTemplate, BaseEntity except) {
			float effectiveDistance = skillTemplate.entry.effective_distance;
			// The AI searches within the skill's effective distance around this Npc, and the base
			// class searches only if the AI finds nothing.
			BaseEntity target = _ai.queryRandomAttackableTarget(_transform.position, except, effectiveDistance);

			if (target != null) {
				return target;
			}
			
			return base.queryRandomAttacktableTarget(skillTemplate, except);
		}

		/// <summary>
		/// 스킬에서 사용하는 타겟을 구한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override BaseEntity selectTargetBy(SkillTemplate skillTemplate) {
			// A living AI target always takes precedence over the base selection.
			if (_ai.hasAliveTarget()) {
				return _ai.currentTarget;
			}

			return base.selectTargetBy(skillTemplate);
		}

		/// <summary>
		/// AOE 타겟을 구한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override List<BaseEntity> getAoeTargets(float radius, SkillTargetType.Value targetType) {
			// Only a null list from the AI triggers the base lookup; an empty list is returned as
			// it is.
			List<BaseEntity> targets = _ai.getAoeTargets(radius, targetType);

			if (targets != null) {
				return targets;
			}

			return base.getAoeTargets(radius, targetType);
		}

		/// <summary>
		/// 부드럽게 이어지는 Combo 스킬을 구할 때 수행한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override SkillTemplate getSmoothComboSkill(int comboIndex) {
			// Smooth combos are opt-in per npc template, and the index is validated before the
			// list is read.
			if (_npc.npcTemplate.shouldSmoothCombo == false) {
				return null;
			}

			if (this.isValidComboIndex(comboIndex) == false) {
				return null;
			}

			return this.comboSkills[comboIndex];
		}

		/// <summary>
		/// 역습에 사용할 스킬을 구한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override SkillTemplate getCounterattackSkill() {
			return _counterattackSkill == null ? null : _counterattackSkill;
		}

		/// <summary>
		/// 스킬을 초기화한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual void initializeSkills() {
			// Active slots are always added in order 1 to 5, with empty slots stored as null, so a
			// slot's list index equals its template slot minus one. Passive slots with invalid
			// codes are skipped instead, so passiveSkills can hold fewer than five entries.
			Schemas.npc_t npcEntry = _npc.npcTemplate.entry;

			DataCode.Value skillCode;
			SkillTemplate skillTemplate;
			// Both values are 1, so non-supporter active skills and all passives are looked up at
			// the first entry of their group.
			int skillIndex = 1;
			int skillLevel = 1;

			// Supporter 스킬을 추가한다.
			if (_npc.isSupporter) {
				addSupporterActiveSkill((DataCode.Value)npcEntry.active_1);
				addSupporterActiveSkill((DataCode.Value)npcEntry.active_2);
				addSupporterActiveSkill((DataCode.Value)npcEntry.active_3);
				addSupporterActiveSkill((DataCode.Value)npcEntry.active_4);
				addSupporterActiveSkill((DataCode.Value)npcEntry.active_5);

			// Active 스킬 1~5
			} else {
				addActiveSkill((DataCode.Value)npcEntry.active_1, skillIndex);
				addActiveSkill((DataCode.Value)npcEntry.active_2, skillIndex);
				addActiveSkill((DataCode.Value)npcEntry.active_3, skillIndex);
				addActiveSkill((DataCode.Value)npcEntry.active_4, skillIndex);
				addActiveSkill((DataCode.Value)npcEntry.active_5, skillIndex);
			}

			// Active 패시브 1~5
			addPassiveSkill((DataCode.Value)npcEntry.passive_1, skillLevel);
			addPassiveSkill((DataCode.Value)npcEntry.passive_2, skillLevel);
			addPassiveSkill((DataCode.Value)npcEntry.passive_3, skillLevel);
			addPassiveSkill((DataCode.Value)npcEntry.passive_4, skillLevel);
			addPassiveSkill((DataCode.Value)npcEntry.passive_5, skillLevel);

			// Combo 스킬을 추가한다.
			for (int i = 0; i < npcEntry.combo_count; ++i) {
				// Combo codes are numbered from 1, so combo i in comboSkills is entry i + 1 of the
				// combo group; attackWithCombo relies on this when it passes comboIndex + 1.
				skillCode = SkillCode.make((DataCode.Value)npcEntry.combo_skill_group, i + 1);
				skillTemplate = SkillTable.instance.getTemplate(skillCode);
				this.comboSkills.Add(skillTemplate);
			}

			_shuffledCombos = this.comboSkills.ToArray();

			// Limited slots are handed to the AI only when at least one active slot had a limited
			// skill.
			if (_limitedSkills != null) {
				_ai.setLimitedSkills(_limitedSkills);
			}
		}

		/// <summary>
		/// 스킬 이펙트를 로딩한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected virtual IEnumerator preloadSkillEffects() {
			// Only supporters preload; for any other Npc the coroutine ends at once.
			if (_npc.isSupporter == false) {
				yield break;
			}

			Schemas.npc_t npcEntry = _npc.npcTemplate.entry;

			// Combo
			DataCode.Value comboGroupCode = (DataCode.Value)npcEntry.combo_skill_group;
			DataCode.Value comboCode;
			SkillTemplate comboTemplate;

			for (int i = 0; i < npcEntry.combo_count; ++i) {
				comboCode = SkillCode.make(comboGroupCode, i + 1);
				comboTemplate = SkillTable.instance.getTemplate(comboCode);

				if (comboTemplate == null) {
					continue;
				}

				loadSkillEffects(comboTemplate);
				this.loadSummoneePrefabs(comboTemplate);

				// Yields one frame after i = 1, 5, 9 and so on, spreading the loading over several
				// frames. With three combos it pauses once, after the second combo.
				if ((i & 3) == 1) {
					yield return null;
				}
			}

			// Active
			int activeCount = this.activeSkills.Count;
			SkillTemplate activeTemplate;

			for (int i = 0; i < activeCount; ++i) {
				activeTemplate = this.activeSkills[i];

				// Null active slots are skipped, but their index still counts toward the i & 3
				// yield pattern.
				if (activeTemplate == null) {
					continue;
				}

				loadSkillEffects(activeTemplate);
				this.loadSummoneePrefabs(activeTemplate);

				if ((i & 3) == 1) {
					yield return null;
				}
			}
		}

		/// <summary>
		/// Supporter의 Active Skill을 Cooldown 한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void cooldownSupporterActiveSkill() {
			// The cast runs as a delegate through MainThreadManager.Run rather than directly. It
			// reports the first active skill as cast with skill number 1, cooldown not ignored,
			// and a fixed cooldown value of 3, which activeSkillCasted forwards to the HUD for
			// supporters.
			MainThreadManager.Run(() => {
				SkillTemplate activeSkill = this.getFirstActiveSkill();
				this.activeSkillCasted(activeSkill, 1, false, 3);
			});
		}

		/// <summary>
		/// Combo 스킬을 사용한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool attackWithCombo(SkillTemplate skillTemplate) {
			// The combo is matched by identity, and a template not in comboSkills returns false
			// without attacking. Skill numbers passed to attack are one-based, so the third combo
			// (index 2) attacks as number 3.
			int comboIndex = this.getComboIndex(skillTemplate);

			if (comboIndex < 0) {
				return false;
			}

			return this.attack(skillTemplate, comboIndex + 1);
		}

		/// <summary>
		/// 부드럽게 이어지는 Combo 스킬을 사용한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool attackWithSmoothCombo() {
			return this.comboAttack();
		}

		/// <summary>
		/// Active 스킬중 사용할 수 있는 첫번째 스킬 번호를 구한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int getSupporterActiveSkillNumber() {
			SkillTemplate skillTemplate;

			// Returns the one-based number of the first non-null slot. For example, slots [null,
			// A, B] give 2, and all-empty slots give 0.
			for (int i = 0; i < this.activeSkills.Count; ++i) {
				skillTemplate = this.activeSkills[i];

				if (skillTemplate == null) {
					continue;
				}

				return i + 1;
			}

			return 0;
		}

		/// <summary>
		/// Active 스킬을 사용 가능한지 여부를 알려준다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool isAvailableActiveSkill(float sqrDistanceToTarget, int skillIndex) {
			// skillIndex must lie within activeSkills, because the private check indexes the list
			// directly.
			return this.isAvailableActiveSkillIndex(sqrDistanceToTarget, skillIndex);
		}

		/// <summary>
		/// 사용 가능한 Active 스킬의 인덱스를 구한다.
		/// 가져올 스킬이 없으면 -1 을 반환한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int getAvailableActiveSkillIndex(float sqrDistanceToTarget, int prevSkillIndex) {
			// A dead character, a state that cannot attack, or an empty skill list all yield -1
			// before any search.
			if (_character.isDead() == true) {
				return -1;
			}

			if (_character.currentState.canAttack() == false) {
				return -1;
			}

			if (this.activeSkills.Count <= 0) {
				return -1;
			}

			// 이전에 사용한 스킬의 다음 스킬부터 찾는다.
			int beginSkillIndex = prevSkillIndex + 1;

			// Example with five slots: prevSkillIndex 2 searches slots 3 and 4, then wraps to
			// slots 0 through 2. A prevSkillIndex of 4 or more restarts at 0, as does -1, and a
			// miss then returns -1 without a second pass, because the first pass already covered
			// every slot.
			if (beginSkillIndex >= this.activeSkills.Count) {
				beginSkillIndex = 0;
			}

			int endSkillIndex = this.activeSkills.Count;

			int availableSkillIndex = this.getAvailableActiveSkillIndex(sqrDistanceToTarget, beginSkillIndex, endSkillIndex);

			if (availableSkillIndex != -1) {
				return availableSkillIndex;
			}

			if (beginSkillIndex <= 0) {
				return availableSkillIndex;
			}

			if (endSkillIndex <= 1) {
				return availableSkillIndex;
			}

			// 찾지 못했다면 처음부터 시작 위치까지 찾는다.
			return this.getAvailableActiveSkillIndex(sqrDistanceToTarget, 0, beginSkillIndex);
		}

		/// <summary>
		/// 사용 가능한 Combo 스킬을 구한다.
		/// 가져올 스킬이 없으면 null 을 반환한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public SkillTemplate getAvailableCombo(float sqrDistanceToTarget) {
			if (_character.isDead() == true) {
				return null;
			}

			if (_character.currentState.canAttack() == false) {
				return null;
			}

			// Each call reshuffles the combos, so repeated calls at the same distance can return
			// different combos. The first combo in shuffled order that is in range and off
			// cooldown wins.
			this.shuffleSkills();

			SkillTemplate skillTemplate;
			int skillIndex = 0;
			int skillCount = _shuffledCombos.Length;
			float effectiveDistance;

			while (skillIndex < skillCount) {
				skillTemplate = _shuffledCombos[skillIndex];

				effectiveDistance = skillTemplate.sqrEffectiveDistance;

				// Range is compared in squared distances. Unlike active skills, a zero effective
				// distance is not exempt, so such a combo passes only when the squared distance to
				// the target is zero or less.
				if (effectiveDistance < sqrDistanceToTarget) {
					skillIndex += 1;
					continue;
				}

				if (cooldownTime.isAvailable(skillTemplate.skillCode) == true) {

					return skillTemplate;
				}

				skillIndex += 1;
			}

			return null;
		}

		/// <summary>
		/// Active 스킬의 쿨타임이 지나갔는지 여부를 알려준다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool isSkillCooldownTimeOver(int skillIndex) {
			// An index out of range or an empty slot returns false instead of throwing.
			if (skillIndex < 0) {
				return false;
			}

			if (skillIndex >= this.activeSkills.Count) {
				return false;
			}

			SkillTemplate skillTemplate = this.activeSkills[skillIndex];

			if (skillTemplate == null) {
				return false;
			}

			return cooldownTime.isAvailable(skillTemplate.skillCode);
		}

		/// <summary>
		/// Active 스킬을 추가한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void addActiveSkill(DataCode.Value skillGroupCode, int skillIndex) {
			SkillTemplate skillTemplate = null;

			// An invalid group code still adds a null entry, which keeps slot positions aligned.
			if (DataCode.isValid(skillGroupCode) == true) {
				DataCode.Value skillCode = SkillCode.make(skillGroupCode, skillIndex);
				skillTemplate = SkillTable.instance.getTemplate(skillCode);
			}

			if (skillTemplate != null) {
				if (skillTemplate.limitedSkill != null) {
					LimitedSkill limitedSkill = skillTemplate.limitedSkill;

					// The key is the list position this template is about to take, that is,
					// activeSkills.Count before the Add below. Each call adds exactly one entry,
					// so keys are distinct within one initialization.
					limitedSkill.skillIndex = this.activeSkills.Count;

					if (_limitedSkills == null) {
						_limitedSkills = new Dictionary<int, LimitedSkill>();
					}

					_limitedSkills.Add(limitedSkill.skillIndex, limitedSkill);
				}
			}

			this.activeSkills.Add(skillTemplate);
		}

		/// <summary>
		/// Supporter가 가진 Active Skill을 추가한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void addSupporterActiveSkill(DataCode.Value skillGroupCode) {
			// Expects _npc.supporter to be set. If the supporter's own active skill belongs to
			// this group, its level becomes the code index, so a level 3 skill is looked up as
			// entry 3; every other group uses entry 1.
			Skill supporterSkill = _npc.supporter.activeSkill;

			if (supporterSkill == null) {
				this.addActiveSkill(skillGroupCode, 1);
			} else {
				if (skillGroupCode == supporterSkill.skillGroupTemplate.skillGroupCode) {
					int supporterSkillLevel = supporterSkill.level;
					this.addActiveSkill(skillGroupCode, supporterSkillLevel);

				} else {
					this.addActiveSkill(skillGroupCode, 1);
				}
			}
		}

		/// <summary>
		/// Passive 스킬을 추가한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void addPassiveSkill(DataCode.Value skillGroupCode, int skillIndex) {
			PassiveSkillTemplate skillTemplate = null;

			// Unlike addActiveSkill, an invalid group code adds no entry, so passive positions do
			// not map to template slots.
			if (DataCode.isValid(skillGroupCode) == true) {
				DataCode.Value skillCode = SkillCode.make(skillGroupCode, skillIndex);
				skillTemplate = PassiveSkillTable.instance.getTemplate(skillCode);

				this.passiveSkills.Add(skillTemplate);
			}
		}

		/// <summary>
		/// Monster 의 summoner 가 없는 패시브를 summoner 기준으로 재적용해준다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void applyPassiveSkillBuffToMonstersWithoutSummoner(PassiveSkillTemplate passiveSkillTemplate) {
			// Every monster except the summoner, this Npc itself and dead monsters receives the
			// buff, credited to this Npc as its source.
			foreach (KeyValuePair<EntityId, Npc> kv in PlayManager.instance.monsters) {
				Npc monster = kv.Value;

				if (monster == _npc.summoner) {
					continue;
				}

				if (monster == _npc) {
					continue;
				}

				if (monster.isDead()) {
					continue;
				}
				
				monster.cachedSkill.buffController.applyPassiveSkillBuffFrom(_npc, passiveSkillTemplate, false);
			}
		}

		/// <summary>
		/// 콤보 스킬의 인덱스를 구한다.
		/// 해당 스킬을 찾을 수 없다면 음수 값을 반환한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int getComboIndex(SkillTemplate skillTemplate) {
			int comboCount = this.comboSkills.Count;

			for (int i = 0; i < comboCount; ++i) {
				// The first identical reference found wins, so a template listed twice resolves to
				// its lowest index.
				if (ReferenceEquals(this.comboSkills[i], skillTemplate)) {

					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// 사용 가능한 Combo중에 있는것을 가져오기 위해
		/// 배열을 섞어준다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void shuffleSkills() {
			SkillTemplate temp;
			int randomIndex;
			int length = _shuffledCombos.Length;

			// Each position is swapped with a random position anywhere in the array, since
			// Random.Range excludes the upper bound for ints. An empty array skips the loop.
			for (int i = 0; i < length; ++i) {
				temp = _shuffledCombos[i];
				randomIndex = UnityEngine.Random.Range(0, _shuffledCombos.Length);
				_shuffledCombos[i] = _shuffledCombos[randomIndex];
				_shuffledCombos[randomIndex] = temp;
			}
		}

		/// <summary>
		/// 주어진 범위에서 사용 가능한 Active 스킬의 인덱스를 구한다.
		/// 찾지 못하면 -1을 반환한다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private int getAvailableActiveSkillIndex(float sqrDistanceToTarget, int beginSkillIndex, int endSkillIndex) {
			// Searches the half-open range from begin up to but not including end, and returns the
			// lowest index that passes.
			for (int i = beginSkillIndex; i < endSkillIndex; ++i) {

				if (this.isAvailableActiveSkillIndex(sqrDistanceToTarget, i) == true) {

					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// 사용 가능한 Active 스킬인지 여부를 알려준다.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool isAvailableActiveSkillIndex(float sqrDistanceToTarget, int skillIndex) {
			// Checks run in this order: empty slot, limited-use state, range, then cooldown, and
			// the first failing check returns false. For example, a squared effective distance of
			// 25 with the target at a squared distance of 36 fails the range check.
			SkillTemplate skillTemplate = this.activeSkills[skillIndex];

			if (skillTemplate == null) {
				return false;
			}

			if (_limitedSkills != null) {
				LimitedSkill limitedSkill;

				if (_limitedSkills.TryGetValue(skillIndex, out limitedSkill) == true) {
					if (limitedSkill.isAvailable == false) {
						return false;
					}
				}
			}

			// Range is checked only for skill types that require it; other types go straight to
			// the cooldown check.
			if (SkillType.shouldCheckEffectiveDistance(skillTemplate.skillType) == true) {
				float sqrEffectiveDistance = skillTemplate.sqrEffectiveDistance;

				if (sqrEffectiveDistance <= 0f) {
					// Effective distance가 0인 경우 적이 없어도 사용 가능한 것이기에 체크 안 함
				} else {
					if (sqrEffectiveDistance < sqrDistanceToTarget) {
						return false;
					}
				}
			}

			if (cooldownTime.isAvailable(skillTemplate.skillCode) == false) {
				return false;
			}

			return true;
		}
	}
}
