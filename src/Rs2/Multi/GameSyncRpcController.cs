/*
 * Carries gameplay sync messages between this client and the game server over an sne client
 * session. Each c2g_ method puts its arguments in an object array, narrowing enums and data codes
 * to byte or uint, and hands that array with its own name to the base forward call. Each g2c_
 * receiver widens those wire values back to game types. Most receivers look the entity up in the
 * PlayManager singleton and pass the call to that character's cached network component. The
 * summon, wave-spawn and despawn receivers go instead to the callback given at construction.
 */
using System;
using System.Runtime.CompilerServices;

using UnityEngine;
using Newtonsoft.Json;

using Rs2;
using Rs2.Multi;

namespace Rs2.Multi
{
    /// <summary>
    /// The string given to RpcClassAttribute is the RPC class name attached to this controller,
    /// separate from the C# class name.
    /// </summary>
    [global::sne.RpcClassAttribute("GameSyncRpc")]
    [Beebyte.Obfuscator.Skip]
    public class GameSyncRpcController : global::sne.RpcController
    {
        /// <summary>
        /// Target for the entity lifecycle receivers (summon, wave spawn, despawn); it stays null
        /// until the constructor runs, and if it is null those three receivers throw
        /// NullReferenceException when a message arrives.
        /// </summary>
        GameSyncCallback _callback = null;

        /// <summary>
        /// Joins the controller to session, through which its c2g_ methods are forwarded and its
        /// g2c_ methods are received, and keeps callback for the receivers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameSyncRpcController(global::sne.ClientSession<global::sne.OutputStream, global::sne.InputStream> session, GameSyncCallback callback)
            : base(session)
        {
            // The callback is stored as given with no null check, so a null here only fails later,
            // on the first summon, spawn or despawn message.
            _callback = callback;
        }

