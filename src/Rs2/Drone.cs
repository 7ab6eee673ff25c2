/*
 * A drone NPC takes its stats and level from its summoner, then follows a stand it is attached to
 * by a controller. A per-frame coroutine picks a movement from the AI state: follow the stand,
 * rush at the target, face the target, or return home. initialize must run before attachTo,
 * because attachTo reads droneTemplate to decide whether the loop starts at all. targetDroneStand
 * and isReturned are shared between the movement helpers. The loop's handle lets despawn stop it.
 */
using System.Collections;
using UnityEngine;


namespace Rs2 {
    public class Drone : Npc {
        public DroneStand targetDroneStand { get; private set; }

        /// <summary>
        /// Set true once the drone is within 0.1 units of its stand, where sqrMagnitude is below
        /// 0.01. It is also set true on every frame in fixed-orbit mode, and false while the drone
        /// is still rushing back.
        /// </summary>
        public bool isReturned { get; private set; }

        public DataCode.Value droneCode { get { return droneTemplate.droneCode; } }

        public DroneTemplate droneTemplate { get; private set; }

        private DroneController _droneController;
        /// <summary>
        /// Null when no follow loop is running, so stopFollowDroneStand can tell whether there is
        /// anything to stop.
        /// </summary>
        private Coroutine       _followDroneStandCoroutine;

        public override void spawned() {
            base.spawned();

            if (headMessage != null) {
                headMessage.hide();
            }

            // Position is written directly by the follow routines through setPosition and
            // addPosition, not by character movement.
            cachedCharacterMovement.disableMovement();
        }

        public override void despawned() {
            base.despawned();

            if (summoner != null) {
                // Hands this drone back to the controller given in attachTo.
                _droneController.despawnDrones(this);
            }

            stopFollowDroneStand();
        }

        public override bool isDead() {
            // Unity's overloaded == makes a destroyed drone compare equal to null, so it counts as
            // dead. Otherwise an inactive game object means dead.
            if (this == null) {
                return true;
            }

            return cachedGameObject.activeSelf == false;
        }

        public void initialize(DroneTemplate droneTemplate, BaseEntity summoner) {
            entityCode = (int)droneTemplate.npcCode;

            this.droneTemplate = droneTemplate;

            npcTemplate = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(droneTemplate.npcCode);

            setEntityType(Rs2.EntityType.Value.Drone);

            // Layer depends on entityType, so it has to follow setEntityType.
            setLayer(entityType, summoner);

            _equipments = getDefaultEquipments(npcTemplate);

            base.initialize(entityType, summoner);

            // A fresh AvatarStats receives a copy of the summoner's stats, so the drone holds its
            // own object instead of the summoner's.
            var avatarStats = new Rs2.AvatarStats();
            avatarStats.copyFromAvatarStats(((summoner as BaseCharacter).avatarStats));

            setAvatarStats(avatarStats);

            npcLevel = summoner.getLevel();
        }

        public void attachTo(DroneController controller, DroneStand droneStand) {
            _droneController = controller;
            targetDroneStand = droneStand;

            // With a connection strength of zero or less, no loop starts, and the drone neither
            // moves nor turns on its own.
            if (droneTemplate.connectionStrength > 0.0f) {
                _followDroneStandCoroutine = StartCoroutine(follow());
            }
        }

        public void stopFollowDroneStand() {
            // Clearing the handle after stopping makes any later call return here.
            if (_followDroneStandCoroutine == null) {
                return;
            }

            StopCoroutine(_followDroneStandCoroutine);
            _followDroneStandCoroutine = null;
        }

        public void combatFinished() {
            // Returns early if the drone is dead or already heading home. Otherwise it triggers
            // returnTo, which followAct handles as returnToHome.
            if (_ai.currentState.isDead()) {
                return;
            }

            if (_ai.currentState.isReturningToHome() == true) {
                return;
            }

            _ai.trigger(NpcAiTriggerId.returnTo);
        }

        /// <summary>
        /// For on, standBy is triggered unless the drone is already standing up. For off, stop is
        /// triggered only if it is standing up.
        /// </summary>
        public override void stoodBy(bool on) {
            if (isDead() == true) {
                return;
            }

            if (on == true) {
                if (currentState.isStandingUp() == true) {
                    return;
                }

                trigger(CharacterTriggerId.standBy);
                return;
            }

            if (currentState.isStandingUp() == true) {
                trigger(CharacterTriggerId.stop);
            }
        }

