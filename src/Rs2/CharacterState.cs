/*
 * Defines the shared base for every character state and answers, for a BaseCharacter owner,
 * whether it may move, act or be affected by hits and grabs in its current state. Each subclass
 * reports only its state through getCode(). The is* predicates compare that code, and the can* and
 * should* checks combine those predicates with flags read from the owner, its cachedCharacterSkill
 * and SceneManager.instance. The code and the owner flags are re-read on every call, so a result
 * reflects the moment it is asked and nothing is cached between calls.
 */
using UnityEngine;
using Lanroto.Fsm;

namespace Rs2
{
    public abstract class CharacterState : State<BaseCharacter>
    {
        /// <summary>
        /// Values run from 0 in declaration order, for example idle is 2, attack is 11, death is 18
        /// and standBy is 23, so inserting a member anywhere but the end renumbers every member
        /// after it.
        /// </summary>
        public enum Code
        {
            init = 0,
            spawn,
            idle,
            run,
            evade,
            dash,
            knockBack,
            knockDown,
            standUp,
            pause,
            recoil,
            attack,
            counterattack,
            skill,
            grab,
            taken,
            dragged,
            transform,
            death,
            sit,
            sell,
            fishing,
            create,
            standBy,
        }

        /// <summary>
        /// Transition ids of the character state machine: each is the CharacterTriggerId that a
        /// character fires to take that transition (BaseCharacter.trigger).
        /// </summary>
        public enum Id
        {
            Spawn = (int)CharacterTriggerId.spawn,
            Revive = (int)CharacterTriggerId.revive,
            Idle = (int)CharacterTriggerId.stop,
            Run = (int)CharacterTriggerId.run,
            Death = (int)CharacterTriggerId.die,
            Evade = (int)CharacterTriggerId.evade,
            Pause = (int)CharacterTriggerId.pause,
            KnockBack = (int)CharacterTriggerId.knockBack,
            KnockDown = (int)CharacterTriggerId.knockDown,
            Recoil = (int)CharacterTriggerId.recoil,
            Dash = (int)CharacterTriggerId.dash,
            Attack = (int)CharacterTriggerId.attack,
            Skill = (int)CharacterTriggerId.castSkill,
            Grab = (int)CharacterTriggerId.grab,
            Grabbed = (int)CharacterTriggerId.taken,
            Dragged = (int)CharacterTriggerId.dragged,
            Transform = (int)CharacterTriggerId.transform,
            StandBy = (int)CharacterTriggerId.standBy,
            Sit = (int)CharacterTriggerId.sit,
            Sell = (int)CharacterTriggerId.sell,
            Fishing = (int)CharacterTriggerId.fishing,
        }

        /// <summary>
        /// Every is* and can* member below is decided from this value, so a subclass that returns a
        /// different code also changes what all of those checks allow.
        /// </summary>
        public abstract Code getCode();



        /// <summary>
        /// The enter, exit and update hooks do nothing here, so a subclass overrides only the ones
        /// it needs.
        /// </summary>
        public override void onEnter()
        {
        }

        public override void onExit()
        {
        }

        public override void onUpdate()
        {
        }

        /// <summary>
        /// The two grab notifications also do nothing by default; only states that override them
        /// react.
        /// </summary>
        public virtual void sevGrabReleased()
        {
        }

        public virtual void sevGrabThrown()
        {
        }

        public bool isDead()
        {
            return getCode() == Code.death;
        }

        public bool isInitializing()
        {
            return getCode() == Code.init;
        }

        public bool isIdling()
        {
            return getCode() == Code.idle;
        }

        public bool isSpawning()
        {
            return getCode() == Code.spawn;
        }

        /// <summary>
        /// Covers run and dash only; evade is not counted as moving.
        /// </summary>
        public bool isMoving()
        {
            return isRunning() || isDashing();
        }

        public bool isRunning()
        {
            return getCode() == Code.run;
        }

        public bool isEvading()
        {
            return getCode() == Code.evade;
        }

        public bool isDashing()
        {
            return getCode() == Code.dash;
        }

        public bool isKnockingBack()
        {
            return getCode() == Code.knockBack;
        }

        public bool isKnockingDown()
        {
            return getCode() == Code.knockDown;
        }

        public bool isStandingUp()
        {
            return getCode() == Code.standUp;
        }

