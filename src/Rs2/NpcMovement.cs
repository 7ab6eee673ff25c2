/*
 * Drives an NPC's movement through its NavMeshAgent on top of the shared character movement logic.
 * Each frame it decides whether the NPC has a direction to follow: either its own agent is moving,
 * or, for a supporter out of combat, its player summoner is moving. It switches the NPC between
 * run and stop states to match. It also records the NPC's normal speed so that a dash from
 * accelerateSpeed is undone by the next stop.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Runtime.CompilerServices;

namespace Rs2
{
    [RequireComponent(typeof(NavMeshAgent))]
    public class NpcMovement : CharacterMovement
    {
        /// <summary>
        /// The speed and rate from the most recent setSpeed call made while not accelerating;
        /// restoreSpeed returns to these.
        /// </summary>
        private float _originalRunSpeed;
        private float _originalSpeedRate;
        /// <summary>
        /// Set by accelerateSpeed and cleared by restoreSpeed, so it is true from a dash until the
        /// next stop.
        /// </summary>
        private bool _isAccelerating;

        public Vector3 agentDestination
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _navMeshAgent.destination; }
        }

        protected Npc npc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _character as Npc; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Vector3 getPreviousWaypointPosition()
        {
            // A supporter takes its waypoint from its summoner's movement; other NPCs return to
            // their AI home position.
            if (npc.isSupporter)
            {
                var owner = npc.summoner as BaseCharacter;
                return owner.cachedCharacterMovement.getPreviousWaypointPosition();
            }
            else
            {
                return npc.cachedNpcAI.homePosition;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void setSpeed(float speed, float rate)
        {
            // Speeds set during a dash are not recorded, so the pre-dash values survive. Example:
            // initSpeed sets 4 with rate 1, accelerateSpeed(1.5) sets 6 with rate 1.5, and stop
            // restores 4 with rate 1.
            if (!_isAccelerating)
            {
                _originalRunSpeed = speed;
                _originalSpeedRate = rate;
            }

            base.setSpeed(speed, rate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void stop()
        {
            base.stop();

            // Every stop also ends any dash.
            restoreSpeed();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool tryGetTargetDirection(ref Vector3 direction)
        {
            if (!npc.shouldControl())
            {
                return false;
            }

            if (!npc.canMove())
            {
                stop();
                return false;
            }

            // Movement of the NPC's own agent counts as a move command. A supporter that can move
            // and is not in combat can also borrow one from a non-dummy player summoner that is
            // moving.
            bool hasMoveCommand = isAgentMoving();

            if (!hasMoveCommand && npc.isSupporter && npc.canMove() && !npc.cachedNpcAI.currentState.isCombating())
            {
                // Without a player summoner this returns early and leaves the running state
                // untouched, unlike the no-command branch below.
                if (npc.summoner == null || !npc.summoner.isPlayer)
                {
                    return false;
                }

                var player = (npc.summoner as Player);
                if (!player.isDummy && player.cachedPlayerMovement.isMoving())
                {
                    hasMoveCommand = true;
                }
            }

            if (!hasMoveCommand)
            {
                if (npc.currentState.isRunning())
                {
                    npc.trigger(CharacterTriggerId.stop);
                }
                return false;
            }

            if (npc.currentState.isIdling())
            {
                npc.trigger(CharacterTriggerId.run);
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool shouldUpdatePosition()
        {
            // Knocked and dragged states are checked first, so they defer to the base check even
            // when the state would otherwise forbid movement.
            var state = npc.currentState;
            if (state.isKnocking())
            {
                return base.shouldUpdatePosition();
            }
            else if (state.isDragging())
            {
                return base.shouldUpdatePosition();
            }
            else if (!state.canMove())
            {
                return false;
            }

            return base.shouldUpdatePosition();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override float getCurrentSpeed()
        {
            // A disabled agent reports zero speed rather than its configured speed.
            if (_navMeshAgent.enabled)
            {
                return _navMeshAgent.speed;
            }
            else
            {
                return 0f;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override int getAvoidancePriority()
        {
            // Static NPCs get 0. Summonees get one more than the base value, and larger sizes get
            // progressively less: for example, a base of 50 gives a Building 47.
            if (npc.isStatic)
            {
                return 0;
            }

            if (npc.isSummonee)
            {
                return base.getAvoidancePriority() + 1;
            }
            
            var npcSize = npc.npcTemplate.npcSize;
            switch (npcSize)
            {
                case NpcSize.Value.Middle:
                    return base.getAvoidancePriority() - 1;
                case NpcSize.Value.Big:
                    return base.getAvoidancePriority() - 2;
                case NpcSize.Value.Building:
                    return base.getAvoidancePriority() - 3;
            }

            return base.getAvoidancePriority();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initSpeed()
        {
            setSpeed(npc.npcTemplate.moveSpeed.speed, npc.npcTemplate.moveSpeed.rate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void accelerateSpeed(float rate)
        {
            _isAccelerating = true;

            // Scales the recorded originals rather than the current speed, so calling
            // accelerateSpeed(2) twice still gives double speed, not quadruple.
            setSpeed(_originalRunSpeed * rate, _originalSpeedRate * rate);

            npc.cachedCharacterFx.playDashEffect();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool moveAgentTo(Vector3 position)
        {
            if (!npc.canMove())
            {
                stop();
                return false;
            }

            // Squared so it can be compared with the squared XZ distance. For example, a stopping
            // distance of 0.5 becomes 0.25, so a target 0.4 away (0.16) stops the NPC instead.
            var stoppingDistance = _navMeshAgent.stoppingDistance * _navMeshAgent.stoppingDistance;

            var distance = Vector.getSqrDistanceXZ(_transform.position, position);
            if (distance > stoppingDistance)
            {
                // The target is adjusted with npc.navigatablePosition before it becomes the
                // destination at run speed. If setting the destination fails, the method returns
                // false without changing state.
                position = npc.navigatablePosition(position, 15f);
                if (!setNavMeshDestination(position, runSpeed))
                {
                    return false;
                }
                if (!npc.currentState.isMoving())
                {
                    npc.trigger(CharacterTriggerId.run);
                }
            }
            else
            {
                stop();
                return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void restoreSpeed()
        {
            // Does nothing unless a dash is active, so a plain stop leaves the speed as it is.
            if (!_isAccelerating)
            {
                return;
            }

            setSpeed(_originalRunSpeed, _originalSpeedRate);

            _isAccelerating = false;
        }
    }
}
