/*
 * Links one character to the network sync layer in both directions. The req methods turn local
 * actions into EntityInfo handles and call the matching c2g_ method on a GameSyncRpcController.
 * The sync methods take incoming data, resolve EntityInfo back to live entities through
 * PlayManager, and apply it to this character, its skill component or the target entity. The
 * controller field stays null until spawned stores it, so spawned has to run before any req method
 * that uses it. spawned also sets the connection, authority and loopback flags, which tick,
 * setLoopback and shouldSynchronize read to decide whether transform sync runs.
 */
using Rs2.Multi;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public class CharacterNetwork : MonoBehaviour
	{
		/// <summary>
		/// Filled in Awake from the same GameObject; every req and sync method dereferences it
		/// without a null check.
		/// </summary>
		private BaseCharacter _character;

		/// <summary>
		/// Created only in spawned, and only when the character synchronizes state and transform,
		/// so it can stay null; tick, aiReplaced and setLoopback check for that.
		/// </summary>
		private TransformSynchronizer _transformSyncher;

		/// <summary>
		/// Null until spawned; every outgoing c2g_ call goes through this controller.
		/// </summary>
		private GameSyncRpcController _gameSyncRpcController;

		/// <summary>
		/// Built once in spawned; reqSyncBuffAct sends it in place of a null EffectResult.
		/// </summary>
		private EffectResult _nullEffectResult;

		public TransformSynchronizer transformSyncher
		{
			get
			{
				return this._transformSyncher;
			}
		}

		/// <summary>
		/// False after initialize, true once spawned runs.
		/// </summary>
		public bool isConnected
		{
			get;
			private set;
		}

		/// <summary>
		/// True after initialize, replaced by spawned, and forced back to true by hostMigrated.
		/// </summary>
		public bool isHost
		{
			get;
			private set;
		}

		public bool isBot
		{
			get;
			private set;
		}

		public bool hasAuthority
		{
			get;
			private set;
		}

		/// <summary>
		/// True after initialize. spawned sets it to match the local player's network component,
		/// and setLoopback changes it at runtime.
		/// </summary>
		public bool isLoopback
		{
			get;
			private set;
		}

		public int pingTime
		{
			get;
			set;
		}

		private void Awake()
		{
			this._character = base.GetComponent<BaseCharacter>();
		}

		/// <summary>
		/// Three gates must pass in order: play is running, the character synchronizes state and
		/// transform, and its current state opts into sync. If any gate fails, the request is
		/// dropped silently.
		/// </summary>
		public void reqSyncCharacterState()
		{
			if (!this.canRequest())
			{
				return;
			}
			if (!this._character.shouldSynchronizeStateAndTransform())
			{
				return;
			}
			if (!this._character.currentState.shouldSynchronize())
			{
				return;
			}
			CharacterState.Code code = this._character.currentState.getCode();
			this._gameSyncRpcController.c2g_syncCharacterState(this._character.entityInfo, code);
		}

		/// <summary>
		/// The only gate is canRequest; a null attacker is sent as EntityInfo.empty through
		/// getEntityInfo.
		/// </summary>
		public void reqSyncCharacterDeath(BaseEntity attacker)
		{
			if (!this.canRequest())
			{
				return;
			}
			EntityInfo attackerInfo = this.getEntityInfo(attacker);
			this._gameSyncRpcController.c2g_syncCharacterDeath(this._character.entityInfo, attackerInfo);
		}

		/// <summary>
		/// Unlike the state and death requests, this one has no canRequest gate.
		/// </summary>
		public void reqSyncEvade(Vector3 position)
		{
			this._gameSyncRpcController.c2g_syncEvade(this._character.entityInfo, position);
		}

		/// <summary>
		/// An empty list is sent as null instead of a zero-length array, and a null puller becomes
		/// EntityInfo.empty. aoePositions and skillStepTemplate themselves must not be null.
		/// </summary>
		public void reqSyncRandomAoePositionsAndPuller(List<Vector3> aoePositions, SkillStepTemplate skillStepTemplate, BaseEntity puller)
		{
			EntityInfo entityInfo = this.getEntityInfo(puller);
			Vector3[] positions = null;
			if (aoePositions.Count > 0)
			{
				positions = aoePositions.ToArray();
			}
			this._gameSyncRpcController.c2g_syncRandomAoePositionsAndPuller(this._character.entityInfo, positions, skillStepTemplate.skillStepCode, entityInfo);
		}

		/// <summary>
		/// A null target is sent as EntityInfo.empty; reqSyncComboSkill and reqSyncActiveSkill
		/// below handle their targets the same way.
		/// </summary>
		public void reqSyncSkillTarget(BaseEntity target)
		{
			EntityInfo entityInfo = this.getEntityInfo(target);
			this._gameSyncRpcController.c2g_syncSkillTarget(this._character.entityInfo, entityInfo);
		}

		public void reqSyncComboSkill(BaseEntity target, DataCode.Value skillCode, int comboStep, bool isCounterattack)
		{
			EntityInfo attackee = this.getEntityInfo(target);
			this._gameSyncRpcController.c2g_syncComboSkill(this._character.entityInfo, attackee, skillCode, comboStep, isCounterattack);
		}

		public void reqSyncActiveSkill(BaseEntity target, DataCode.Value skillCode, int skillNumber)
		{
			EntityInfo targetInfo = this.getEntityInfo(target);
			this._gameSyncRpcController.c2g_syncActiveSkill(this._character.entityInfo, targetInfo, skillCode, skillNumber);
		}

		/// <summary>
		/// When the hittee is a character, its current HP and CP are attached, truncated to int.
		/// Other entity kinds send 0 for both. entityHittee must not be null, because isCharacter
		/// is read on it directly.
		/// </summary>
		public void reqSyncSkillEffectResult(EffectResult effectResult, BaseEntity entityHittee, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate)
		{
			EntityInfo hitteeInfo = this.getEntityInfo(entityHittee);
			int hitteeHp = 0;
			int hitteeCp = 0;
			if (entityHittee.isCharacter)
			{
				BaseCharacter baseCharacter = entityHittee as BaseCharacter;
				hitteeHp = (int)baseCharacter.avatarStats.currentHp;
				hitteeCp = (int)baseCharacter.avatarStats.currentCp;
			}
			this._gameSyncRpcController.c2g_syncSkillEffectResult(this._character.entityInfo, hitteeInfo, skillTemplate.skillCode, skillStepTemplate.skillStepCode, effectResult, hitteeHp, hitteeCp);
		}

		public void reqSyncConsumableItemEffects(ConsumableItemTemplate itemTemplate)
		{
			this._gameSyncRpcController.c2g_syncConsumeableItemEffect(this._character.entityInfo, itemTemplate.consumableItemCode);
		}

		/// <summary>
		/// A null scroll effect is replaced with ScrollSkillEffect.empty, so the RPC always
		/// receives a value; reqSyncCasteeBuff does the same.
		/// </summary>
		public void reqSyncCasterBuff(BuffTemplate buffTemplate, int skillLevel, ScrollSkillEffect scrollSkillEffect)
		{
			if (scrollSkillEffect == null)
			{
				scrollSkillEffect = ScrollSkillEffect.empty;
			}
			this._gameSyncRpcController.c2g_syncCasterBuff(this._character.entityInfo, buffTemplate.buffCode, skillLevel, scrollSkillEffect);
		}

		/// <summary>
		/// castee.entityInfo is read directly instead of through getEntityInfo, so castee must not
		/// be null.
		/// </summary>
		public void reqSyncCasteeBuff(BaseEntity castee, BuffTemplate buffTemplate, int skillLevel, ScrollSkillEffect scrollSkillEffect)
		{
			if (scrollSkillEffect == null)
			{
				scrollSkillEffect = ScrollSkillEffect.empty;
			}
			this._gameSyncRpcController.c2g_syncCasteeBuff(this._character.entityInfo, castee.entityInfo, buffTemplate.buffCode, skillLevel, scrollSkillEffect);
		}

		/// <summary>
		/// A null messageDot is sent as an empty string. HP and CP are attached the same way as in
		/// reqSyncSkillEffectResult.
		/// </summary>
		public void reqSyncBuffEffectResult(EffectResult effectResult, BaseEntity target, string messageDot)
		{
			EntityInfo targetInfo = this.getEntityInfo(target);
			if (messageDot == null)
			{
				messageDot = string.Empty;
			}
			int targetHp = 0;
			int targetCp = 0;
			if (target.isCharacter)
			{
				BaseCharacter baseCharacter = target as BaseCharacter;
				targetHp = (int)baseCharacter.avatarStats.currentHp;
				targetCp = (int)baseCharacter.avatarStats.currentCp;
			}
			this._gameSyncRpcController.c2g_syncBuffEffectResult(this._character.entityInfo, targetInfo, messageDot, effectResult, targetHp, targetCp);
		}

		/// <summary>
		/// A null result is swapped for _nullEffectResult, which exists only after spawned has run
		/// at least once.
		/// </summary>
		public void reqSyncBuffAct(BaseEntity target, int buffGroupCode, EffectResult effectResult)
		{
			EntityInfo targetInfo = this.getEntityInfo(target);
			if (effectResult == null)
			{
				effectResult = this._nullEffectResult;
			}
			this._gameSyncRpcController.c2g_syncBuffAct(this._character.entityInfo, targetInfo, buffGroupCode, effectResult);
		}

		/// <summary>
		/// Drone and pet targets are never sent. The local named attackee holds this character's
		/// own info and goes as the first argument; the target's info goes second.
		/// </summary>
		public void reqSyncHpCpDelta(BaseEntity target, int hpDelta, int cpDelta, bool isByItem)
		{
			if (target.isDrone)
			{
				return;
			}
			if (target.isPet)
			{
				return;
			}
			EntityInfo attackee = this.getEntityInfo(this._character);
			int targetHp = 0;
			int targetCp = 0;
			if (target.isCharacter)
			{
				BaseCharacter baseCharacter = target as BaseCharacter;
				targetHp = (int)baseCharacter.avatarStats.currentHp;
				targetCp = (int)baseCharacter.avatarStats.currentCp;
			}
			this._gameSyncRpcController.c2g_syncHpCpDelta(attackee, target.entityInfo, hpDelta, cpDelta, isByItem, targetHp, targetCp);
		}

		public void reqSyncPullEffect(BaseEntity puller, BaseEntity pullee, float pullSpeed, float pullSpace)
		{
			EntityInfo entityInfo = this.getEntityInfo(puller);
			EntityInfo entityInfo2 = this.getEntityInfo(pullee);
			this._gameSyncRpcController.c2g_syncPullEffect(this._character.entityInfo, entityInfo, entityInfo2, pullSpeed, pullSpace);
		}

		public void reqSyncSummonEntity(BaseEntity target, SummonEntityInfo summonEntityInfo)
		{
			EntityInfo targetInfo = this.getEntityInfo(target);
			this._gameSyncRpcController.c2g_syncSummonEntity(this._character.entityInfo, targetInfo, summonEntityInfo);
		}

		/// <summary>
		/// Drone parameters are packed into SummonEntityInfo fields. The index goes into level as a
		/// ushort, the cross-order flag becomes entityPart 1 or 0, and the time offset goes into
		/// duration. For example, index 3, cross true and offset 0.5 give level 3, entityPart 1 and
		/// duration 0.5. This character's info is sent as both source and target.
		/// </summary>
		public void reqSyncSummonDrone(DataCode.Value droneCode, int droneIndex, bool isDroneDirectionOrderCross, float summonTimeOffset)
		{
			EntityInfo entityInfo = this.getEntityInfo(this._character);
			SummonEntityInfo summonEntityInfo = new SummonEntityInfo();
			summonEntityInfo.entityCode = droneCode;
			summonEntityInfo.level = (ushort)droneIndex;
			summonEntityInfo.entityPart = (EntityPart.Value)((!isDroneDirectionOrderCross) ? 0 : 1);
			summonEntityInfo.duration = summonTimeOffset;
			this._gameSyncRpcController.c2g_syncSummonEntity(this._character.entityInfo, entityInfo, summonEntityInfo);
		}

		/// <summary>
		/// This character's info is not sent; the spawn is identified only by waveName and spawnId.
		/// </summary>
		public void reqSyncSpawnWaveEntity(SpawnInfo spawnInfo, Vector3 spawnPosition, Quaternion spawnRotation, string waveName, int spawnId)
		{
			this._gameSyncRpcController.c2g_syncSpawnWaveEntity(waveName, spawnId, spawnInfo, spawnPosition, spawnRotation);
		}

		public void reqSyncDespawn()
		{
			this._gameSyncRpcController.c2g_syncDespawnEntity(this._character.entityInfo);
		}

		/// <summary>
		/// target must not be null, because its entityInfo is read directly.
		/// </summary>
		public void reqSyncReviveEntity(ReviveType reviveType, float hpRate, BaseEntity target)
		{
			this._gameSyncRpcController.c2g_syncReviveEntity(this._character.entityInfo, reviveType, target.entityInfo, hpRate);
		}

		public void reqSyncAoeAggroEffect(int threat)
		{
			this._gameSyncRpcController.c2g_syncAoeAggroEffect(this._character.entityInfo, threat);
		}

		public void reqSyncReleaseDebuff(BaseEntity target)
		{
			EntityInfo targetInfo = this.getEntityInfo(target);
			this._gameSyncRpcController.c2g_syncReleaseDebuff(this._character.entityInfo, targetInfo);
		}

		public void reqSyncReleaseBuff(BaseEntity target)
		{
			EntityInfo targetInfo = this.getEntityInfo(target);
			this._gameSyncRpcController.c2g_syncReleaseBuff(this._character.entityInfo, targetInfo);
		}

		public void syncCharacterState(CharacterState.Code stateCode)
		{
			this._character.transitState(stateCode);
		}

		/// <summary>
		/// Whatever getEntity returns for the attacker is passed to diedByAttack without a null
		/// check.
		/// </summary>
		public void syncCharacterDeath(EntityInfo attackerInfo)
		{
			BaseEntity attacker = MonoSingleton<PlayManager>.instance.getEntity(attackerInfo);
			this._character.diedByAttack(attacker);
		}

		/// <summary>
		/// This overload passes a send interval of 0 to the synchronizer.
		/// </summary>
		public void syncTransform(Vector3 position, float eulerAngleY)
		{
			this._transformSyncher.handleTransform(position, eulerAngleY, 0f);
		}

		public void syncTransform(Vector3 position, float eulerAngleY, float sendInterval)
		{
			this._transformSyncher.handleTransform(position, eulerAngleY, sendInterval);
		}

		public void syncEvade(Vector3 position)
		{
			this._character.cachedCharacterMovement.evade(position);
		}

		/// <summary>
		/// The puller stays an EntityInfo here; it is not resolved before being handed to the skill
		/// component.
		/// </summary>
		public void syncAoePositionsAndPuller(Vector3[] aoePositions, DataCode.Value skillStepCode, EntityInfo puller)
		{
			this._character.cachedCharacterSkill.syncAoePositionsAndPuller(aoePositions, skillStepCode, puller);
		}

		/// <summary>
		/// The resolved target goes to the skill component without a null check; syncComboSkill and
		/// syncActiveSkill do the same.
		/// </summary>
		public void syncSkillTarget(EntityInfo targetInfo)
		{
			BaseEntity target = MonoSingleton<PlayManager>.instance.getEntity(targetInfo);
			this._character.cachedCharacterSkill.syncSkillTarget(target);
		}

		public void syncComboSkill(EntityInfo targetInfo, DataCode.Value skillCode, int comboStep, bool isCounterattack)
		{
			BaseEntity target = MonoSingleton<PlayManager>.instance.getEntity(targetInfo);
			this._character.cachedCharacterSkill.syncComboSkill(target, skillCode, comboStep, isCounterattack);
		}

		public void syncActiveSkill(EntityInfo targetInfo, DataCode.Value skillCode, int skillNumber)
		{
			BaseEntity target = MonoSingleton<PlayManager>.instance.getEntity(targetInfo);
			this._character.cachedCharacterSkill.syncActiveSkill(target, skillCode, skillNumber);
		}

		public void syncCasterBuff(DataCode.Value buffCode, byte skillLevel, ScrollSkillEffect scrollSkillEffect)
		{
			this._character.cachedCharacterSkill.syncCasterBuff(buffCode, skillLevel, scrollSkillEffect);
		}

		/// <summary>
		/// If the castee can't be resolved, the update is dropped.
		/// </summary>
		public void syncCasteeBuff(EntityInfo casteeInfo, DataCode.Value buffCode, int skillLevel, ScrollSkillEffect scrollSkillEffect)
		{
			BaseEntity castee = MonoSingleton<PlayManager>.instance.getEntity(casteeInfo);
			if (castee == null)
			{
				return;
			}
			this._character.cachedCharacterSkill.syncCasteeBuff(castee, buffCode, skillLevel, scrollSkillEffect);
		}

		/// <summary>
		/// The update is dropped if the hittee, the skill template or the step template can't be
		/// found, or if the hittee is dead.
		/// </summary>
		public void syncSkillEffectResult(EntityInfo hitteeInfo, DataCode.Value skillCode, DataCode.Value skillStepCode, EffectResult effectResult, int hitteeHp, int hitteeCp, bool toHost)
		{
			BaseEntity entity = MonoSingleton<PlayManager>.instance.getEntity(hitteeInfo);
			if (entity == null)
			{
				return;
			}
			SkillTemplate template = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance.getTemplate(skillCode);
			if (template == null)
			{
				return;
			}
			SkillStepTemplate skillStepTemplate = BaseDataTable<SkillStepTable, SkillStepTemplate, DataCode.Value>.instance.getTemplate(skillStepCode);
			if (skillStepTemplate == null)
			{
				return;
			}
			if (entity.isDead())
			{
				return;
			}
			// On the host path, the result is reanalyzed through EffectScriptManager and the same
			// values are forwarded through the controller. Nothing is applied locally on this
			// path.
			if (toHost)
			{
				Singleton<EffectScriptManager>.instance.reanalyzeEffectResult(entity, effectResult);
				this._gameSyncRpcController.c2g_syncSkillEffectResult(this._character.entityInfo, hitteeInfo, skillCode, skillStepCode, effectResult, hitteeHp, hitteeCp);
				return;
			}
			// A character hittee that this side doesn't control has its HP and CP overwritten with
			// the sent values, but only when the result is not damage.
			if (entity.isCharacter && !entity.shouldControl() && !effectResult.isDamaged())
			{
				BaseCharacter character = entity as BaseCharacter;
				character.avatarStats.setCurrentHpCp(hitteeHp, hitteeCp);
			}
			this._character.cachedCharacterSkill.syncSkillEffectResult(entity, template, skillStepTemplate, effectResult);
		}

		/// <summary>
		/// Follows the same host-forward or apply-locally split as syncSkillEffectResult, but
		/// without any template lookups.
		/// </summary>
		public void syncBuffEffectResult(EntityInfo targetInfo, string messageDot, EffectResult effectResult, int targetHp, int targetCp, bool toHost)
		{
			BaseEntity entity = MonoSingleton<PlayManager>.instance.getEntity(targetInfo);
			if (entity == null)
			{
				return;
			}
			if (entity.isDead())
			{
				return;
			}
			if (toHost)
			{
				Singleton<EffectScriptManager>.instance.reanalyzeEffectResult(entity, effectResult);
				this._gameSyncRpcController.c2g_syncBuffEffectResult(this._character.entityInfo, targetInfo, messageDot, effectResult, targetHp, targetCp);
				return;
			}
			if (entity.isCharacter && !entity.shouldControl() && !effectResult.isDamaged())
			{
				BaseCharacter baseCharacter = entity as BaseCharacter;
				baseCharacter.avatarStats.setCurrentHpCp(targetHp, targetCp);
			}
			this._character.cachedCharacterSkill.syncBuffEffectResult(entity, messageDot, effectResult);
		}

		/// <summary>
		/// Only the missing-entity check applies here; a dead target still receives the buff act.
		/// </summary>
		public void syncBuffAct(EntityInfo targetInfo, int buffGroupCode, EffectResult effectResult)
		{
			BaseEntity entity = MonoSingleton<PlayManager>.instance.getEntity(targetInfo);
			if (entity == null)
			{
				return;
			}
			this._character.cachedCharacterSkill.syncBuffAct(entity, buffGroupCode, effectResult);
		}

		/// <summary>
		/// Checks run in order: missing, dead, drone, pet. Any match drops the update.
		/// </summary>
		public void syncHpCpDelta(EntityInfo targetInfo, int hpDelta, int cpDelta, bool isByItem, int targetHp, int targetCp, bool toHost)
		{
			BaseEntity entity = MonoSingleton<PlayManager>.instance.getEntity(targetInfo);
			if (entity == null)
			{
				return;
			}
			if (entity.isDead())
			{
				return;
			}
			if (entity.isDrone)
			{
				return;
			}
			if (entity.isPet)
			{
				return;
			}
			// The host path forwards without reanalysis and uses this character's info as the
			// source.
			if (toHost)
			{
				this._gameSyncRpcController.c2g_syncHpCpDelta(this._character.entityInfo, targetInfo, hpDelta, cpDelta, isByItem, targetHp, targetCp);
				return;
			}
			// Unlike the skill and buff results, the HP and CP overwrite here happens whether or
			// not damage was dealt.
			if (entity.isCharacter && !entity.shouldControl())
			{
				BaseCharacter baseCharacter = entity as BaseCharacter;
				baseCharacter.avatarStats.setCurrentHpCp(targetHp, targetCp);
			}
			this._character.cachedCharacterSkill.syncHpCpDelta(entity, hpDelta, cpDelta, isByItem);
		}

		/// <summary>
		/// Applies only to Players: both the isPlayer flag and the cast must succeed, and the item
		/// template must resolve.
		/// </summary>
		public void syncConsumableItemEffect(DataCode.Value itemCode)
		{
			if (!this._character.isPlayer)
			{
				return;
			}
			Player player = this._character as Player;
			if (player == null)
			{
				return;
			}
			ConsumableItemTemplate template = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(itemCode);
			if (template == null)
			{
				return;
			}
			player.cachedPlayerSkill.applyConsumableItemEffect(template);
			// Potions are also applied to the supporter formation, in addition to the player's own
			// skill component.
			if (template.isPotion)
			{
				player.supporterFormation.applyConsumableItemEffect(template);
			}
		}

		/// <summary>
		/// The drag is applied only where this side controls the pullee and the pullee is alive.
		/// The pullee must be a BaseCharacter, because the as-cast result is used without a null
		/// check.
		/// </summary>
		public void syncPullEffect(EntityInfo pullerInfo, EntityInfo pulleeInfo, float pullSpeed, float pullSpace)
		{
			BaseEntity entity = MonoSingleton<PlayManager>.instance.getEntity(pullerInfo);
			if (entity == null)
			{
				return;
			}
			BaseEntity entity2 = MonoSingleton<PlayManager>.instance.getEntity(pulleeInfo);
			if (entity2 == null)
			{
				return;
			}
			if (!entity2.shouldControl())
			{
				return;
			}
			if (entity2.isDead())
			{
				return;
			}
			BaseCharacter baseCharacter = entity2 as BaseCharacter;
			baseCharacter.beDragged(entity, pullSpeed, pullSpace);
		}

		public void syncAoeAggroEffect(int threat)
		{
			this._character.cachedSkill.applyAoeAggro(threat);
		}

		/// <summary>
		/// The release acts on the resolved entity's buff controller, not on this character;
		/// syncReleaseBuff does the same.
		/// </summary>
		public void syncReleaseDebuff(EntityInfo targetInfo)
		{
			BaseEntity entity = MonoSingleton<PlayManager>.instance.getEntity(targetInfo);
			if (entity == null)
			{
				return;
			}
			entity.cachedSkill.buffController.releaseDebuff();
		}

		public void syncReleaseBuff(EntityInfo targetInfo)
		{
			BaseEntity entity = MonoSingleton<PlayManager>.instance.getEntity(targetInfo);
			if (entity == null)
			{
				return;
			}
			entity.cachedSkill.buffController.releaseBuff();
		}

		/// <summary>
		/// A Target revive goes through PlayManager by info. A Supporters revive resolves a Player
		/// and revives its supporters. Any other revive type, or a non-Player target, is ignored.
		/// </summary>
		public void syncReviveEntity(ReviveType reviveType, EntityInfo targetInfo, float hpRate)
		{
			if (reviveType == ReviveType.Target)
			{
				MonoSingleton<PlayManager>.instance.reviveCharacter(targetInfo, hpRate);
				return;
			}
			if (reviveType != ReviveType.Supporters)
			{
				return;
			}
			Player player = MonoSingleton<PlayManager>.instance.getEntity(targetInfo) as Player;
			if (player != null)
			{
				player.reviveSupporters(hpRate);
			}
		}

		private bool canRequest()
		{
			if (!MonoSingleton<PlayManager>.instance.isPlaying)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns EntityInfo.empty for null, which is why most req methods accept a null target.
		/// </summary>
		private EntityInfo getEntityInfo(BaseEntity entity)
		{
			if (entity != null)
			{
				return entity.entityInfo;
			}
			return EntityInfo.empty;
		}

		/// <summary>
		/// True only on non-host instances.
		/// </summary>
		private bool shouldRequest()
		{
			return !this.isHost;
		}

		/// <summary>
		/// Resets to offline defaults: not connected, host, bot, authority and loopback. With these
		/// values, shouldSynchronize returns false until spawned runs.
		/// </summary>
		public void initialize()
		{
			this.isConnected = false;
			this.isHost = true;
			this.isBot = true;
			this.hasAuthority = true;
			this.isLoopback = true;
		}

		/// <summary>
		/// The transform synchronizer is ticked only when connected, not in loopback, and the
		/// synchronizer exists.
		/// </summary>
		public void tick()
		{
			if (!this.isConnected)
			{
				return;
			}
			if (this.isLoopback)
			{
				return;
			}
			if (this._transformSyncher != null)
			{
				this._transformSyncher.tick();
			}
		}

		public void spawned(bool hasAuthority, bool isHost, GameSyncRpcController gameSyncRpcController, bool isBot)
		{
			this.hasAuthority = hasAuthority;
			this.isHost = isHost;
			this.isBot = isBot;
			this.isConnected = true;
			this._gameSyncRpcController = gameSyncRpcController;
			// Loopback starts true and is cleared only when the local player's network component
			// is not in loopback. If this component is the local player's own, the check reads the
			// true value just set.
			this.isLoopback = true;
			if (!MonoSingleton<PlayManager>.instance.localPlayer.cachedCharacterNetwork.isLoopback)
			{
				this.isLoopback = false;
			}
			if (this._character.shouldSynchronizeStateAndTransform())
			{
				this._character.initializeCharacterStates();
				// Picks the transform send interval. The default 0.1 is kept for players outside
				// raids, and 0.12 is used for other characters outside raids. Raids use 0.2, or
				// 0.25 for monsters that are not elite or above. For example, a normal raid
				// monster gets 0.25.
				float dynamicSyncInterval = 0.1f;
				if (MonoSingleton<SceneManager>.instance.isMultiPlayRaid)
				{
					dynamicSyncInterval = 0.2f;
					if (this._character.isMonster)
					{
						// Monsters are cast to Npc and the result is used without a null check.
						Npc npc = this._character as Npc;
						if (!npc.isEliteAbove)
						{
							dynamicSyncInterval = 0.25f;
						}
					}
				}
				else if (!this._character.isPlayer)
				{
					dynamicSyncInterval = 0.12f;
				}
				// An existing synchronizer is reused when spawned runs again, so it is only
				// re-initialized.
				if (this._transformSyncher == null)
				{
					this._transformSyncher = base.gameObject.AddComponent<TransformSynchronizer>();
				}
				this._transformSyncher.initialize(dynamicSyncInterval, hasAuthority, this.isLoopback, gameSyncRpcController);
			}
			if (this._nullEffectResult == null)
			{
				this._nullEffectResult = new EffectResult();
			}
		}

		public void despawned()
		{
		}

		/// <summary>
		/// Host and authority are taken over, while isBot, loopback and the synchronizer are left
		/// unchanged.
		/// </summary>
		public void hostMigrated()
		{
			this.isHost = true;
			this.hasAuthority = true;
		}

		/// <summary>
		/// Always marks the character as a bot; the synchronizer is told only when authority is
		/// granted.
		/// </summary>
		public void aiReplaced(bool hasAuthority)
		{
			this.isBot = true;
			this.hasAuthority = hasAuthority;
			if (!this.hasAuthority)
			{
				return;
			}
			if (this._transformSyncher != null)
			{
				this._transformSyncher.aiReplaced();
			}
		}

		/// <summary>
		/// The synchronizer is active exactly when loopback is off.
		/// </summary>
		public void setLoopback(bool on)
		{
			this.isLoopback = on;
			if (this._transformSyncher != null)
			{
				this._transformSyncher.activate(!on);
			}
		}

		/// <summary>
		/// Summonees defer to their summoner, and that check comes before loopback. So once a
		/// summonee is connected, its own loopback and authority flags don't decide the result.
		/// Otherwise, sync happens only when connected, not in loopback, and holding authority.
		/// </summary>
		public bool shouldSynchronize()
		{
			if (!this.isConnected)
			{
				return false;
			}
			if (this._character.isSummonee)
			{
				return this._character.summoner.shouldSynchronize();
			}
			if (this.isLoopback)
			{
				return false;
			}
			return this.hasAuthority;
		}
	}
}