        /// <summary>
        /// Standing up counts as knocking, so a character stays in this group until it has fully
        /// recovered from a knock-down.
        /// </summary>
        public bool isKnocking()
        {
            return isKnockingBack() || isKnockingDown() || isStandingUp();
        }

        public bool isAttacking()
        {
            return getCode() == Code.attack;
        }

        public bool isCounterattacking()
        {
            return getCode() == Code.counterattack;
        }

        public bool isCastingSkill()
        {
            return getCode() == Code.skill;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the owner's skill component is consulted only while
        /// the state is skill.
        /// </summary>
        public bool isCastingInvincibleSkill()
        {
            return isCastingSkill() && owner.cachedCharacterSkill.isCastingInvincibleSkill();
        }

        public bool isGrabbing()
        {
            return getCode() == Code.grab;
        }

        public bool isTaken()
        {
            return getCode() == Code.taken;
        }

        public bool isDragging()
        {
            return getCode() == Code.dragged;
        }

        public bool isTransforming()
        {
            return getCode() == Code.transform;
        }

        public bool isPausing()
        {
            return getCode() == Code.pause;
        }

        public bool isRecoiling()
        {
            return getCode() == Code.recoil;
        }

        public bool isBlocking()
        {
            return false;
        }

        /// <summary>
        /// True for knockBack, knockDown, standUp and pause.
        /// </summary>
        public bool isUncontrollable()
        {
            return isKnocking() || isPausing();
        }

        public bool isStandingBy()
        {
            return getCode() == Code.standBy;
        }

        public bool isSitting()
        {
            return getCode() == Code.sit;
        }

        public bool isSelling()
        {
            return getCode() == Code.sell;
        }

        public bool isFishing()
        {
            return getCode() == Code.fishing;
        }

        public bool isCreate()
        {
            return getCode() == Code.create;
        }

        /// <summary>
        /// The result is true only for idle, run, dash, sit, sell, fishing and create, and for
        /// attack when the owner is a player; a dead owner always gets false. For example, a
        /// non-player in attack returns false at the second check, while a player in attack passes
        /// every check and returns true. If the owner is dead but taken, it passes the first check
        /// but is stopped by the isTaken check further down.
        /// </summary>
        public bool canMove()
        {
            if (owner.isDead() && !isTaken())
            {
                return false;
            }
            if (!owner.isPlayer && isAttacking())
            {
                return false;
            }
            if (isInitializing())
            {
                return false;
            }
            if (isSpawning())
            {
                return false;
            }
            if (isDead())
            {
                return false;
            }
            if (isCastingSkill())
            {
                return false;
            }
            if (isCounterattacking())
            {
                return false;
            }
            if (isEvading())
            {
                return false;
            }
            if (isKnocking())
            {
                return false;
            }
            if (isPausing())
            {
                return false;
            }
            if (isRecoiling())
            {
                return false;
            }
            if (isGrabbing())
            {
                return false;
            }
            if (isTaken())
            {
                return false;
            }
            if (isDragging())
            {
                return false;
            }
            if (isTransforming())
            {
                return false;
            }
            if (isStandingBy())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same as canMove but also refuses dash, so touch movement is allowed in idle, run, sit,
        /// sell, fishing, create and player attack.
        /// </summary>
        public bool canMoveByTouch()
        {
            return canMove() && !isEvading() && !isDashing();
        }

        /// <summary>
        /// For a living owner, true only in skill, evade, transform and dragged. These are states
        /// in which canMoveByTouch refuses, so the two checks separate moving now from queueing the
        /// move.
        /// </summary>
        public bool canQueueMoveByTouch()
        {
            if (owner.isDead())
            {
                return false;
            }
            return isCastingSkill() || isEvading() || isTransforming() || isDragging();
        }

        /// <summary>
        /// Rotation is allowed in almost every state, including knocks and skills. It is refused
        /// only while pausing or standing by, or when the owner is dead and not held in the taken
        /// state.
        /// </summary>
        public bool canRotate()
        {
            if (owner.isDead() && !isTaken())
            {
                return false;
            }
            if (isPausing())
            {
                return false;
            }
            if (isStandingBy())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// In dash the answer depends on the skill component: a grab dash refuses the attack and
        /// any other dash allows it.
        /// </summary>
        public bool canAttack()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (isIdling() || isRunning() || isAttacking())
            {
                return true;
            }
            if (isDashing())
            {
                return !owner.cachedCharacterSkill.isGrabDashing();
            }
            return false;
        }

        /// <summary>
        /// isMoving brings in both run and dash, so a skill can start from idle, run, dash or
        /// attack.
        /// </summary>
        public bool canCastActiveSkill()
        {
            if (owner.isDead())
            {
                return false;
            }
            return isIdling() || isMoving() || isAttacking();
        }

        /// <summary>
        /// Uses the same states as canQueueMoveByTouch: a skill that cannot start now can be queued
        /// while a skill, evade, transform or drag is running.
        /// </summary>
        public bool canQueueActiveSkill()
        {
            if (owner.isDead())
            {
                return false;
            }
            return isCastingSkill() || isEvading() || isTransforming() || isDragging();
        }

        /// <summary>
        /// Unlike canGrabNow, this ignores the current state apart from grab itself, so it is true
        /// even while, say, knocked down, as long as the owner is alive and the scene is not
        /// multiplayer.
        /// </summary>
        public bool canGrab()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (isGrabbing())
            {
                return false;
            }
            if (SceneManager.instance.isMultiPlay)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Requires idle, run, dash or attack as well, and is always false in a multiplayer scene.
        /// </summary>
        public bool canGrabNow()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (!isIdling() && !isMoving() && !isAttacking() && !isDashing())
            {
                return false;
            }
            if (isGrabbing())
            {
                return false;
            }
            return !SceneManager.instance.isMultiPlay;
        }

        /// <summary>
        /// The owner's dead flag is not checked; the state decides instead. A knocked-down or dead
        /// character can be taken unless transformed, invincible or already taken, and every other
        /// state returns false.
        /// </summary>
        public bool canBeTaken()
        {
            if (owner.isTransformActivated())
            {
                return false;
            }
            if (owner.isInvincible())
            {
                return false;
            }
            if (isTaken())
            {
                return false;
            }
            if (isKnockingDown())
            {
                return true;
            }
            return isDead();
        }

        /// <summary>
        /// Only idle, run and attack can be dragged, and only while the owner is alive.
        /// </summary>
        public bool canBeDragged()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (isIdling() || isRunning())
            {
                return true;
            }
            return isAttacking();
        }

