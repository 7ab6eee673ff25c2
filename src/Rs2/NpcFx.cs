/*
 * Plays NPC effects and sounds, each taken from the template entry of the owning character viewed
 * as an Npc. Spawn and despawn effects come from pooled particles placed at the transform
 * position. Dash effects pick one of two named effects at random, and the sound methods pass entry
 * fields to playSound.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class NpcFx : CharacterFx
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NpcFx()
        {
        }

        /// <summary>
        /// The as cast yields null for a non-Npc character, and every member that reads
        /// npc.npcTemplate would then throw.
        /// </summary>
        private Npc npc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _character as Npc;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void setLoopEffets()
        {
            var entry = npc.npcTemplate.entry;
            attachLoopEffects(entry.loopeffect_1, entry.loopeffect_2, entry.loopeffect_3, npc.isForGui);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void playSpawnEffect()
        {
            // Skips the whole spawn effect, sound included, when a main camera exists but is
            // disabled; if there is no camera instance at all, it plays.
            if (MonoSingleton<MainPlayCamera>.hasInstance() &&
                MonoSingleton<MainPlayCamera>.instance.mainCamera.enabled == false)
                return;

            playSound(npc.npcTemplate.entry.spawn_sound);

            SimpleEffectInfo effectInfo = new SimpleEffectInfo(npc.npcTemplate.entry.spawn_effect);
            if (effectInfo.isValid())
            {
                var pos = _transform.position;

                // Nothing plays when no particle pool is registered under the effect name.
                var pool = ObjectPoolManager.getParticlePool(effectInfo.name);
                if (pool != null)
                {
                    var p = pool.acquire<Particle>();
                    p.setPosition(pos);
                    p.setScale(effectInfo.scale);
                    p.play();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void playDespawnEffect()
        {
            SimpleEffectInfo effectInfo = new SimpleEffectInfo(npc.npcTemplate.entry.despawn_effect);
            if (effectInfo.isValid())
            {
                var pos = _transform.position;

                var pool = ObjectPoolManager.getParticlePool(effectInfo.name);
                if (pool != null)
                {
                    var p = pool.acquire<Particle>();
                    p.setPosition(pos);
                    p.setScale(effectInfo.scale);
                    p.play();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void playDashEffect()
        {
            // The integer Range excludes its upper bound, so rand is 1 or 2 and each effect has an
            // even chance.
            int rand = UnityEngine.Random.Range(1, 3);
            playEffectAt(rand == 1 ? "FX_quickdash_1" : "FX_quickdash_2", _transform, .0f, 1f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void playShoutSound(float shoutRate)
        {
            // shoutRate is passed to RandomUtil.isHit, and the shout sound plays only when that
            // returns true.
            if(RandomUtil.isHit(shoutRate))
                playSound(npc.npcTemplate.entry.shout_sound);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void playWoundSound(bool isCritical)
        {
            playSound(npc.npcTemplate.entry.wound_sound);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void playKnockUpSound()
        {
            playSound(npc.npcTemplate.entry.knock_up_sound);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void playKnockStandSound()
        {
            playSound(npc.npcTemplate.entry.knock_stand_sound);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void playDieSound()
        {
            playSound(npc.npcTemplate.entry.die_sound);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void playFootstepSound()
        {
            playSound(npc.npcTemplate.entry.footstep_sound);
        }
    }
}
