/*
 * Runs a character's evade: entry reads direction and step from the movement component, plays
 * animation and effect, stops nav mesh steering and starts doWaitEvade, which calls stopAction
 * once the evade animation has started and then ended. Exit stops that coroutine if it is still
 * running, restores the layer saved on entry, calls evaded, and hides the evade marker for the
 * local player. Both entry and exit report to a running tutorial.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
    public class CharacterEvadeState : CharacterState
    {
        Coroutine _coroutine;

        /// <summary>
        /// Layer the character had on entry; doWaitEvade swaps in the evade layer and onExit puts
        /// this value back, whether the evade ended by itself or was interrupted.
        /// </summary>
        int _originalLayer;

        /// <summary>
        /// Player entity types get the PlayerEvadeState subclass, and every other owner gets the
        /// base evade state.
        /// </summary>
        public static CharacterEvadeState create(BaseCharacter owner)
        {
            if (EntityType.isPlayer(owner.entityType))
            {
                return new PlayerEvadeState();
            }

            return new CharacterEvadeState();
        }

        public override CharacterState.Code getCode()
        {        
            return CharacterState.Code.evade;
        }

        public override void onEnter()
        {
            // Saved before doWaitEvade starts, because StartCoroutine runs the coroutine up to its
            // first yield at once, and that first step changes the layer.
            _originalLayer = owner.gameObject.layer;

            bool isBackStep = owner.cachedCharacterMovement.shouldEvadeBackward;

            int evadeStep = owner.cachedCharacterMovement.evadeStep;

            owner.cachedCharacterAnimation.evade(isBackStep, evadeStep);
            owner.cachedCharacterFx.playEvadeEffect(evadeStep, isBackStep);

            owner.cachedCharacterMovement.stop();
            owner.cachedCharacterMovement.enableNavMeshAgent(false);

            reportStartEvadeStateToTutorial(evadeStep, isBackStep);

            _coroutine = owner.StartCoroutine(doWaitEvade());
        }

        public override void onExit()
        {
            if (owner.isLocalPlayer())
            {
                if (MonoSingleton<PlayManager>.hasInstance())
                {
                    HudController.instance.hideEvadeMarker();
                }
            }

            if( _coroutine != null )
            {
                owner.StopCoroutine(_coroutine);
                _coroutine = null;
            }

            owner.gameObject.layer = _originalLayer;

            // Called on every exit, however the evade ended.
            owner.cachedCharacterMovement.evaded();

            reportEndEvadeStateToTutorial();
        }

        IEnumerator doWaitEvade()
        {
            // The evade layer is kept for the whole evade and reset to the stored layer in onExit.
            owner.gameObject.layer = Layers.evadeLayer;

            //애니메이션을 입력 했는지 확인, 다음 프레임에 애니메이션을
            //시작하는 경우가 있어서 먼저 기다린다.
            yield return null;

            // Two phases: wait until the evade animation reports that it is playing, then until it
            // stops, so the state lasts as long as the animation.
            while (owner.cachedCharacterAnimation.isEvading() == false)
                yield return null;

            while (owner.cachedCharacterAnimation.isEvading() == true)
                yield return null;

            // stopAction is called only while the owner is still in an evading state.
            if (owner.currentState.isEvading())
            {
                owner.stopAction();
            }

            _coroutine = null;
        }

        /// <summary>
        /// A small state machine in retry: 0 checks for the local player, 4 checks for a
        /// TutorialManager instance, and 5 checks that the tutorial is playing. A failed check or
        /// the final report sets 6, and default resets retry to 0, which ends the loop. Example: a
        /// local player with a manager that is playing runs 0, 4, 5 and then default, calling
        /// checkEvadeInputType once.
        /// </summary>
        void reportStartEvadeStateToTutorial(int evadeStep, bool isBackStep)
        {
            int retry = 0;

            do
            {
                switch (retry)
                {
                    case 0:
                    case 1:
                    case 2:
                        {
                            if (owner.isLocalPlayer() == false)
                            {
                                retry = 6;
                                break;
                            }

                            retry = 4;
                        }
                        break;

                    case 4:
                        {
                            if (MonoSingleton<TutorialManager>.hasInstance() == false)
                            {
                                retry = 6;
                                break;
                            }

                            retry = 5;
                        }
                        break;

                    case 5:
                        {
                            if (MonoSingleton<TutorialManager>.instance.isPlaying() == false)
                            {
                                retry = 6;
                                break;
                            }

                            retry = 6;

                            MonoSingleton<TutorialManager>.instance.checkEvadeInputType(evadeStep, isBackStep);
                        }
                        break;

                    default:
                        retry = 0;
                        break;
                }

            } while (retry != 0);
        }

        /// <summary>
        /// The same chain with other codes: 0 checks for the local player, 5 for the manager, and 1
        /// that it is playing before calling endCheckEvadeInputType. Every exit path goes through
        /// 3, which sets 0 and stops the loop.
        /// </summary>
        void reportEndEvadeStateToTutorial()
        {
            int retry = 0;

            do
            {
                switch (retry)
                {
                    case 0:
                    case 2:
                        {
                            if (owner.isLocalPlayer() == false)
                            {
                                retry = 3;
                                break;
                            }

                            retry = 5;
                        }
                        break;

                    case 5:
                        {
                            if (MonoSingleton<TutorialManager>.hasInstance() == false)
                            {
                                retry = 3;
                                break;
                            }

                            retry = 1;
                        }
                        break;

                    case 1:
                        {
                            if (MonoSingleton<TutorialManager>.instance.isPlaying() == false)
                            {
                                retry = 3;
                                break;
                            }

                            retry = 3;

                            MonoSingleton<TutorialManager>.instance.endCheckEvadeInputType();
                        }
                        break;

                    case 3:
                        retry = 0;
                        break;
                }

            } while (retry != 0);
        }
    }
}
