/*
 * Builds the state machine that drives a character. A factory makes one instance of each character
 * state, then wires, for every source state, which event id leads to which target state. Each
 * configure call opens a source state and each chained transit adds one id-to-target entry. Some
 * entries are added only when a multiplayer session is active, so the table depends on the play
 * mode at the moment the machine is created. A separate comparer gives state codes plain equality
 * for hash-based collections.
 */
using System.Collections.Generic;
using Lanroto.Fsm;

namespace Rs2 {
    /// <summary>
    /// A StateMachine specialised for BaseCharacter owners; beyond construction, its behaviour
    /// comes from the base class and the table that create builds.
    /// </summary>
    public class CharacterFsm : StateMachine<BaseCharacter> {
        /// <summary>
        /// Hands the fixed value 200, the owner and the starting state to the base constructor;
        /// create is the path in this code that both constructs the machine and fills its
        /// transition table.
        /// </summary>
        public CharacterFsm(BaseCharacter owner, State<BaseCharacter> initialState)
            : base(200, owner, initialState) {
        }

        /// <summary>
        /// All states are built once, before any wiring, and shared between entries: the idleState
        /// reached from run via Idle is the same object reached from death via Revive. A change to
        /// one instance therefore affects every edge that points at it.
        /// </summary>
        public static CharacterFsm create(BaseCharacter owner) {
            // Short-circuits: with no PlayManager instance, instance is never read and the flag is
            // false, so only the single-play entries are built. The flag is read once, so a later
            // change of mode does not alter the table of a machine already created.
            var isMultiPlaying = MonoSingleton<PlayManager>.hasInstance() && MonoSingleton<PlayManager>.instance.isMultiPlaying;
            var initState = new CharacterInitState();
            // States built with create(owner) get a variant chosen for this owner
            // (CharacterGrabState.create picks one by job, for example), while states built with
            // new are the same type for every owner.
            var spawnState = CharacterSpawnState.create(owner);
            var idleState = CharacterIdleState.create(owner);
            var runState = CharacterRunState.create(owner);
            var deathState = new CharacterDeathState();
            var evadeState = CharacterEvadeState.create(owner);
            var knockBackState = new CharacterKnockBackState();
            var knockDownState = new CharacterKnockDownState();
            var pauseState = new CharacterPauseState();
            var recoilState = new CharacterRecoilState();
            var attackState = CharacterAttackState.create(owner);
            var skillState = CharacterSkillState.create(owner);
            var grabState = CharacterGrabState.create(owner);
            var takenState = new CharacterTakenState();
            var draggedState = new CharacterDraggedState();
            var transformState = CharacterTransformState.create(owner);
            var dashState = new CharacterDashState();
            var standByState = CharacterStandByState.create(owner);
            var sitState = CharacterSitState.create(owner);
            var sellState = CharacterSellState.create(owner);
            var fishingState = CharacterFishingState.create(owner);
            // initState is the starting state, and no transit below targets it, so once the
            // machine leaves init it cannot return there.
            var fsm = new CharacterFsm(owner, initState);

            // From init the character can spawn or go straight to death, stand-by, sit, sell or
            // fishing; the config is kept in a variable so the multiplayer block below can append
            // to the same source state.
            var initConfig = fsm.configure(initState)
                .transit((int)CharacterState.Id.Spawn, spawnState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.StandBy, standByState)
                .transit((int)CharacterState.Id.Sit, sitState)
                .transit((int)CharacterState.Id.Sell, sellState)
                .transit((int)CharacterState.Id.Fishing, fishingState);
            // In multiplayer, init and spawn also map Attack and Skill, so those ids lead directly
            // to the action states without passing through idle.
            if (isMultiPlaying) {
                initConfig
                    .transit((int)CharacterState.Id.Attack, attackState)
                    .transit((int)CharacterState.Id.Skill, skillState);
            }
            // Spawn is entered only from init; it can reach idle, death, stand-by and fishing, but
            // has no Sit or Sell entry.
            var spawnConfig = fsm.configure(spawnState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.StandBy, standByState)
                .transit((int)CharacterState.Id.Fishing, fishingState);
            if (isMultiPlaying) {
                spawnConfig
                    .transit((int)CharacterState.Id.Attack, attackState)
                    .transit((int)CharacterState.Id.Skill, skillState);
            }
            // Idle maps almost every id, including Idle to itself, so a repeated Idle id still has
            // a matching entry. Note that Grab leads to grabState while Grabbed leads to
            // takenState.
            var idleConfig = fsm.configure(idleState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.Run, runState)
                .transit((int)CharacterState.Id.Evade, evadeState)
                .transit((int)CharacterState.Id.KnockBack, knockBackState)
                .transit((int)CharacterState.Id.KnockDown, knockDownState)
                .transit((int)CharacterState.Id.Pause, pauseState)
                .transit((int)CharacterState.Id.Recoil, recoilState)
                .transit((int)CharacterState.Id.Attack, attackState)
                .transit((int)CharacterState.Id.Skill, skillState)
                .transit((int)CharacterState.Id.Grab, grabState)
                .transit((int)CharacterState.Id.Grabbed, takenState)
                .transit((int)CharacterState.Id.Dragged, draggedState)
                .transit((int)CharacterState.Id.Transform, transformState)
                .transit((int)CharacterState.Id.Dash, dashState)
                .transit((int)CharacterState.Id.StandBy, standByState)
                .transit((int)CharacterState.Id.Sit, sitState)
                .transit((int)CharacterState.Id.Sell, sellState)
                .transit((int)CharacterState.Id.Fishing, fishingState);
            // Revive targets idleState wherever it appears; on idle and run it exists only in
            // multiplayer, while death has it in both modes.
            if (isMultiPlaying) {
                idleConfig.transit((int)CharacterState.Id.Revive, idleState);
            }
            // Run mirrors idle, mapping Run to itself and including Fishing and StandBy, but it
            // has no Sit or Sell entry.
            var runConfig = fsm.configure(runState)
                .transit((int)CharacterState.Id.Run, runState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Evade, evadeState)
                .transit((int)CharacterState.Id.KnockBack, knockBackState)
                .transit((int)CharacterState.Id.KnockDown, knockDownState)
                .transit((int)CharacterState.Id.Pause, pauseState)
                .transit((int)CharacterState.Id.Recoil, recoilState)
                .transit((int)CharacterState.Id.Attack, attackState)
                .transit((int)CharacterState.Id.Skill, skillState)
                .transit((int)CharacterState.Id.Grab, grabState)
                .transit((int)CharacterState.Id.Grabbed, takenState)
                .transit((int)CharacterState.Id.Dragged, draggedState)
                .transit((int)CharacterState.Id.Transform, transformState)
                .transit((int)CharacterState.Id.Dash, dashState)
                .transit((int)CharacterState.Id.Fishing, fishingState)
                .transit((int)CharacterState.Id.StandBy, standByState);
            if (isMultiPlaying) {
                runConfig.transit((int)CharacterState.Id.Revive, idleState);
            }
            // Death has only two exits and no multiplayer branch: Revive back to idle and Grabbed
            // into the taken state. Any other id from death, Idle for example, has no entry.
            fsm.configure(deathState)
                .transit((int)CharacterState.Id.Revive, idleState)
                .transit((int)CharacterState.Id.Grabbed, takenState);
            // Evade maps Evade to itself; in single play it has no Attack, Skill, Transform or
            // Dragged entry, and the block below adds these for multiplayer.
            var evadeConfig = fsm.configure(evadeState)
                .transit((int)CharacterState.Id.Evade, evadeState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.KnockBack, knockBackState)
                .transit((int)CharacterState.Id.KnockDown, knockDownState)
                .transit((int)CharacterState.Id.Pause, pauseState)
                .transit((int)CharacterState.Id.StandBy, standByState);
            if (isMultiPlaying) {
                evadeConfig
                    .transit((int)CharacterState.Id.Revive, idleState)
                    .transit((int)CharacterState.Id.Attack, attackState)
                    .transit((int)CharacterState.Id.Skill, skillState)
                    .transit((int)CharacterState.Id.Transform, transformState)
                    .transit((int)CharacterState.Id.Dragged, draggedState);
            }
            // Example: a knocked-back character receiving Attack has no matching entry in single
            // play, but in multiplayer the block below maps it to attackState.
            var knockBackConfig = fsm.configure(knockBackState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Grabbed, takenState)
                .transit((int)CharacterState.Id.Dragged, draggedState)
                .transit((int)CharacterState.Id.KnockDown, knockDownState)
                .transit((int)CharacterState.Id.Pause, pauseState)
                .transit((int)CharacterState.Id.StandBy, standByState);
            if (isMultiPlaying) {
                knockBackConfig
                    .transit((int)CharacterState.Id.Revive, idleState)
                    .transit((int)CharacterState.Id.Transform, transformState)
                    .transit((int)CharacterState.Id.Attack, attackState)
                    .transit((int)CharacterState.Id.Skill, skillState);
            }
            // Knock-down has no KnockBack entry and no self-entry, whereas knock-back can move on
            // to knock-down.
            var knockDownConfig = fsm.configure(knockDownState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.Grabbed, takenState)
                .transit((int)CharacterState.Id.Dragged, draggedState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Pause, pauseState)
                .transit((int)CharacterState.Id.StandBy, standByState);
            if (isMultiPlaying) {
                knockDownConfig
                    .transit((int)CharacterState.Id.Revive, idleState)
                    .transit((int)CharacterState.Id.Attack, attackState)
                    .transit((int)CharacterState.Id.Skill, skillState)
                    .transit((int)CharacterState.Id.Transform, transformState);
            }
            // Pause maps Pause to itself, so a repeated Pause id keeps the same target.
            var pauseConfig = fsm.configure(pauseState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.StandBy, standByState)
                .transit((int)CharacterState.Id.Pause, pauseState);
            if (isMultiPlaying) {
                pauseConfig
                    .transit((int)CharacterState.Id.Revive, idleState)
                    .transit((int)CharacterState.Id.Attack, attackState)
                    .transit((int)CharacterState.Id.Skill, skillState)
                    .transit((int)CharacterState.Id.Transform, transformState);
            }
            // Recoil has the narrowest combat table, with only Death, Idle and StandBy in both
            // modes.
            fsm.configure(recoilState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.StandBy, standByState);
            // Attack maps Attack to itself and reaches most combat states including Dash, but it
            // has no Sit, Sell or Fishing entry; Skill is reachable from attack only in
            // multiplayer.
            var attackConfig = fsm.configure(attackState)
                .transit((int)CharacterState.Id.Attack, attackState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Evade, evadeState)
                .transit((int)CharacterState.Id.Run, runState)
                .transit((int)CharacterState.Id.Pause, pauseState)
                .transit((int)CharacterState.Id.KnockBack, knockBackState)
                .transit((int)CharacterState.Id.KnockDown, knockDownState)
                .transit((int)CharacterState.Id.Grab, grabState)
                .transit((int)CharacterState.Id.Grabbed, takenState)
                .transit((int)CharacterState.Id.Dragged, draggedState)
                .transit((int)CharacterState.Id.Transform, transformState)
                .transit((int)CharacterState.Id.StandBy, standByState)
                .transit((int)CharacterState.Id.Dash, dashState);
            if (isMultiPlaying) {
                attackConfig
                    .transit((int)CharacterState.Id.Revive, idleState)
                    .transit((int)CharacterState.Id.Skill, skillState);
            }
            // In single play skill has no Skill entry of its own; the multiplayer block adds Skill
            // to itself along with Attack and Transform.
            var skillConfig = fsm.configure(skillState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.Grabbed, takenState)
                .transit((int)CharacterState.Id.Dragged, draggedState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Pause, pauseState)
                .transit((int)CharacterState.Id.StandBy, standByState);
            if (isMultiPlaying) {
                skillConfig
                    .transit((int)CharacterState.Id.Revive, idleState)
                    .transit((int)CharacterState.Id.Attack, attackState)
                    .transit((int)CharacterState.Id.Skill, skillState)
                    .transit((int)CharacterState.Id.Transform, transformState);
            }
            // Grab has a single exit, to idle, in both modes.
            fsm.configure(grabState)
                .transit((int)CharacterState.Id.Idle, idleState);
            // The taken state, the target of Grabbed ids, can end in knock-down, idle or death.
            fsm.configure(takenState)
                .transit((int)CharacterState.Id.KnockDown, knockDownState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Death, deathState);
            // Dragged can move on to knock-back, knock-down or taken, as well as idle, pause,
            // death and stand-by.
            fsm.configure(draggedState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Pause, pauseState)
                .transit((int)CharacterState.Id.KnockBack, knockBackState)
                .transit((int)CharacterState.Id.KnockDown, knockDownState)
                .transit((int)CharacterState.Id.Grabbed, takenState)
                .transit((int)CharacterState.Id.StandBy, standByState);
            // In single play, transform maps only Idle and StandBy; Death is among the entries
            // added only for multiplayer.
            var transformConfig = fsm.configure(transformState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.StandBy, standByState);
            if (isMultiPlaying) {
                transformConfig
                    .transit((int)CharacterState.Id.Revive, idleState)
                    .transit((int)CharacterState.Id.Attack, attackState)
                    .transit((int)CharacterState.Id.Skill, skillState)
                    .transit((int)CharacterState.Id.Death, deathState);
            }
            // Dash maps Dash to itself and can go directly to attack, skill or grab without going
            // back through idle.
            var dashConfig = fsm.configure(dashState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Attack, attackState)
                .transit((int)CharacterState.Id.Skill, skillState)
                .transit((int)CharacterState.Id.Grab, grabState)
                .transit((int)CharacterState.Id.Dragged, draggedState)
                .transit((int)CharacterState.Id.Transform, transformState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.StandBy, standByState)
                .transit((int)CharacterState.Id.Dash, dashState);
            if (isMultiPlaying) {
                dashConfig.transit((int)CharacterState.Id.Revive, idleState);
            }
            // Stand-by maps StandBy to itself; Attack and Skill are added only in multiplayer.
            var standByConfig = fsm.configure(standByState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Death, deathState)
                .transit((int)CharacterState.Id.StandBy, standByState);
            if (isMultiPlaying) {
                standByConfig
                    .transit((int)CharacterState.Id.Attack, attackState)
                    .transit((int)CharacterState.Id.Skill, skillState);
            }
            // Sit, sell and fishing form a group with no combat entries, not even Death. Sit leads
            // to idle or run, sell can also go to fishing or sit, and fishing maps Fishing to
            // itself.
            fsm.configure(sitState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Run, runState);
            fsm.configure(sellState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Run, runState)
                .transit((int)CharacterState.Id.Fishing, fishingState)
                .transit((int)CharacterState.Id.Sit, sitState);
            fsm.configure(fishingState)
                .transit((int)CharacterState.Id.Idle, idleState)
                .transit((int)CharacterState.Id.Run, runState)
                .transit((int)CharacterState.Id.Sit, sitState)
                .transit((int)CharacterState.Id.Fishing, fishingState);

            return fsm;
        }
    }

    /// <summary>
    /// Equality comparer for CharacterState.Code that relies on the type's own == operator and hash
    /// code, for collections that take an explicit IEqualityComparer.
    /// </summary>
    public class CharacterStateCodeComparer : IEqualityComparer<CharacterState.Code> {
        public CharacterStateCodeComparer() { }

        /// <summary>
        /// Virtual, so a subclass can change what counts as the same code; GetHashCode must then
        /// change to match.
        /// </summary>
        public virtual bool Equals(CharacterState.Code x, CharacterState.Code y) {
            return x == y;
        }

        public virtual int GetHashCode(CharacterState.Code obj) {
            return obj.GetHashCode();
        }
    }
}
