/*
 * Fires a character trigger when the component is enabled and, for most target settings, a stop
 * trigger when it is disabled. The target is the character spawned by a linked SpawnAgent, the
 * characters handled by CinemaManager, the local player from PlayManager, or both of the last two,
 * chosen by targetType. On enable a linked agent takes priority, but on disable targetType is
 * checked first, so the two events can reach different characters. A missing singleton or a null
 * character skips the trigger.
 */
using UnityEngine;

namespace Rs2
{
    public class StateTransitAgent : MonoBehaviour
    {
        /// <summary>
        /// Unity stores the chosen member as its integer value, so the explicit numbers keep saved
        /// choices stable if members are reordered.
        /// </summary>
        enum TransitTargetType
        {
            None            = 0,
            SpawnedAll      = 1,
            LocalPlayerOnly = 2,
            SpawnedOnly     = 3,
        }

        [SerializeField] private TransitTargetType  targetType = TransitTargetType.None;
        /// <summary>
        /// When set, OnEnable triggers only this agent's character and ignores targetType.
        /// </summary>
        [SerializeField] private SpawnAgent         targetFromAgent;
        [SerializeField] private CharacterTriggerId triggerId = CharacterTriggerId.none;
        //--------------------------------------------------------------------------------------------------------
        private void OnEnable()
        {
            if (null != targetFromAgent)
            {
                // Null until the SpawnAgent has spawned, so that agent must be enabled before this
                // one for the trigger to reach a character.
                if (null != targetFromAgent.baseCharacter)
                {
                    targetFromAgent.baseCharacter.trigger(triggerId);
                }
            }
            else if (targetType == TransitTargetType.SpawnedAll)
            {
                if (MonoSingleton<CinemaManager>.hasInstance())
                {
                    // SpawnedAll reaches the local player as well, but only when CinemaManager
                    // exists, since the player call sits inside this check.
                    MonoSingleton<CinemaManager>.instance.transitStateAll(triggerId);

                    if (MonoSingleton<PlayManager>.hasInstance())
                    {
                        if (null != MonoSingleton<PlayManager>.instance.localPlayer)
                        {
                            MonoSingleton<PlayManager>.instance.localPlayer.trigger(triggerId);
                        }
                    }
                }
            }
            else if (targetType == TransitTargetType.SpawnedOnly)
            {
                if (MonoSingleton<CinemaManager>.hasInstance())
                {
                    MonoSingleton<CinemaManager>.instance.transitStateAll(triggerId);
                }
            }
            else if (targetType == TransitTargetType.LocalPlayerOnly)
            {
                if (MonoSingleton<PlayManager>.hasInstance())
                {
                    if (null != MonoSingleton<PlayManager>.instance.localPlayer)
                    {
                        MonoSingleton<PlayManager>.instance.localPlayer.trigger(triggerId);
                    }
                }
            }
        }
        //--------------------------------------------------------------------------------------------------------
        private void OnDisable()
        {
            if (MonoSingleton<CinemaManager>.hasInstance() == true)
            {
                // When CinemaManager refuses disabling, neither a transition nor a stop is sent.
                if (MonoSingleton<CinemaManager>.instance.canDisable() == false)
                {
                    return;
                }

                if (targetType == TransitTargetType.SpawnedAll)
                {
                    if (MonoSingleton<CinemaManager>.hasInstance())
                    {
                        // The CinemaManager characters receive the same triggerId again rather
                        // than stop; only the local player receives stop.
                        MonoSingleton<CinemaManager>.instance.transitStateAll(triggerId);

                        if (MonoSingleton<PlayManager>.hasInstance())
                        {
                            if (null != MonoSingleton<PlayManager>.instance.localPlayer)
                            {
                                MonoSingleton<PlayManager>.instance.localPlayer.trigger(CharacterTriggerId.stop);
                            }
                        }
                    }
                }
                else if (targetType == TransitTargetType.LocalPlayerOnly)
                {
                    if (MonoSingleton<PlayManager>.hasInstance())
                    {
                        if (null != MonoSingleton<PlayManager>.instance.localPlayer)
                        {
                            MonoSingleton<PlayManager>.instance.localPlayer.trigger(CharacterTriggerId.stop);
                        }
                    }
                }
                else
                {
                    // None and SpawnedOnly reach this branch, so SpawnedOnly sends nothing to
                    // CinemaManager on disable, and a linked agent is stopped only for these two
                    // types.
                    if (null != targetFromAgent)
                    {
                        if (null != targetFromAgent.baseCharacter)
                        {
                            targetFromAgent.baseCharacter.trigger(CharacterTriggerId.stop);
                        }
                    }
                }
            }
        }
    }
}
