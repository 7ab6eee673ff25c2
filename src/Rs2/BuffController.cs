/*
 * Manages the buffs carried by one entity. Requests from skills, passives, costumes, equipment
 * options, prefixes, consumables and remote calls all reach applyBuff, which checks eligibility,
 * stores the buff through addBuff, starts it, optionally asks the network layer to synchronize it,
 * and queues an act pass on the main thread. Active buffs are held one per group code in a
 * dictionary, while passive buffs sit in a list that can hold several per group. Removal goes
 * through removeBuff, called after stopping a buff or from the buffStopped callback, and every
 * Buff is built with this controller as its callback argument.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Implements IBuffCallback so that the Buff instances created in newBuff can report back
    /// through buffStopped.
    /// </summary>
    public class BuffController : IBuffCallback
    {
        /// <summary>
        /// The entity whose buffs are tracked here; every eligibility check and owner notification
        /// refers to it.
        /// </summary>
        private BaseEntity _owner;

        /// <summary>
        /// Keyed by buffGroupCode, so at most one active buff exists per group; a Push overlap
        /// overwrites the value under the same key.
        /// </summary>
        private Dictionary<int, Buff> _activeBuffMap = new Dictionary<int, Buff>();
        /// <summary>
        /// Unlike the active map, this list may hold several buffs of one group when their
        /// templates do not use the Overlap type.
        /// </summary>
        private List<Buff> _passiveBuffs = new List<Buff>();

        /// <summary>
        /// Scratch list reused by act: created on first use at the current buff count and cleared
        /// at the end of every pass.
        /// </summary>
        private List<Buff> _actBuffs;
        /// <summary>
        /// Scratch list reused by reset, created lazily and cleared after each reset.
        /// </summary>
        private List<Buff> _resetBuffs;

        public BuffController(BaseEntity owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Returns an enumerator over the live dictionary; adding or removing buffs while a caller
        /// iterates it makes the enumerator throw InvalidOperationException.
        /// </summary>
        public Dictionary<int, Buff>.Enumerator activeBuffs
        {
            get { return _activeBuffMap.GetEnumerator(); }
        }

        public List<Buff>.Enumerator passiveBuffs
        {
            get { return _passiveBuffs.GetEnumerator(); }
        }

        /// <summary>
        /// 스킬 사용으로 인해 자신 또는 대상에게 버프를 적용합니다.
        /// </summary>
        /// <param name="castee">버프를 적용하는 쪽</param>
        /// <param name="skillTemplate"></param>
        /// <param name="skillStepTemplate"></param>
        /// <param name="scrollCount">사용한 스크롤 개수</param>
        public void applyActiveSkillBuffTo(BaseEntity castee, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, int scrollCount = 0)
        {
            // Passed both as canApplyBuff's isActive flag, which then also requires
            // _owner.shouldControl(), and as the synchronize flag for every buff applied here.
            var shouldSynchronize = true;
            ScrollSkillEffect scrollEffect;

            if (!canApplyBuff(shouldSynchronize))
            {
                return;
            }

            // The scroll effect is built only for skills that need scrolls, and one instance is
            // shared by every caster and castee buff of this step.
            if (skillTemplate.isSkillNeedScroll())
            {
                scrollEffect = new ScrollSkillEffect();
                scrollEffect.effectType = skillTemplate.scrollSkillEffectType;
                scrollEffect.usedScrollCount = scrollCount;
                scrollEffect.scrollEffectRate = skillTemplate.scrollSkillEffectRate;
            }
            else
            {
                scrollEffect = null;
            }

            // Caster buffs go to this controller with the owner as caster; castee buffs go to the
            // castee's own controller, still with this owner as caster, and are skipped when the
            // castee has no cachedSkill.
            var skillLevel = skillTemplate.skillLevel;

            // 시전자에게 부여되는 버프
            applyBuffs(_owner, skillStepTemplate.casterBuffs, skillLevel, scrollEffect, shouldSynchronize);

            // 피격자에게 부여되는 버프
            if (castee.cachedSkill != null)
                castee.cachedSkill.buffController.applyBuffs(_owner, skillStepTemplate.casteeBuffs, skillLevel, scrollEffect, shouldSynchronize);
        }

        /// <summary>
        /// 패시브 스킬의 버프를 부여하받습니다.
        /// </summary>
        public void applyPassiveSkillBuffFrom(BaseEntity caster, PassiveSkillTemplate skillTemplate, bool shouldSynchronize = false)
        {
            BuffTemplate buffTemplate;

            // Passive gating uses isActive false, so only the character and alive checks apply,
            // not shouldControl.
            if (!canApplyBuff(false))
            {
                return;
            }

            buffTemplate = skillTemplate.buffTemplate;
            if (buffTemplate == null)
            {
                return;
            }

            // Expedition templates are never applied through this path.
            if (buffTemplate.isExpedition)
            {
                return;
            }

            // Applied with neutral element, no scroll effect and the caller's synchronize flag,
            // which defaults to false.
            applyBuff(caster, buffTemplate, ElementType.neutral, skillTemplate.skillLevel, null, shouldSynchronize);
        }

        /// <summary>
        /// 코스튬의 버프를 부여받습니다.
        /// </summary>
        public void applyCostumeBuffFrom(BaseEntity caster, CostumeTemplate costumeTemplate)
        {
            int skillLevel;

            if (!canApplyBuff(false))
            {
                return;
            }

            // Only characters receive costume buffs; each option buff is applied at level 1 with
            // the owner itself as caster.
            if (_owner.isCharacter)
            {
                skillLevel = 1;
            }
            else
            {
                return;
            }

            applyBuffs(_owner, costumeTemplate.optionBuffs, skillLevel, null);
        }

        /// <summary>
        /// 장비의 아이템 옵션 버프를 부여받습니다.
        /// </summary>
        public void applyEquipOptionBuffFrom(BaseEntity caster, EquipOptionTemplate equipOptionTemplate)
        {
            int skillLevel;

            if (!canApplyBuff(false))
            {
                return;
            }

            if (_owner.isCharacter)
            {
                skillLevel = 1;
            }
            else
            {
                return;
            }

            // A single template at level 1 with the owner as caster; a null template makes
            // applyBuff return without effect.
            applyBuff(_owner, equipOptionTemplate.buff, ElementType.neutral, skillLevel, null);
        }

        /// <summary>
        /// 접두사의 버프를 부여받습니다.
        /// </summary>
        public void applyPrefixBuffFrom(BaseEntity caster, PrefixTemplate prefixTemplate, byte blessedType)
        {
            if (!canApplyBuff(false))
            {
                return;
            }

            if (_owner.isCharacter == false)
            {
                return;
            }

            // A blessedType of 0 selects buffs; any other value, for example 2, selects exBuffs;
            // both are applied at level 1.
            if (blessedType == 0)
            {
                applyBuffs(_owner, prefixTemplate.buffs, 1, null);
            }
            else
            {
                applyBuffs(_owner, prefixTemplate.exBuffs, 1, null);
            }
        }

        /// <summary>
        /// 소비 아이템의 버프를 시전자 또는 대상에게 부여합니다.
        /// </summary>
        /// <param name="caster">시전자</param>
        /// <param name="itemTemplate">아이템 템플릿</param>
        public void applyConsumableItemBuffFrom(BaseEntity caster, ConsumableItemTemplate itemTemplate)
        {
            // Consumable buffs require shouldControl and are synchronized.
            var shouldSynchronize = true;
            int skillLevel;

            if (!canApplyBuff(shouldSynchronize))
            {
                return;
            }

            skillLevel = 1;

            // The given caster is recorded as caster, while the buffs land on this controller's
            // owner.
            applyBuffs(caster, itemTemplate.buffs, skillLevel, null, shouldSynchronize);
        }

        /// <summary>
        /// Applies each template in order through applyExtraBuff; an empty list does nothing.
        /// </summary>
        public void applyExtraBuffs(List<BuffTemplate> buffs)
        {
            int tempCount;
            int i;

            for (i = 0, tempCount = buffs.Count; i < tempCount; i++)
            {
                var buffTemplate = buffs[i];
                applyExtraBuff(buffTemplate);
            }
        }

        /// <summary>
        /// 특별히 스킬과 연관되어있지않으나 자신에게 버프를 적용해야하는 경우 사용합니다. ex) 도트데미지
        /// </summary>
        /// <param name="buffTemplate"></param>
        public void applyExtraBuff(BuffTemplate buffTemplate)
        {
            // Uses the owner as caster, level 1, neutral element and no synchronization.
            applyBuff(_owner, buffTemplate, ElementType.neutral, 1, null);
        }

        /// <summary>
        /// 다른 대상의 버프를 부여합니다.
        /// </summary>
        /// <param name="caster"></param>
        public void applyBuffTo(BaseEntity caster, BaseEntity target, BuffTemplate buffTemplate, ElementType elementType, int skillLevel)
        {
            // Unlike the other entry points, forwards the given element type so that the target's
            // canApplyBuffFrom runs its element check; always synchronized, with this owner as
            // caster.
            target.cachedSkill.buffController.applyBuff(_owner, buffTemplate, elementType, skillLevel, null, true);
        }

        /// <summary>
        /// 대상에과 연관된 버프를 해제합니다.
        /// </summary>
        /// <param name="entity"></param>
        public void unapplyBuffsFrom(BaseEntity entity)
        {
            List<Buff> targetBuffs;

            // Matches are gathered first and removed afterwards, because removeBuff changes the
            // list and dictionary that are being enumerated.
            targetBuffs = new List<Buff>(_passiveBuffs.Count + _activeBuffMap.Count);

            // 패시브 버프 추가
            foreach (var b in _passiveBuffs)
            {
                if (b.caster == entity)
                {
                    targetBuffs.Add(b);
                }
            }

            // 비패시브 버프 추가
            foreach (var kvp in _activeBuffMap)
            {
                var buff = kvp.Value;

                if (buff.caster != entity)
                    continue;

                targetBuffs.Add(buff);
            }

            for (int i = 0, tempCount = targetBuffs.Count; i < tempCount; i++)
            {
                var buff = targetBuffs[i];
                // stop(true) runs before removeBuff; removing a passive buff drops only that
                // entry, not others that share its group code.
                buff.stop(true);
                removeBuff(buff);
            }
        }

        /// <summary>
        /// 자신이 사용한 버프를 해제합니다.
        /// (홤경, 네오 Unit에 실수로 잘못된 버프를 적용시켜줬을 때 버프를 원위치 시키기 위한 용도.)
        /// </summary>
        /// <param name="buffTemplate"></param>
        public void unapplyBuff(BuffTemplate buffTemplate)
        {
            Buff buff;

            // Looks only in the active map and by group code alone, so it removes whichever active
            // buff holds that group whoever cast it; passive buffs are untouched.
            buff = getActiveBuff(buffTemplate.buffGroupCode);

            if (buff == null)
            {
                return;
            }
            buff.stop(true);
            removeBuff(buff);
        }

        /// <summary>
        /// 먼 거리의 버프를 부여합니다.
        /// </summary>
        /// <param name="caster"></param>
        /// <param name="buffCode"></param>
        /// <param name="skillLevel"></param>
        public void applyRemoteBuff(BaseEntity caster, DataCode.Value buffCode, int skillLevel, ScrollSkillEffect scrollSkillEffect)
        {
            BuffTemplate buffTemplate;

            // A skill level of zero or below skips the lookup; remote buffs pass no canApplyBuff
            // gate and are not synchronized.
            if (skillLevel <= 0)
            {
                return;
            }

            buffTemplate = BuffTable.instance.getTemplate(buffCode);
            if (buffTemplate != null)
            {
                applyBuff(caster, buffTemplate, ElementType.neutral, skillLevel, scrollSkillEffect);
            }
        }

        /// <summary>
        /// 먼 거리의 버프를 강제 발현시킵니다.
        /// </summary>
        /// <param name="target"></param>
        /// <param name="buffGroupCode"></param>
        /// <param name="effectResult"></param>
        public void actRemoteBuff(BaseEntity target, int buffGroupCode, EffectResult effectResult)
        {
            Buff buff;

            // Only the passive list is searched, and only the first buff with that group code is
            // forced to act.
            buff = getPassiveBuff(buffGroupCode);
            if (buff == null)
            {
                return;
            }

            buff.forceAct(target, effectResult);
        }

        /// <summary>
        /// 모든 버프를 초기화합니다.
        /// </summary>
        public void reset(bool shouldUnapply = true)
        {
            int buffCount;

            // Returns early when both collections are empty, so the scratch list is never created
            // for an entity without buffs.
            buffCount = _activeBuffMap.Count + _passiveBuffs.Count;
            if (buffCount <= 0)
            {
                return;
            }

            if (_resetBuffs == null)
            {
                _resetBuffs = new List<Buff>(buffCount);
            }

            // 리셋 대상인 버프 추출
            foreach (var kvp in _activeBuffMap)
            {
                _resetBuffs.Add(kvp.Value);
            }
            // Active buffs are collected first and passive buffs after them, so stops run in that
            // order.
            _resetBuffs.AddRange(_passiveBuffs);

            // 버프들 리셋
            for (int i = 0, tempCount = _resetBuffs.Count; i < tempCount; i++)
            {
                var buff = _resetBuffs[i];

                // With shouldUnapply false, buffs are stopped but the owner gets no buffRemoved
                // notice; in either case the collections are cleared directly at the end rather
                // than through removeBuff.
                buff.stop(shouldUnapply);

                if (shouldUnapply)
                {
                    if (buff.isActive)
                    {
                        // Only active buffs trigger buffRemoved, which matches removeBuff, where
                        // passive removals never notify the owner.
                        _owner.buffRemoved(buff);
                    }
                }
            }

            _resetBuffs.Clear();
            _activeBuffMap.Clear();
            _passiveBuffs.Clear();
        }

        /// <summary>
        /// 모든 해제 가능한 디버프 버프를 해제합니다.
        /// </summary>
        public void releaseDebuff()
        {
            releaseBuffOrDebuff(false);
        }

        /// <summary>
        /// 모든 해제 가능한 버프를 해제합니다.
        /// </summary>
        public void releaseBuff()
        {
            releaseBuffOrDebuff(true);
        }

        /// <summary>
        /// 활성화 버프들을 발현시킵니다.
        /// </summary>
        public void act(BuffActType.Value actType, BaseEntity target, EffectResult effectResult = null, BuffTemplate actBuffTemplate = null)
        {
            Dictionary<int, Buff>.Enumerator activeBuffEnumerator;
            KeyValuePair<int, Buff> activeBuffEntry;
            Buff activeBuff;

            List<Buff>.Enumerator passiveBuffEnumerator;
            Buff passiveBuff;

            int i;
            int buffCount;

            // No pass runs unless the owner is under local control and a PlayManager exists whose
            // play has not finished.
            if (!_owner.shouldControl())
            {
                return;
            }

            if (MonoSingleton<PlayManager>.hasInstance() == false)
            {
                return;
            }

            if (MonoSingleton<PlayManager>.instance.isFinished)
            {
                return;
            }

            // Sized from the counts at first use only; later passes reuse the same list.
            if (_actBuffs == null)
            {
                _actBuffs = new List<Buff>(_passiveBuffs.Count + _activeBuffMap.Count);
            }

            // Matching buffs are copied into the scratch list first, so neither collection is
            // being enumerated while each buff acts.
            activeBuffEnumerator = _activeBuffMap.GetEnumerator();
            while (activeBuffEnumerator.MoveNext())
            {
                activeBuffEntry = activeBuffEnumerator.Current;
                activeBuff = activeBuffEntry.Value;

                if (activeBuff.buffTemplate.buffActType != actType)
                {
                    continue;
                }

                _actBuffs.Add(activeBuff);
            }

            passiveBuffEnumerator = _passiveBuffs.GetEnumerator();
            while (passiveBuffEnumerator.MoveNext())
            {
                passiveBuff = passiveBuffEnumerator.Current;

                if (passiveBuff.buffTemplate.buffActType != actType)
                {
                    continue;
                }

                _actBuffs.Add(passiveBuff);
            }

            // Each collected buff acts only if its group is still present when it is reached, so a
            // group emptied by an earlier buff in the same pass is skipped.
            for (i = 0, buffCount = _actBuffs.Count; i < buffCount; i++)
            {
                activeBuff = _actBuffs[i];

                if (!isApplyingBuff(activeBuff.buffTemplate))
                {
                    continue;
                }

                activeBuff.act(actType, target, effectResult, actBuffTemplate);
            }

            _actBuffs.Clear();
        }

        /// <summary>
        /// Checks by group code: active templates look up the map key and other templates scan the
        /// passive list, so an active and a passive buff of one group are kept apart.
        /// </summary>
        public bool isApplyingBuff(BuffTemplate buffTemplate)
        {
            var buffGroupCode = buffTemplate.buffGroupCode;
            Predicate<Buff> buffFindPredicate = (b) => b.buffGroupCode == buffGroupCode;

            if (buffTemplate.isActive)
            {
                return _activeBuffMap.ContainsKey(buffGroupCode);
            }

            return _passiveBuffs.Find(buffFindPredicate) != null;
        }

        /// <summary>
        /// Returns true as soon as any code is found in either collection; an empty list gives
        /// false.
        /// </summary>
        public bool isApplyingBuff(List<int> buffGroupCodes)
        {
            for (int i = 0, tempCount = buffGroupCodes.Count; i < tempCount; i++)
            {
                var groupCode = buffGroupCodes[i];
                Predicate<Buff> buffFindPredicate = (b) => b.buffGroupCode == groupCode;

                if (_activeBuffMap.ContainsKey(groupCode))
                {
                    return true;
                }

                if (_passiveBuffs.Find(buffFindPredicate) != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Applies every template with the same caster, level and scroll effect, always with
        /// neutral element.
        /// </summary>
        private void applyBuffs(BaseEntity caster, List<BuffTemplate> buffs, int skillLevel, ScrollSkillEffect scrollEffect, bool shouldSynchonize = false)
        {
            int tempCount;
            int i;

            for (i = 0, tempCount = buffs.Count; i < tempCount; i++)
            {
                var buffTemplate = buffs[i];
                applyBuff(caster, buffTemplate, ElementType.neutral, skillLevel, scrollEffect, shouldSynchonize);
            }
        }

        private void applyBuff(BaseEntity caster, BuffTemplate buffTemplate, ElementType elementType, int skillLevel, ScrollSkillEffect scrollSkillEffect, bool shouldSynchonize = false)
        {
            // The anonymous object holds caster, template and this controller for the deferred
            // lambda below.
            var structCapture = new
            {
                caster = caster,
                buffTemplate = buffTemplate,
                _this = this,
            };
            Buff buff;

            if (structCapture.buffTemplate == null)
            {
                return;
            }

            // Rejects dead casters, hostility mismatches, invincible targets of debuffs and
            // element mismatches before anything is stored.
            if (!canApplyBuffFrom(structCapture.caster, structCapture.buffTemplate, elementType))
            {
                return;
            }

            // A null result covers a failed rate roll, a non-Push duplicate active group, a
            // template that is neither active nor passive, and a passive Overlap merged into an
            // existing buff; in each case nothing is started, synchronized or acted.
            buff = addBuff(structCapture.caster, structCapture.buffTemplate, skillLevel);
            if (buff == null)
            {
                return;
            }

            if (scrollSkillEffect != null)
            {
                // Set before start so the buff begins with the scroll effect already in place.
                buff.setScrollSkillEffect(scrollSkillEffect);
            }

            buff.start();

            // 버프 동기화가 필요한 경우
            if (shouldSynchonize)
            {
                // Synchronization needs both the caller's flag and the caster's own
                // shouldSynchronize.
                if (structCapture.caster.shouldSynchronize())
                {
                    // 캐릭터는 변신버프의 경우 _owner 로 받을 수 있으니 다시 캡쳐
                    if (structCapture.caster == _owner)
                    {
                        // The owner is the caster here, so the caster variant is requested on the
                        // owner's network component.
                        BaseCharacter ownerBaseCharacter = _owner as BaseCharacter;
                        ownerBaseCharacter.cachedCharacterNetwork.reqSyncCasterBuff(structCapture.buffTemplate, skillLevel, scrollSkillEffect);
                    }
                    else
                    {
                        // For another caster, that caster's network component asks to sync this
                        // owner as the castee.
                        var caseteeBaseCharacter = structCapture.caster as BaseCharacter;
                        caseteeBaseCharacter.cachedCharacterNetwork.reqSyncCasteeBuff(_owner, structCapture.buffTemplate, skillLevel, scrollSkillEffect);
                    }
                }
            }

            // The act pass is queued through MainThreadManager.Run; when it runs, it re-checks
            // that owner and caster still exist and are alive, then acts Buff-type buffs with the
            // caster as target and this template as actBuffTemplate.
            MainThreadManager.Run(() =>
            {
                if (_owner == null)
                {
                    return;
                }

                if (_owner.isDead())
                {
                    return;
                }

                if (structCapture.caster == null)
                {
                    return;
                }

                if (structCapture.caster.isDead())
                {
                    return;
                }

                structCapture._this.act(BuffActType.Value.Buff, structCapture.caster, null, structCapture.buffTemplate);
            });
        }

        /// <summary>
        /// 특정 버프들을 해제합니다.
        /// </summary>
        /// <param name="isBuff">버프를 해제할 경우는 true, 디버프를 해제할 경우는 false. 버프만 isBuffUnreleasable로 걸러짐.</param>
        private void releaseBuffOrDebuff(bool isBuff)
        {
            List<Buff> buffList;
            Dictionary<int, Buff>.Enumerator enumerator;
            Buff buff;
            KeyValuePair<int, Buff> entry;
            int i;
            int releaseBuffCount;
            Buff releaseBuff;

            // A dead owner keeps all its buffs here.
            if (_owner.isDead())
            {
                return;
            }

            // Only active buffs are considered; passive buffs are never released by this method.
            buffList = new List<Buff>(_activeBuffMap.Count);

            // 리스트 선정
            enumerator = _activeBuffMap.GetEnumerator();
            while (enumerator.MoveNext())
            {
                entry = enumerator.Current;
                buff = entry.Value;

                // Example: a releasable buff is collected when isBuff is true; one marked
                // isBuffUnreleasable is kept; with isBuff false any buff flagged isDebuff is
                // collected.
                if (isBuff)
                {
                    // 버프인 경우 
                    if (buff.isBuff == false)
                        continue;

                    if (buff.isBuffUnreleasable)
                        continue;
                }
                else
                {
                    // 디버프인 경우
                    if (buff.isDebuff == false)
                        continue;
                }

                buffList.Add(buff);
            }

            // Each selected buff is stopped and then removed from the map, with buffRemoved sent
            // to the owner.
            i = 0;
            releaseBuffCount = buffList.Count;
            while (i < releaseBuffCount)
            {
                releaseBuff = buffList[i];

                releaseBuff.stop(true);
                removeBuff(releaseBuff);

                i += 1;
            }
        }

        /// <summary>
        /// Returns the newly created buff, or null when nothing new was created.
        /// </summary>
        private Buff addBuff(BaseEntity caster, BuffTemplate buffTemplate, int skillLevel)
        {
            Buff buff = null;
            int buffGroupCode;
            Buff activeBuff;
            Buff passiveBuff;
            bool isOverlapped;

            buffGroupCode = buffTemplate.buffGroupCode;

            if (buffTemplate.isActive)
            {
                activeBuff = getActiveBuff(buffGroupCode);

                if (activeBuff != null)
                {
                    // A non-Push duplicate keeps the existing active buff untouched.
                    if (buffTemplate.overlapType != BuffOverlapType.Value.Push)
                    {
                        return buff;
                    }

                    // The rate roll happens before anything is replaced, so a failed roll leaves
                    // the existing buff in place.
                    if (canApplyActiveBuff(buffTemplate, skillLevel) == false)
                    {
                        return null;
                    }

                    // The new buff is created, the old one stopped, the map slot overwritten, and
                    // the owner told of an overlap rather than an addition.
                    buff = newBuff(caster, buffTemplate, skillLevel);
                    activeBuff.stop(true);
                    _activeBuffMap[buffGroupCode] = buff;
                    _owner.buffOverapped(buff);
                    return buff;
                }

                if (canApplyActiveBuff(buffTemplate, skillLevel) == false)
                {
                    return null;
                }

                buff = newBuff(caster, buffTemplate, skillLevel);
                _activeBuffMap.Add(buffGroupCode, buff);
                _owner.buffAdded(buff);

                return buff;
            }

            // A template flagged neither active nor passive creates nothing.
            if (buffTemplate.isPassive == false)
            {
                return buff;
            }

            isOverlapped = false;

            // Example: applying an Overlap passive of group 7 twice leaves one entry, merged
            // through overlapPassiveBuff; any other overlap type appends a second entry.
            if (buffTemplate.overlapType == BuffOverlapType.Value.Overlap)
            {
                passiveBuff = getPassiveBuff(buffGroupCode);
                if (passiveBuff != null)
                {
                    passiveBuff.overlapPassiveBuff(buffTemplate, skillLevel, caster);
                    isOverlapped = true;
                }
            }

            if (isOverlapped == false)
            {
                buff = newBuff(caster, buffTemplate, skillLevel);
                _passiveBuffs.Add(buff);
            }

            return buff;
        }

        private void removeBuff(Buff buff)
        {
            var structCapture = new
            {
                buff = buff,
            };

            // Without an owner nothing is removed from either collection.
            if (_owner == null)
            {
                return;
            }

            if (structCapture.buff.isActive)
            {
                // Active removal drops the group key; passive removal drops only this entry, so
                // duplicates added without Overlap stay.
                _activeBuffMap.Remove(structCapture.buff.buffGroupCode);
                _owner.buffRemoved(structCapture.buff);
            }
            else
            {
                _passiveBuffs.Remove(structCapture.buff);
            }
        }

        /// <summary>
        /// Passes this controller as the callback argument of every new Buff.
        /// </summary>
        private Buff newBuff(BaseEntity caster, BuffTemplate buffTemplate, int skillLevel)
        {
            return new Buff(_owner, caster, buffTemplate, skillLevel, this);
        }

        /// <summary>
        /// Once with Always act type always passes; Once otherwise and Keep with Always roll
        /// against getActRate(skillLevel); Keep with another act type, and any other apply type,
        /// pass without a roll.
        /// </summary>
        private bool canApplyActiveBuff(BuffTemplate buffTemplate, int skillLevel)
        {
            float actRate;

            switch (buffTemplate.effectApplyType)
            {
                case EffectApplyType.Value.Once:
                    if (buffTemplate.buffActType == BuffActType.Value.Always)
                    {
                        return true;
                    }

                    actRate = buffTemplate.getActRate(skillLevel);
                    if (RandomUtil.isHit(actRate) == false)
                    {
                        return false;
                    }
                    break;
                case EffectApplyType.Value.Keep:
                    if (buffTemplate.buffActType == BuffActType.Value.Always)
                    {
                        actRate = buffTemplate.getActRate(skillLevel);
                        if (RandomUtil.isHit(actRate) == false)
                        {
                            return false;
                        }
                    }
                    break;
            }

            return true;
        }

        private Buff getActiveBuff(int buffGroupCode)
        {
            Buff buff = null;

            // TryGetValue leaves the out value null when the group is absent, so a missing group
            // yields null.
            _activeBuffMap.TryGetValue(buffGroupCode, out buff);

            return buff;
        }

        private Buff getPassiveBuff(int buffGroupCode)
        {
            var structCapture = new
            {
                buffGroupCode = buffGroupCode,
            };

            // Returns the first passive buff of that group, or null when none exists.
            return _passiveBuffs.Find((b) => b.buffGroupCode == structCapture.buffGroupCode);
        }

        /// <summary>
        /// Debuffs need a hostile caster and a target that is not invincible; other buffs need a
        /// non-hostile caster.
        /// </summary>
        private bool canApplyBuffFrom(BaseEntity caster, BuffTemplate buffTemplate, ElementType elementType)
        {
            bool isDebuff;
            bool isHostile;

            if (caster.isDead())
            {
                return false;
            }

            isDebuff = buffTemplate.isDebuff;
            isHostile = caster.isHostileTo(_owner);

            if (isDebuff)
            {
                if (!isHostile)
                {
                    return false;
                }

                if (_owner.isInvincible())
                {
                    return false;
                }
            }
            else
            {
                if (isHostile)
                {
                    return false;
                }
            }

            // Example: a neutral element always passes; a player owner accepts only
            // ElementType.none; another owner accepts only its own elementType.
            if (elementType == ElementType.neutral)
            {
                return true;
            }

            if (_owner.isPlayer)
            {
                return elementType == ElementType.none;
            }

            return _owner.elementType == elementType;
        }

        /// <summary>
        /// 버프 적용이 가능한 지
        /// </summary>
        /// <param name="isActive">활성버프인 지 여부</param>
        /// <returns>버프 적용이 가능한 지</returns>
        private bool canApplyBuff(bool isActive)
        {
            // The isActive flag only decides whether shouldControl is also required;
            // non-characters and dead owners are always refused.
            if (_owner.isCharacter == false)
            {
                return false;
            }

            if (_owner.isDead())
            {
                return false;
            }

            // 회복, 상태이상 등 유저 행동이 필요한 경우는 조건 체크
            if (isActive)
            {
                return _owner.shouldControl();
            }
            else
            {
                // 패시브의 경우 유저의 행동이 필요없기때문에(조건으로 나갈 시에 뱀파. 트랩. 현자의돌.. 등 판별이 불가능해짐) 바로 리턴.
                return true;
            }
        }

        private bool canApplyBuffEffect()
        {
            // 버프효과 발현 조건은 지형지물인 트랩, 마벨의 분신에서 rpcid 의 소유 차이에 의해 조건을 통과하지 못해 사용하지 않음
            return _owner.shouldControl();
        }

        /// <summary>
        /// Removes the buff from its collection without stopping it again.
        /// </summary>
        public void buffStopped(Buff buff)
        {
            removeBuff(buff);
        }
    }
}