        /// <summary>
        /// Every forward method follows the same shape: the rpcName string is the method's own name
        /// and is what identifies the call to base.forward, so renaming a method without changing
        /// its string (or the reverse) puts them out of step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncCharacterState(global::Rs2.EntityInfo entityInfo, global::Rs2.CharacterState.Code stateCode)
        {
            string rpcName = "c2g_syncCharacterState";
            // The enum goes out as a byte and g2c_syncCharacterState casts the byte back, so only
            // state codes in 0 to 255 survive the round trip unchanged.
            base.forward(rpcName, new object[] { entityInfo, (byte)stateCode });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncCharacterDeath(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo attackerInfo)
        {
            string rpcName = "c2g_syncCharacterDeath";
            // Both the dying entity and its attacker are sent; the receiver looks up only the
            // first and passes the attacker info on unresolved.
            base.forward(rpcName, new object[] { entityInfo, attackerInfo });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncTransform(global::Rs2.EntityInfo entityInfo, UnityEngine.Vector3 position, float eulerAngleY)
        {
            string rpcName = "c2g_syncTransform";
            // Only the Y Euler angle is sent, so the synced rotation is yaw only; pitch and roll
            // are not carried.
            base.forward(rpcName, new object[] { entityInfo, position, eulerAngleY });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncTransform2(global::Rs2.EntityInfo entityInfo, UnityEngine.Vector3 position, float eulerAngleY, float sendInterval)
        {
            string rpcName = "c2g_syncTransform2";
            // Same as c2g_syncTransform plus sendInterval, which the receiver passes to the
            // three-argument syncTransform overload instead of the two-argument one.
            base.forward(rpcName, new object[] { entityInfo, position, eulerAngleY, sendInterval });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncEvade(global::Rs2.EntityInfo entityInfo, UnityEngine.Vector3 position)
        {
            string rpcName = "c2g_syncEvade";
            // Sends the evade destination as a full Vector3 with no rotation.
            base.forward(rpcName, new object[] { entityInfo, position });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncSummonEntity(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo summonerEntityInfo, global::Rs2.SummonEntityInfo summonEntityInfo)
        {
            string rpcName = "c2g_syncSummonEntity";
            // Sends three infos, but the matching receiver takes a different set: summoner info,
            // summon info and a uint entity id, with no first entityInfo.
            base.forward(rpcName, new object[] { entityInfo, summonerEntityInfo, summonEntityInfo });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncSpawnWaveEntity(string waveName, int spawnId, global::Rs2.SpawnInfo spawnInfo, UnityEngine.Vector3 spawnPosition, UnityEngine.Quaternion spawnRotation)
        {
            string rpcName = "c2g_syncSpawnWaveEntity";
            // spawnId goes out as an int; the matching receiver takes a uint entityId in first
            // position instead of waveName first.
            base.forward(rpcName, new object[] { waveName, spawnId, spawnInfo, spawnPosition, spawnRotation });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncDespawnEntity(global::Rs2.EntityInfo entityInfo)
        {
            string rpcName = "c2g_syncDespawnEntity";
            // The receiver for this message does no lookup of its own and passes entityInfo
            // straight to the callback.
            base.forward(rpcName, new object[] { entityInfo });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncReviveEntity(global::Rs2.EntityInfo entityInfo, global::Rs2.ReviveType reviveType, global::Rs2.EntityInfo targetInfo, float hpRate)
        {
            string rpcName = "c2g_syncReviveEntity";
            // reviveType is narrowed to byte like the state code, so its enum values must also fit
            // in 0 to 255 for the receiver's cast back to hold.
            base.forward(rpcName, new object[] { entityInfo, (byte)reviveType, targetInfo, hpRate });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncRandomAoePositionsAndPuller(global::Rs2.EntityInfo entityInfo, UnityEngine.Vector3[] aoePositions, global::Rs2.DataCode.Value skillStepCode, global::Rs2.EntityInfo pullerEntityInfo)
        {
            string rpcName = "c2g_syncRandomAoePositionsAndPuller";
            // The Vector3 array is placed as one element of the object array, not spread into it,
            // so the peer gets the whole list as a single argument; skillStepCode goes out as
            // uint.
            base.forward(rpcName, new object[] { entityInfo, aoePositions, (uint)skillStepCode, pullerEntityInfo });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncSkillTarget(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo)
        {
            string rpcName = "c2g_syncSkillTarget";
            // Only the caster and its chosen target are sent, with no skill code.
            base.forward(rpcName, new object[] { entityInfo, targetInfo });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncComboSkill(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo, global::Rs2.DataCode.Value skillCode, int comboStep, bool isCounterattack)
        {
            string rpcName = "c2g_syncComboSkill";
            // comboStep is narrowed from int to byte; in the default unchecked context a value of
            // 300 becomes 44 (300 minus 256), so only 0 to 255 arrive intact.
            base.forward(rpcName, new object[] { entityInfo, targetInfo, (uint)skillCode, (byte)comboStep, isCounterattack });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncActiveSkill(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo, global::Rs2.DataCode.Value skillCode, int skillNumber)
        {
            string rpcName = "c2g_syncActiveSkill";
            // skillNumber gets the same int-to-byte narrowing as comboStep; the receiver passes
            // the byte on without widening it back to int.
            base.forward(rpcName, new object[] { entityInfo, targetInfo, (uint)skillCode, (byte)skillNumber });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncCasterBuff(global::Rs2.EntityInfo entityInfo, global::Rs2.DataCode.Value buffCode, int skillLevel, global::Rs2.ScrollSkillEffect scrollSkillEffect)
        {
            string rpcName = "c2g_syncCasterBuff";
            // buffCode goes out as uint and skillLevel as byte, while the ScrollSkillEffect object
            // is sent as it is.
            base.forward(rpcName, new object[] { entityInfo, (uint)buffCode, (byte)skillLevel, scrollSkillEffect });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncCasteeBuff(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo casteeInfo, global::Rs2.DataCode.Value buffCode, int skillLevel, global::Rs2.ScrollSkillEffect scrollSkillEffect)
        {
            string rpcName = "c2g_syncCasteeBuff";
            // Same payload as c2g_syncCasterBuff with casteeInfo added second, naming the entity
            // that receives the buff.
            base.forward(rpcName, new object[] { entityInfo, casteeInfo, (uint)buffCode, (byte)skillLevel, scrollSkillEffect });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncSkillEffectResult(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo hitteeInfo, global::Rs2.DataCode.Value skillCode, global::Rs2.DataCode.Value skillStepCode, global::Rs2.EffectResult effectResult, int hitteeHp, int hitteeCp)
        {
            string rpcName = "c2g_syncSkillEffectResult";
            // Both codes are narrowed to uint and the hittee's hp and cp go as plain ints; the
            // matching receiver also takes a trailing toHost flag that this method does not send.
            base.forward(rpcName, new object[] { entityInfo, hitteeInfo, (uint)skillCode, (uint)skillStepCode, effectResult, hitteeHp, hitteeCp });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncBuffEffectResult(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo, string messageDot, global::Rs2.EffectResult effectResult, int targetHp, int targetCp)
        {
            string rpcName = "c2g_syncBuffEffectResult";
            // messageDot is sent as a raw string, with no code conversion, in the slot where the
            // skill path sends numeric codes.
            base.forward(rpcName, new object[] { entityInfo, targetInfo, messageDot, effectResult, targetHp, targetCp });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncBuffAct(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo, int buffGroupCode, global::Rs2.EffectResult effectResult)
        {
            string rpcName = "c2g_syncBuffAct";
            // buffGroupCode is already an int and goes out without narrowing, unlike the uint buff
            // codes in the caster and castee buff messages.
            base.forward(rpcName, new object[] { entityInfo, targetInfo, buffGroupCode, effectResult });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncHpCpDelta(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo, int hpDelta, int cpDelta, bool isByItem, int targetHp, int targetCp)
        {
            string rpcName = "c2g_syncHpCpDelta";
            // Both the deltas and the resulting absolute hp and cp are sent, so the receiver can
            // use either; isByItem marks whether the change came from an item.
            base.forward(rpcName, new object[] { entityInfo, targetInfo, hpDelta, cpDelta, isByItem, targetHp, targetCp });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncConsumeableItemEffect(global::Rs2.EntityInfo entityInfo, global::Rs2.DataCode.Value consumableItemCode)
        {
            string rpcName = "c2g_syncConsumeableItemEffect";
            // The item code goes out as uint; the receiver with the matching payload is
            // g2c_syncConsumableItemEffect.
            base.forward(rpcName, new object[] { entityInfo, (uint)consumableItemCode });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncPullEffect(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo pullerInfo, global::Rs2.EntityInfo pulleeInfo, float pullSpeed, float pullSpace)
        {
            string rpcName = "c2g_syncPullEffect";
            // Carries the puller and pullee separately from entityInfo, plus speed and spacing as
            // floats.
            base.forward(rpcName, new object[] { entityInfo, pullerInfo, pulleeInfo, pullSpeed, pullSpace });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncAoeAggroEffect(global::Rs2.EntityInfo entityInfo, global::System.Int32 threat)
        {
            string rpcName = "c2g_syncAoeAggroEffect";
            // threat is an Int32 sent without narrowing.
            base.forward(rpcName, new object[] { entityInfo, threat });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncReleaseDebuff(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo)
        {
            string rpcName = "c2g_syncReleaseDebuff";
            // Debuff and buff release share the same two-info payload and differ only in the rpc
            // name.
            base.forward(rpcName, new object[] { entityInfo, targetInfo });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcForward]
        public void c2g_syncReleaseBuff(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo)
        {
            string rpcName = "c2g_syncReleaseBuff";
            // Sends the same two infos as c2g_syncReleaseDebuff under its own name.
            base.forward(rpcName, new object[] { entityInfo, targetInfo });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncCharacterState(global::Rs2.EntityInfo entityInfo, byte stateCode)
        {
            BaseCharacter priorCharacter;
            // Every lookup receiver follows this pattern: getEntity resolves the info, and the
            // as-cast yields null when the entity is unknown or is not a BaseCharacter, in which
            // case the message is dropped silently with no error.
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // The byte is cast back to CharacterState.Code with no range check, so a byte with
                // no matching member still arrives as an undefined enum value.
                priorCharacter.cachedCharacterNetwork.syncCharacterState((Rs2.CharacterState.Code)stateCode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncCharacterDeath(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo attackerInfo)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // attackerInfo is passed on as an info, not resolved to an entity here, so an
                // attacker that is already gone does not block the death sync.
                priorCharacter.cachedCharacterNetwork.syncCharacterDeath(attackerInfo);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncEvade(global::Rs2.EntityInfo entityInfo, UnityEngine.Vector3 position)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // Only the evading character is resolved; the position is passed on as received.
                priorCharacter.cachedCharacterNetwork.syncEvade(position);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncTransform(global::Rs2.EntityInfo entityInfo, UnityEngine.Vector3 position, float eulerAngleY)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // Calls the two-argument syncTransform overload, the same method name that
                // g2c_syncTransform2 calls with an extra interval.
                priorCharacter.cachedCharacterNetwork.syncTransform(position, eulerAngleY);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncTransform2(global::Rs2.EntityInfo entityInfo, UnityEngine.Vector3 position, float eulerAngleY, float sendInterval)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // Differs from g2c_syncTransform only in passing sendInterval to the
                // three-argument overload.
                priorCharacter.cachedCharacterNetwork.syncTransform(position, eulerAngleY, sendInterval);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncSummonEntity(global::Rs2.EntityInfo summonerEntityInfo, global::Rs2.SummonEntityInfo summonEntityInfo, uint entityId)
        {
            // No PlayManager lookup happens here; the uint is cast to EntityId and handed to the
            // callback with the summoner and summon infos, so the callback decides how the new
            // entity is created.
            _callback.entitySummoned(summonerEntityInfo, summonEntityInfo, (global::Rs2.EntityId)entityId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncSpawnWaveEntity(uint entityId, string waveName, Rs2.SpawnInfo spawnInfo, UnityEngine.Vector3 spawnPosition, UnityEngine.Quaternion spawnRotation)
        {
            // The arguments are passed to the callback in the same order they arrive, entityId
            // first, cast from uint to EntityId.
            _callback.waveEntitySpawned((global::Rs2.EntityId)entityId, waveName, spawnInfo, spawnPosition, spawnRotation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncDespawnEntity(global::Rs2.EntityInfo entityInfo)
        {
            // The despawn goes to the callback even if the entity is unknown locally, so handling
            // a missing entity is left to the callback.
            _callback.entityDespawned(entityInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncReviveEntity(global::Rs2.EntityInfo entityInfo, byte reviveType, global::Rs2.EntityInfo targetInfo, float hpRate)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // reviveType is widened back from byte with no range check; targetInfo and hpRate
                // pass through unchanged.
                priorCharacter.cachedCharacterNetwork.syncReviveEntity((global::Rs2.ReviveType)reviveType, targetInfo, hpRate);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncRandomAoePositionsAndPuller(global::Rs2.EntityInfo entityInfo, UnityEngine.Vector3[] aoePositions, uint skillStepCode, global::Rs2.EntityInfo pullerEntityInfo)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // The code is cast back from uint to DataCode.Value, and the call goes to
                // syncAoePositionsAndPuller, whose name has no Random in it.
                priorCharacter.cachedCharacterNetwork.syncAoePositionsAndPuller(aoePositions, (global::Rs2.DataCode.Value)skillStepCode, pullerEntityInfo);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncSkillTarget(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // Only targetInfo is forwarded; the caster is the character resolved from
                // entityInfo.
                priorCharacter.cachedCharacterNetwork.syncSkillTarget(targetInfo);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncComboSkill(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo, uint skillCode, byte comboStep, bool isCounterattack)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // skillCode is widened back to DataCode.Value while comboStep stays a byte when
                // passed to syncComboSkill.
                priorCharacter.cachedCharacterNetwork.syncComboSkill(targetInfo, (global::Rs2.DataCode.Value)skillCode, comboStep, isCounterattack);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncActiveSkill(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo, uint skillCode, byte skillNumber)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // As with combo skills, the code is cast back from uint and the byte skillNumber
                // is passed as is.
                priorCharacter.cachedCharacterNetwork.syncActiveSkill(targetInfo, (global::Rs2.DataCode.Value)skillCode, skillNumber);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncCasterBuff(global::Rs2.EntityInfo entityInfo, uint buffCode, byte skillLevel, global::Rs2.ScrollSkillEffect scrollSkillEffect)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // buffCode is restored from uint; skillLevel stays the wire byte.
                priorCharacter.cachedCharacterNetwork.syncCasterBuff((global::Rs2.DataCode.Value)buffCode, skillLevel, scrollSkillEffect);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncCasteeBuff(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo casteeInfo, uint buffCode, byte skillLevel, global::Rs2.ScrollSkillEffect scrollSkillEffect)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // casteeInfo is passed unresolved, so only the caster has to exist locally for the
                // buff to sync.
                priorCharacter.cachedCharacterNetwork.syncCasteeBuff(casteeInfo, (global::Rs2.DataCode.Value)buffCode, skillLevel, scrollSkillEffect);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncSkillEffectResult(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo hitteeInfo, uint skillCode, uint skillStepCode, global::Rs2.EffectResult effectResult, int hitteeHp, int hitteeCp, bool toHost)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // Both codes are restored from uint, and toHost, which the forward method never
                // sends, is passed through to the character network.
                priorCharacter.cachedCharacterNetwork.syncSkillEffectResult(hitteeInfo, (global::Rs2.DataCode.Value)skillCode, (global::Rs2.DataCode.Value)skillStepCode, effectResult, hitteeHp, hitteeCp, toHost);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncBuffEffectResult(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo, string messageDot, global::Rs2.EffectResult effectResult, int targetHp, int targetCp, bool toHost)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // Like the skill effect receiver, this one carries the toHost flag and passes
                // messageDot unchanged.
                priorCharacter.cachedCharacterNetwork.syncBuffEffectResult(targetInfo, messageDot, effectResult, targetHp, targetCp, toHost);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncBuffAct(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo, int buffGroupCode, global::Rs2.EffectResult effectResult)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // buffGroupCode stays an int end to end, so no cast happens in either direction.
                priorCharacter.cachedCharacterNetwork.syncBuffAct(targetInfo, buffGroupCode, effectResult);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncHpCpDelta(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo, int hpDelta, int cpDelta, bool isByItem, int targetHp, int targetCp, bool toHost)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // Passes deltas, absolute values, the item flag and toHost in the order they
                // arrive.
                priorCharacter.cachedCharacterNetwork.syncHpCpDelta(targetInfo, hpDelta, cpDelta, isByItem, targetHp, targetCp, toHost);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncConsumableItemEffect(global::Rs2.EntityInfo entityInfo, uint consumableItemCode)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // The item code is cast back from uint to DataCode.Value before it reaches the
                // character network.
                priorCharacter.cachedCharacterNetwork.syncConsumableItemEffect((global::Rs2.DataCode.Value)consumableItemCode);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncPullEffect(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo pullerInfo, global::Rs2.EntityInfo pulleeInfo, float pullSpeed, float pullSpace)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // Puller and pullee are passed as infos; only the entity named by entityInfo is
                // looked up here.
                priorCharacter.cachedCharacterNetwork.syncPullEffect(pullerInfo, pulleeInfo, pullSpeed, pullSpace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncAoeAggroEffect(global::Rs2.EntityInfo entityInfo, global::System.Int32 threat)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // threat arrives and is passed on as an Int32, with no conversion.
                priorCharacter.cachedCharacterNetwork.syncAoeAggroEffect(threat);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncReleaseDebuff(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // Only the entity named by entityInfo has to exist locally; targetInfo is passed
                // on unresolved.
                priorCharacter.cachedCharacterNetwork.syncReleaseDebuff(targetInfo);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [global::sne.RpcReceive]
        private void g2c_syncReleaseBuff(global::Rs2.EntityInfo entityInfo, global::Rs2.EntityInfo targetInfo)
        {
            BaseCharacter priorCharacter;
            priorCharacter = MonoSingleton<PlayManager>.instance.getEntity(entityInfo) as BaseCharacter;
            if (priorCharacter != null)
            {
                // Mirrors g2c_syncReleaseDebuff and differs only in the character network method
                // it calls.
                priorCharacter.cachedCharacterNetwork.syncReleaseBuff(targetInfo);
            }
        }

        /// <summary>
        /// Both static helpers return a fixed value and read no instance or session state.
        /// </summary>
        internal static bool alwaysTrue()
        {
            return true;
        }

        internal static bool alwaysFalse()
        {
            return false;
        }
    }
}
