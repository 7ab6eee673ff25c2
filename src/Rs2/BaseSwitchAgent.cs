/*
 * Turns something on or off for a set of entities whenever this component is enabled or disabled.
 * The target is either one spawn agent's character or, by target type, the local player and/or the
 * cinema's entities. Subclasses override switchingValue to do the actual change. After each switch
 * the flag flips, so disabling applies the opposite of enabling.
 */
using UnityEngine;

namespace Rs2
{
    public class BaseSwitchAgent : MonoBehaviour
    {
        [SerializeField]
        protected SpawnAgent targetSpawnAgent;
        [SerializeField]
        protected SwitchingTargetType targetType;
        /// <summary>
        /// Value handed to the next switch; it flips after each one.
        /// </summary>
        [SerializeField]
        protected bool applyEnable;


        protected enum SwitchingTargetType
        {
            None,
            All,
            LocalPlayerOnly,
            SpawnedOnly,
        }

        void OnEnable()
        {
            switching();
        }

        void OnDisable() //실행중 적용해야하는 이숀이 있을수도 있으므로 디스에이블 될때도 스위칭
        {
            if (MonoSingleton<CinemaManager>.hasInstance() && MonoSingleton<CinemaManager>.instance.canDisable()) //Canceller with skip까지만 적용되는 경우가 있으니 꺼질 수 있을때만 적용
                switching();
        }

        /// <summary>
        /// With applyEnable true, enabling passes true and leaves it false, then a permitted
        /// disable passes false and restores true.
        /// </summary>
        protected virtual void switching()
        {
            // An assigned spawn agent takes precedence, and targetType is then ignored.
            if (null != targetSpawnAgent)
                switchingValue(targetSpawnAgent.baseCharacter, applyEnable);
            else
            {
                switch (targetType)
                {
                    case SwitchingTargetType.None:
                        break;

                    case SwitchingTargetType.LocalPlayerOnly:
                        switchLocalPlayer();
                        break;

                    case SwitchingTargetType.SpawnedOnly:
                        switchSpawnedEntities();
                        break;

                    // Local player first, then every cinema entity.
                    case SwitchingTargetType.All:
                        switchLocalPlayer();
                        switchSpawnedEntities();
                        break;
                }
            }

            //on off가 동시에 되는 경우는 별로 없으니 둘중하나만
            applyEnable = !applyEnable;
        }
        protected virtual void switchLocalPlayer()
        {
            // Skips silently when there is no play manager or no local player.
            if (!MonoSingleton<PlayManager>.hasInstance())
                return;

            if (null == MonoSingleton<PlayManager>.instance.localPlayer)
                return;

            switchingValue(MonoSingleton<PlayManager>.instance.localPlayer, applyEnable);
        }

        protected void switchSpawnedEntities()
        {
            if (!MonoSingleton<CinemaManager>.hasInstance())
                return;

            var entities = MonoSingleton<CinemaManager>.instance.entities;

            // Passes each entry's Value, not its key.
            foreach (var data in entities)
                switchingValue(data.Value, applyEnable);
        }

        /// <summary>
        /// Does nothing here, so a switch has no effect unless a subclass overrides this.
        /// </summary>
        protected virtual void switchingValue(BaseEntity entity, bool value)
        {
        }
    }
}
