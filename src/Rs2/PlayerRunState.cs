/*
 * Drives a player in the run state with one coroutine chosen on entry: cinematic movement,
 * play-session updates when controlled, or square movement for the local player. The play-session
 * loop either retargets through the radar on a timer while auto-moving or follows the current
 * radar target, then stops or escapes when obstructed. Exit clears the auto target and, on the
 * square, shows the lobby UI that entry hid.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class PlayerRunState : CharacterRunState
    {
        private Player _player;

        public override void onEnter()
        {
            base.onEnter();
            // onExit and the coroutines read _player, so they rely on this cast yielding a Player.
            _player = owner as Player;
            if (_player.isCinemaEntity)
            {
                owner.StartCoroutine(doMoveAgentInCinema());
            }
            else if (MonoSingleton<PlayManager>.hasInstance())
            {
                if (owner.isLocalPlayer())
                    _player.setCameraDistanceToDefault();
                if (_player.shouldControl())
                    owner.StartCoroutine(doUpdatePlayer());
            }
            else if (MonoSingleton<SquareManager>.hasInstance())
            {
                if (_player.isLocalPlayer())
                {
                    owner.StartCoroutine(doMoveAgentOnSquare());
                    if (MonoSingleton<SquareManager>.instance.hideLobbyUI != null)
                        MonoSingleton<SquareManager>.instance.hideLobbyUI();
                }
            }
        }

        public override void onExit()
        {
            base.onExit();
            _player.cachedPlayerMovement.setAutoTarget((BaseEntity) null);
            if (MonoSingleton<SquareManager>.hasInstance() && _player.isLocalPlayer())
            {
                if(MonoSingleton<SquareManager>.instance.showLobbyUI != null)
                    MonoSingleton<SquareManager>.instance.showLobbyUI();
            }
        }

        private IEnumerator doUpdatePlayer()
        {
            // Retarget interval is 0.1 seconds in duals and 1 second otherwise.
            float interval = !MonoSingleton<SceneManager>.instance.isDuals ? 1f : 0.1f;
            // t starts at zero, so the first auto-moving frame retargets at once; with a 1 second
            // interval at 60 fps the next retarget comes about 60 frames later.
            float t = 0.0f;
            while (true)
            {
                // Yielding first means nothing moves until the frame after entry.
                yield return null;
                if (_shouldStop)
                    break;
                if (MonoSingleton<PlayManager>.instance.isFinished)
                    break;
                if (_player.cachedPlayerMovement.isMovingByManual)
                    continue;

                bool isAutoMove = isAutoMoving();
                if (isAutoMove)
                {
                    t -= Time.deltaTime;
                    if (t <= 0f)
                    {
                        t = interval;
                        BaseEntity target = _player.radar.queryTargetToMove(true);
                        if (target != null)
                            _player.radar.selectTarget(target, false);
                        // A null target is passed on too, clearing any previous auto target.
                        _player.cachedPlayerMovement.setAutoTarget(target);
                        _player.cachedPlayerMovement.moveAgentToDestination();
                    }
                }
                else if (_player.radar.hasTarget)
                {
                    _player.cachedPlayerMovement.moveAgentToCurrentTarget();
                }

                float checkDistance = 1f;
                float checkDelay = 3f;
                // Without auto-move the check is strict, 0.01 over 0.1 seconds, and stops the
                // action; auto-move uses 1 over 3 seconds and escapes instead.
                bool stopOnObstruction = !isAutoMove || _player.cachedPlayerMovement.isMovingByManual;
                if (stopOnObstruction)
                {
                    checkDistance = 0.01f;
                    checkDelay = 0.1f;
                }
                if (_checkObstruction.checkObstruction(checkDistance, checkDelay))
                {
                    if (stopOnObstruction)
                        owner.stopAction();
                    else
                        owner.escape();
                }
            }
        }

        private IEnumerator doMoveAgentOnSquare()
        {
            // Skips the entry frame before the first square destination update.
            yield return null;
            while (!_shouldStop)
            {
                _player.cachedPlayerMovement.moveAgentToDestinationOnSquare();
                yield return null;
            }
        }

        private IEnumerator doMoveAgentInCinema()
        {
            yield return null;
            while (!_shouldStop)
            {
                _player.cachedPlayerMovement.moveAgentToCinematic();
                yield return null;
            }
        }

        private bool isAutoMoving()
        {
            // Any player that is not local counts as auto-moving; the local one follows the play
            // manager's flag.
            return !this._player.isLocalPlayer() || MonoSingleton<PlayManager>.instance.isAutoMoving;
        }
    }
}