        /// <summary>
        /// Allowed from idle, run, dash or attack, but not while a transform is already active on
        /// the owner.
        /// </summary>
        public bool canTransform()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (owner.isTransformActivated())
            {
                return false;
            }
            if (isIdling() || isMoving())
            {
                return true;
            }
            return isAttacking();
        }

        /// <summary>
        /// Evade is listed as allowed, so a new evade can start while one is still in progress.
        /// </summary>
        public bool canEvade()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (isIdling() || isRunning() || isAttacking())
            {
                return true;
            }
            return isEvading();
        }

        public bool canBlock()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (isIdling() || isRunning())
            {
                return true;
            }
            return isAttacking();
        }

        /// <summary>
        /// Owner gates come first, in order: dead, transform active, invincible, super armor, then
        /// an invincible skill. Only after all of them pass is the state checked: idle, run, attack
        /// and evade can be hurt. For example, a super-armored idle character returns false before
        /// its state is looked at.
        /// </summary>
        public bool canHurt()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (owner.isTransformActivated())
            {
                return false;
            }
            if (owner.isInvincible())
            {
                return false;
            }
            if (owner.isSuperArmor())
            {
                return false;
            }
            if (isCastingInvincibleSkill())
            {
                return false;
            }
            if (isIdling() || isRunning() || isAttacking())
            {
                return true;
            }
            return isEvading();
        }

        /// <summary>
        /// Same owner gates as canHurt without the invincible-skill check, and dragged is added to
        /// the states that can be knocked back.
        /// </summary>
        public bool canKnockBack()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (owner.isTransformActivated())
            {
                return false;
            }
            if (owner.isInvincible())
            {
                return false;
            }
            if (owner.isSuperArmor())
            {
                return false;
            }
            if (isIdling() || isRunning() || isAttacking() || isDragging())
            {
                return true;
            }
            return isEvading();
        }

        /// <summary>
        /// A cinema entity returns true right after the dead and transform checks, skipping the
        /// invincibility, super armor and state checks below. A dead owner can still be knocked
        /// down while taken.
        /// </summary>
        public bool canKnockDown()
        {
            if (owner.isDead() && !isTaken())
            {
                return false;
            }
            if (owner.isTransformActivated())
            {
                return false;
            }
            if (owner.isCinemaEntity)
            {
                return true;
            }
            if (owner.isInvincible())
            {
                return false;
            }
            if (owner.isSuperArmor())
            {
                return false;
            }
            if (isIdling() || isRunning() || isAttacking() || isKnockingBack() || isTaken() || isDragging())
            {
                return true;
            }
            return isEvading();
        }

        /// <summary>
        /// Skill state is decided by the skill component first: an invincible skill refuses, a
        /// pauseable one allows and skips the invincible and super armor checks. Any other skill
        /// falls through, and because skill is not in the final list it ends as false. A pause may
        /// be reapplied while already pausing or knocked.
        /// </summary>
        public bool canPause()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (isCastingSkill())
            {
                if (owner.cachedCharacterSkill.isCastingInvincibleSkill())
                {
                    return false;
                }
                if (owner.cachedCharacterSkill.isCastingPauseableSkill())
                {
                    return true;
                }
            }
            if (owner.isInvincible())
            {
                return false;
            }
            if (owner.isSuperArmor())
            {
                return false;
            }
            if (isIdling() || isRunning() || isAttacking() || isDragging() || isKnocking() || isPausing())
            {
                return true;
            }
            return isEvading();
        }

        /// <summary>
        /// With a living owner, every state allows a recoil except recoil itself, taken and
        /// dragged.
        /// </summary>
        public bool canRecoil()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (isRecoiling())
            {
                return false;
            }
            if (isTaken())
            {
                return false;
            }
            return !isDragging();
        }

        /// <summary>
        /// Hit shake is refused only for a dead owner or while pausing, dragged or grabbing.
        /// </summary>
        public bool canShakeByHit()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (isPausing())
            {
                return false;
            }
            if (isDragging())
            {
                return false;
            }
            if (isGrabbing())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Push back is the strictest hit check: beyond the owner gates it also refuses every
        /// knock, recoil, pause, skill, grab, taken and dragged state.
        /// </summary>
        public bool canPushBack()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (owner.isTransformActivated())
            {
                return false;
            }
            if (owner.isInvincible())
            {
                return false;
            }
            if (owner.isSuperArmor())
            {
                return false;
            }
            if (isKnocking())
            {
                return false;
            }
            if (isRecoiling())
            {
                return false;
            }
            if (isPausing())
            {
                return false;
            }
            if (isCastingSkill())
            {
                return false;
            }
            if (isGrabbing())
            {
                return false;
            }
            if (isTaken())
            {
                return false;
            }
            return !isDragging();
        }

        /// <summary>
        /// Only the skill state accepts a counter, whatever the owner's flags are.
        /// </summary>
        public bool canApplyCounter()
        {
            return isCastingSkill();
        }

        /// <summary>
        /// Idle, run, attack and dragged can be stiffened while the owner is alive.
        /// </summary>
        public bool canStiffen()
        {
            if (owner.isDead())
            {
                return false;
            }
            if (isIdling() || isRunning() || isAttacking())
            {
                return true;
            }
            return isDragging();
        }

        /// <summary>
        /// Starts from canMove and also refuses evade, dash and attack, which leaves idle, run,
        /// sit, sell, fishing and create.
        /// </summary>
        public bool canRetreat()
        {
            if (!canMove())
            {
                return false;
            }
            if (isEvading())
            {
                return false;
            }
            if (isDashing())
            {
                return false;
            }
            return !isAttacking();
        }

        /// <summary>
        /// Only the state is checked here, not the owner's flags. It returns false for spawn,
        /// death, evade, attack, skill, knockDown and transform, and true for every other code,
        /// including knockBack and standUp.
        /// </summary>
        public bool shouldSynchronize()
        {
            if (isSpawning())
            {
                return false;
            }
            if (isDead())
            {
                return false;
            }
            if (isEvading())
            {
                return false;
            }
            if (isAttacking())
            {
                return false;
            }
            if (isCastingSkill())
            {
                return false;
            }
            if (isKnockingDown())
            {
                return false;
            }
            return !isTransforming();
        }
    }
}
