/*
 * Drives the in-battle guild war HUD, which has a boss portrait, one supporter portrait per slot,
 * and a matching array of tag portraits for the supporters waiting to swap in. The supporters and
 * nextSupporters arrays share slot indices, so slot i of one pairs with slot i of the other. A tag
 * runs in stages. First the slot's supporter countdown runs. If a next supporter exists, the tag
 * portrait animation plays after it. Last, the slot's skill button flashes and the caller's
 * callback fires.
 */
using UnityEngine;
using System;
using Rs2.Protocol;

namespace Rs2
{
    [Serializable]
    public class GUIGuildTotalWarPlay
    {
        public GuildTotalWarTargetPortrait          bossPortrait;
        public GuildTotalWarSupporterPortrait[]     supporters;
        public GuildTotalWarTagSupporterPortrait[]  nextSupporters;
        
        public Animation    bossPhaseAnimation;
        public UISprite     bossSprite;
        
        /// <summary>
        /// Only the supporter portraits are initialized here. Tag portraits are prepared each time
        /// they are used, by showTagPortrait.
        /// </summary>
        public void initialize()
        {
            int index;
            int supportersCount = supporters.Length;
            
            for (index = 0; index < supportersCount; ++index)
                supporters[index].initialize();
        }
        
        public void showGUI(bool on)
        {
            int								index;
            int								supportersCount = supporters.Length;
            GuildTotalWarSupporterPortrait	supporter;
            
            for (index = 0; index < supportersCount; ++index)
            {
                supporter = supporters[index];
                
                supporter.setActive(on);
            }
        }
        
        public void updateDamage(UInt64 damage)
        {
            bossPortrait.updateDamage(damage);
        }
        
        /// <summary>
        /// A null nextSupporterInfo means no one can swap in. The countdown still runs and the
        /// callback still fires when it ends, but no tag portrait is shown or animated.
        /// </summary>
        public void startTagCountdown(int slotIndex, TeamSupporterInfo nextSupporterInfo, Action callback)
        {
            bool						canTag = nextSupporterInfo != null;
            
            GuildTotalWarSupporterPortrait	supporterPortrait = supporters[slotIndex];
            
            // The closures capture canTag, so the choice made here decides which completion path
            // runs when the countdown finishes.
            supporterPortrait.startTagCountdown(canTag, () => {
                if (canTag)
                {
                    GuildTotalWarTagSupporterPortrait	tagPortrait = nextSupporters[slotIndex];
                    
                    tagPortrait.startTagPlay(() => {
                        supporterPortrait.skillButton.flash();
                        callback();
                    });
                }
                else
                    callback();
            });

            // The tag portrait for the same slot is filled with the incoming supporter's data and
            // made visible.
            if ( canTag )
                nextSupporters[slotIndex].showTagPortrait(nextSupporterInfo);
        }
        
        /// <summary>
        /// Finds the slot whose npc is the same reference as character and stops only the first
        /// match. If no slot holds that character, nothing changes. Stopping the tag play also
        /// skips the tag animation's pending callback.
        /// </summary>
        public void stopTagCountdown(BaseCharacter character)
        {
            int								index;
            int								supportersCount = supporters.Length;
            GuildTotalWarSupporterPortrait	supporter;
            GuildTotalWarTagSupporterPortrait	nextSupporter;
            
            for (index = 0; index < supportersCount; ++index)
            {
                supporter = supporters[index];
                
                if ( supporter.npc == character )
                {
                    supporter.stopTagCountdown();
                    supporter.skillButton.flash();

                    nextSupporter = nextSupporters[index];
                    nextSupporter.stopTagPlay();
                    break;
                }
            }
        }
        
        /// <summary>
        /// Resets every slot without flashing any skill button. nextSupporters must be at least as
        /// long as supporters, or the indexing fails.
        /// </summary>
        public void stopAllTagCountdown()
        {
            int								index;
            int								supportersCount = supporters.Length;
            GuildTotalWarSupporterPortrait	supporter;
            GuildTotalWarTagSupporterPortrait	nextSupporter;
            
            for (index = 0; index < supportersCount; ++index)
            {
                supporter = supporters[index];
                nextSupporter = nextSupporters[index];
                supporter.stopTagCountdown();
                nextSupporter.stopTagPlay();
            }
        }
    }
}