        private void followAct() {
            // Fixed-orbit drones ignore the AI state entirely. In any state not listed below, the
            // drone stays where it is this frame.
            if (droneTemplate.fixedInOrbit) {
                follewDroneStandForever();
                return;
            }

            switch (_ai.currentState.getCode()) {
                case NpcAiState.Code.returnToHome:
                    returnToStand();
                    break;

                case NpcAiState.Code.combat:
                    lookAtTarget();
                    break;

                case NpcAiState.Code.threatened:
                    followTarget();
                    break;

                case NpcAiState.Code.idle:
                    followDroneStand();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Checks run in order. If base says not hostile, the result is false. Breakables are
        /// always hostile. A summoned drone defers to its summoner's view. A summoned target defers
        /// to its summoner's view of this drone. Otherwise only a different entity type counts as
        /// hostile.
        /// </summary>
        public override bool isHostileTo(BaseEntity entity) {
            if (base.isHostileTo(entity) == false) {
                return false;
            }

            if (entity.isBreakable)  {
                return true;
            }

            if (summoner != null) {
                return summoner.isHostileTo(entity);
            }

            if (entity.summoner != null) {
                return entity.summoner.isHostileTo(this);
            }

            // ! 드론 끼리는 서로 타겟 되지 않게.
            return entity.entityType != entityType;
        }

        IEnumerator follow() {
            // Unity's bool conversion ends the loop once the object is destroyed.
            while (this) {
                followAct();

                yield return null;
            }
        }

        void follewDroneStandForever() {
            isReturned = true;

            if (targetDroneStand == null) {
                return;
            }

            // At strength 1 or more the drone snaps to the stand. Below that it closes a fraction
            // of the gap each frame. For example, with strength 0.5, a drone at 0 and a stand at
            // 10 moves to 5, then 7.5, so the speed depends on frame rate.
            if (droneTemplate.connectionStrength >= 1.0f) {
                setPosition(targetDroneStand.cachedTransform.position);
            } else {
                setPosition(Vector3.Lerp(cachedTransform.position, targetDroneStand.cachedTransform.position, droneTemplate.connectionStrength));
            }

            // Drones of the fix look-at type never change rotation here.
            if (droneTemplate.droneLookatType == DroneLootatType.fix) {
                return;
            }

            // With no target the drone copies the stand's rotation. Otherwise it is turned along
            // the direction toward the target.
            if (_ai.currentTarget == null) {
                setRotation(targetDroneStand.cachedTransform.rotation);
                return;
            }

            Vector3 direction = _ai.currentTarget.cachedTransform.position - cachedTransform.position;
            Vector3 normal = direction.normalized;

            setRotation(normal);
        }

        void followDroneStand() {
            if (targetDroneStand == null) {
                return;
            }

            if (droneTemplate.connectionStrength >= 1.0f) {
                setPosition(targetDroneStand.cachedTransform.position);
            } else {
                setPosition(Vector3.Lerp(cachedTransform.position, targetDroneStand.cachedTransform.position, droneTemplate.connectionStrength));
            }

            if (droneTemplate.droneLookatType != DroneLootatType.fix) {
                setRotation(targetDroneStand.cachedTransform.rotation);
            }
        }

        void followTarget() {
            if (_ai.hasAliveTarget() == false) {
                return;
            }

            var targetVector = _ai.currentTarget.cachedTransform.position;
            var deltaVector = (targetVector - cachedTransform.position);
            var direction = deltaVector.normalized;

            // Within 0.1 units the drone snaps onto the target. Otherwise it moves rushSpeed units
            // per second; at 5 and 60 fps that is about 0.083 per frame.
            if (deltaVector.sqrMagnitude < 0.01f) {
                setPosition(targetVector);
            } else {
                addPosition(direction * Time.deltaTime * droneTemplate.rushSpeed);
            }

            if (droneTemplate.droneLookatType == DroneLootatType.fix) {
                return;
            }

            setRotation(direction);
        }

        void lookAtTarget() {
            if (_ai.hasAliveTarget() == false) {
                return;
            }

            Vector3 vector = _ai.currentTarget.cachedTransform.position - cachedTransform.position;
            Vector3 normal = vector.normalized;

            if (droneTemplate.droneLookatType != DroneLootatType.fix) {
                // This sets the rotation directly from the direction, where the other routines
                // call setRotation.
                cachedTransform.rotation = Quaternion.LookRotation(normal);
            }
        }

        void returnToStand() {
            if (targetDroneStand == null) {
                return;
            }

            Vector3 vector = targetDroneStand.cachedTransform.position - cachedTransform.position;
            Vector3 normal = vector.normalized;

            // Same snap distance as followTarget. Reaching it marks the drone as returned.
            if (vector.sqrMagnitude < 0.01f) {
                setPosition(targetDroneStand.cachedTransform.position);
                isReturned = true;
            } else {
                addPosition(normal * Time.deltaTime * droneTemplate.rushSpeed);
                isReturned = false;
            }

            if (droneTemplate.droneLookatType == DroneLootatType.fix) {
                return;
            }

            setRotation(normal);
        }
    }
}
