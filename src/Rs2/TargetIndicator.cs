/*
 * Draws direction arrows on the GUI camera for registered entities that are off screen, and a
 * signpost sprite that points along the navmesh path from the local player to a waypoint.
 * addEntity and removeEntity bind each entity to a pooled UITargetArrow whose sprite comes from
 * the entity's TargetType. setLocalPlayer starts a per-frame coroutine that places every arrow on
 * the screen edge, on the line from the player to the target. showSignpost runs a separate
 * coroutine, and adding an enemy stops it. In total-war scenes the object deactivates itself, and
 * every public entry point returns early while it is inactive.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AI;

namespace Rs2
{
    public class TargetIndicator : MonoSingleton<TargetIndicator>
    {
        /// <summary>
        /// Indexed by (int)TargetType, so it needs an element, in enum order, for Enemy, Ally and
        /// Monster.
        /// </summary>
        public ArrowInfo[] arrows;
        /// <summary>
        /// Must carry a UI2DSprite, which showSignpost(bool) looks up on every call.
        /// </summary>
        public Transform signpost;

        public UIAtlas _atlas;
        public int widgetDepth;
        public Vector2 arrowSize;
        /// <summary>
        /// Margin in pixels around the GUI camera rect; a target inside this widened rect counts as
        /// on screen, and its arrow sprite is hidden.
        /// </summary>
        public float screenOffset;

        /// <summary>
        /// Live arrows keyed by entity; Dictionary.Add rejects duplicate keys, so an entity can
        /// only be added again after removeEntity.
        /// </summary>
        Dictionary<BaseEntity, UITargetArrow> _arrows = new Dictionary<BaseEntity, UITargetArrow>();
        /// <summary>
        /// Counts created arrows for naming only; reusing a pooled arrow does not change it.
        /// </summary>
        int _arrowCount;
        /// <summary>
        /// Arrows detached by removeEntity, reused last-in first-out by getOrCreateArrow.
        /// </summary>
        List<UITargetArrow> _unusedArrows = new List<UITargetArrow>();
        Camera _guiCamera;
        Camera _mainCamera;
        Transform _transform;
        Player _localPlayer;
        Coroutine _signpostCoroutine;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Init()
        {
            _transform = transform;
            _transform.setHierarchyCapacity(128);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Start()
        {
            // The GUI camera is whichever camera renders layer 30.
            if (!SceneManager.instance.isTotalWar)
                _guiCamera = NGUITools.FindCameraForLayer(30);
            else
            {
                // Once inactive, isActiveAndEnabled is false and every public method here does
                // nothing.
                gameObject.SetActive(false);
                return;
            }
            _mainCamera = MainPlayCamera.instance.mainCamera;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setLocalPlayer(Player player)
        {
            if (!isActiveAndEnabled) return;
            _localPlayer = player;
            // Target types depend on hostility to the local player, so arrows added before the
            // player was known get their sprites corrected here.
            updateTargetTypes();
            // The coroutine ends on its own once _localPlayer becomes null.
            StartCoroutine(updateTargetArrows());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void addEntity(BaseEntity entity)
        {
            if (!isActiveAndEnabled) return;
            if (entity == _localPlayer) return;

            var type = getTargetType(entity);
            var arrow = getOrCreateArrow(entity, type);
            if (arrow != null)
                _arrows.Add(entity, arrow);

            // When an enemy appears, the waypoint signpost is stopped and hidden.
            if (type == TargetType.Enemy)
                disableSignpost();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void removeEntity(BaseEntity entity)
        {
            if (!isActiveAndEnabled) return;
            UITargetArrow arrow;
            if (!_arrows.TryGetValue(entity, out arrow)) return;

            // Pooled arrows stay inactive until the update coroutine turns them on again.
            arrow.gameObject.SetActive(false);
            _unusedArrows.Add(arrow);
            _arrows.Remove(entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void activate(bool on) { if (isActiveAndEnabled) _transform.localScale = on ? Vector.one3 : Vector.zero3; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void showSignpost(Transform wayPoint)
        {
            if (!isActiveAndEnabled) return;
            disableSignpost();

            if (!StageType.shouldDisplaySignpost(SceneManager.instance.currentStageType))
            {
                disableSignpost();
                return;
            }

            _signpostCoroutine = StartCoroutine(updateSignpost(wayPoint));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void updateTargetTypes()
        {
            // Sprites are swapped in place, so positions and pooling are untouched.
            for (var e = _arrows.GetEnumerator(); e.MoveNext();)
            {
                var arrow = e.Current.Value;
                var entity = arrow.targetEntity;
                var type = getTargetType(entity);
                var arrowInfo = getArrowInfo(type);
                arrow.sprite.spriteName = arrowInfo.spriteName;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator updateTargetArrows()
        {
            while (true)
            {
                // Yields first, so the first placement happens on the frame after the call.
                yield return null;
                if (_localPlayer == null) yield break;

                // While PlayManager is not playing, arrows are deactivated and not moved.
                var enable = MonoSingleton<PlayManager>.instance.isPlaying;
                var playerScreenPos = _mainCamera.WorldToScreenPoint(_localPlayer.cachedTransform.position);
                var e = _arrows.GetEnumerator();

                while (e.MoveNext())
                {
                    var arrow = e.Current.Value;

                    if (enable)
                        updateTargetArrow(arrow, playerScreenPos);
                    // An active arrow can still be invisible, because updateTargetArrow disables
                    // its sprite for on-screen targets.
                    arrow.gameObject.SetActive(enable);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void updateTargetArrow(UITargetArrow arrow, Vector3 playerScreenPos)
        {
            if (arrow.targetEntity == null)
                return;

            var targetScreenPos = _mainCamera.WorldToScreenPoint(arrow.targetEntity.cachedTransform.position);
            // A point behind the camera has negative z; negating x and y moves it off the view
            // rect, so it is never treated as on screen.
            if (targetScreenPos.z < 0)
            {
                targetScreenPos.x = -targetScreenPos.x;
                targetScreenPos.y = -targetScreenPos.y;
            }

            var rect = _guiCamera.pixelRect;
            var screenWidth = _guiCamera.pixelWidth;
            var screenHeight = _guiCamera.pixelHeight;

            if (targetScreenPos.x >= rect.x - screenOffset && targetScreenPos.x <= rect.x + screenWidth + screenOffset
                && targetScreenPos.y >= rect.y - screenOffset && targetScreenPos.y <= rect.y + screenHeight + screenOffset)
            {
                arrow.sprite.enabled = false;
                return;
            }

            arrow.sprite.enabled = true;

            // Line through player and target in pixels, y = slope*x + intercept, intersected with
            // the four rect edges. Example: player (500,300), target (-100,0), rect 0,0,1000x600:
            // slope 0.5, intercept 50, bottomX -100, leftY 50. With slope 0, bottomX and topX are
            // infinite and isInScreenWidth rejects them.
            var slope = (playerScreenPos.y - targetScreenPos.y) / (playerScreenPos.x - targetScreenPos.x);
            var intercept = playerScreenPos.y - slope * playerScreenPos.x;
            var bottomX = (rect.y - intercept) / slope;
            var leftY = slope * rect.x + intercept;
            var topX = (rect.y + screenHeight - intercept) / slope;
            var rightY = slope * (rect.x + screenWidth) + intercept;

            var arrowPos = Vector.zero3;
            // Keeps the arrow about 30% of its size inside the edge.
            var padding = arrowSize * 0.3f;

            // The quadrant of the target relative to the player picks the edge. In the example
            // above the target is left of and below the player; bottomX -100 fails
            // isInScreenWidth, so the arrow sits at (padding.x, 50) on the left edge.
            if (targetScreenPos.x < playerScreenPos.x && targetScreenPos.y < playerScreenPos.y)
            {
                if (isInScreenWidth(bottomX))
                {
                    arrowPos.x = bottomX;
                    arrowPos.y = _guiCamera.pixelRect.y + padding.y;
                }
                else
                {
                    arrowPos.x = _guiCamera.pixelRect.x + padding.x;
                    arrowPos.y = leftY;
                }
            }
            else if (targetScreenPos.x < playerScreenPos.x && targetScreenPos.y > playerScreenPos.y)
            {
                if (isInScreenWidth(topX))
                {
                    arrowPos.x = topX;
                    arrowPos.y = rect.y + screenHeight - padding.y;
                }
                else
                {
                    arrowPos.x = _guiCamera.pixelRect.x + padding.x;
                    arrowPos.y = leftY;
                }
            }
            else if (targetScreenPos.x > playerScreenPos.x && targetScreenPos.y > playerScreenPos.y)
            {
                if (isInScreenWidth(topX))
                {
                    arrowPos.x = topX;
                    arrowPos.y = rect.y + screenHeight - padding.y;
                }
                else
                {
                    arrowPos.x = screenWidth - padding.x;
                    arrowPos.y = rightY;
                }
            }
            else
            {
                if (isInScreenWidth(bottomX))
                {
                    arrowPos.x = bottomX;
                    arrowPos.y = _guiCamera.pixelRect.y + padding.y;
                }
                else
                {
                    arrowPos.x = rect.x + screenWidth - padding.x;
                    arrowPos.y = rightY;
                }
            }
            // The pixel position has z 0 and is converted to a world position through the GUI
            // camera.
            arrow.cachedTransform.position = _guiCamera.ScreenToWorldPoint(arrowPos);

            // Angle of the target-to-player vector, clockwise from up over 0..360; adding 180
            // reverses it to point at the target, and the sign is negated because positive z
            // rotation is counterclockwise. Example: target directly right gives 90, then 270,
            // then 450, so z is -450, a quarter turn clockwise.
            var movement = playerScreenPos - targetScreenPos;
            movement.z = 0;
            var angle = Vector3.Angle(Vector.up3, movement);
            if (Vector3.Dot(Vector.right3, movement) < 0)
                angle = 360 - angle;
            angle += 180;

            var eulerAngle = new Vector3(0, 0, -angle);
            arrow.cachedTransform.eulerAngles = eulerAngle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool isInScreenWidth(float x) { return x >= 0 && x < _guiCamera.pixelRect.x + _guiCamera.pixelWidth; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        UITargetArrow getOrCreateArrow(BaseEntity target, TargetType targetType)
        {
            Transform arrowTransform;
            UITargetArrow arrow;
            UISprite sprite;
            var arrowInfo = getArrowInfo(targetType);

            // A reused arrow gets its new sprite name from setTarget and stays inactive until the
            // coroutine shows it.
            if (_unusedArrows.Count > 0)
            {
                arrow = _unusedArrows[_unusedArrows.Count - 1];
                _unusedArrows.RemoveAt(_unusedArrows.Count - 1);
                arrow.setTarget(target, arrowInfo.spriteName);
            }
            else
            {
                var arrowObject = NGUITools.AddChild(gameObject);
                arrowObject.name = "Arrow" + _arrowCount;
                arrowTransform = arrowObject.transform;
                arrowTransform.localPosition = Vector.zero3;
                arrowTransform.localScale = Vector.one3;

                // Created at depth int.MaxValue, then overridden with widgetDepth.
                sprite = NGUITools.AddWidget<UISprite>(arrowObject, int.MaxValue);
                sprite.depth = widgetDepth;
                sprite.atlas = _atlas;
                sprite.spriteName = arrowInfo.spriteName;
                sprite.width = (int)arrowSize.x;
                sprite.height = (int)arrowSize.y;

                arrow = arrowObject.AddComponent<UITargetArrow>();
                // No sprite name is passed here because the arrow has no sprite until setSprite;
                // the name was already set on the widget.
                arrow.setTarget(target);
                arrow.setSprite(sprite);
                // Starts hidden; the update coroutine decides visibility each frame.
                arrowObject.SetActive(false);

                _arrowCount++;
            }

            return arrow;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        TargetType getTargetType(BaseEntity entity)
        {
            // With a local player the type is Enemy or Ally by hostility; without one, players
            // count as Enemy and all other entities as Monster.
            if (_localPlayer != null)
            {
                if (_localPlayer.isHostileTo(entity))
                {
                    return TargetType.Enemy;
                }
                return TargetType.Ally;
            }
            if (entity.isPlayer)
            {
                return TargetType.Enemy;
            }
            return TargetType.Monster;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ArrowInfo getArrowInfo(TargetType targetType) { return arrows[(int)targetType]; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator updateSignpost(Transform wayPoint)
        {
            // Hidden until a local player exists.
            showSignpost(false);
            while (_localPlayer == null)
                yield return null;

            // The agent is captured once, so a later change of the player's agent is not picked
            // up.
            var agent = _localPlayer.cachedPlayerMovement.navMeshAgent;
            showSignpost(true);

            while (true)
            {
                yield return null;

                // Frames where the agent is missing or disabled are skipped, leaving the signpost
                // where it was.
                if (agent == null || !agent.enabled || !agent.gameObject.activeSelf)
                    continue;

                var path = new NavMeshPath();
                var destination = _localPlayer.navigatablePosition(wayPoint.position, 5);
                if (!agent.CalculatePath(destination, path))
                    continue;

                var corners = path.corners;
                // At least two corners are needed; the direction comes from the first path segment
                // only.
                if (corners.Length <= 1)
                    continue;

                var from = _mainCamera.WorldToScreenPoint(corners[0]);
                var to = _mainCamera.WorldToScreenPoint(corners[1]);
                // If the next corner is behind the camera, the difference is reversed, matching
                // the behind-camera flip used for arrows.
                var direction = to.z < 0 ? from - to : to - from;
                direction.z = 0;

                var angle = Vector3.Angle(Vector.up3, direction);
                if (Vector3.Dot(Vector.right3, direction) < 0)
                    angle = 360 - angle;

                // Same angle convention as the arrows, but with no 180 added, since direction
                // already points toward the goal.
                signpost.eulerAngles = new Vector3(0, 0, -angle);
                // Placed 200 units from its parent's origin along the screen direction.
                signpost.localPosition = direction.normalized * 200f;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void disableSignpost()
        {
            if (_signpostCoroutine != null)
            {
                StopCoroutine(_signpostCoroutine);
                _signpostCoroutine = null;
            }
            showSignpost(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void showSignpost(bool on)
        {
            // Looked up on every call, so the signpost must keep its UI2DSprite.
            var sprite = signpost.GetComponent<UI2DSprite>();
            sprite.enabled = on;
        }

        /// <summary>
        /// Holds an arrow's target and sprite; private setters mean they only change through
        /// setTarget and setSprite.
        /// </summary>
        internal class UITargetArrow : MonoBehaviour
        {
            UISprite _sprite;
            Transform _transform;
            BaseEntity _targetEntity;

            [MethodImpl(MethodImplOptions.NoInlining)]
            void Awake() { cachedTransform = transform; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void setTarget(BaseEntity target, string spriteName = null)
            {
                targetEntity = target;
                // A null or empty name keeps the current sprite, which is what the creation path
                // relies on before a sprite exists.
                if (!string.IsNullOrEmpty(spriteName))
                    sprite.spriteName = spriteName;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void setSprite(UISprite sprite) { this.sprite = sprite; }

            public UISprite sprite { [MethodImpl(MethodImplOptions.NoInlining)] get { return _sprite; } [MethodImpl(MethodImplOptions.NoInlining)] private set { _sprite = value; } }
            public Transform cachedTransform { [MethodImpl(MethodImplOptions.NoInlining)] get { return _transform; } [MethodImpl(MethodImplOptions.NoInlining)] private set { _transform = value; } }
            public BaseEntity targetEntity { [MethodImpl(MethodImplOptions.NoInlining)] get { return _targetEntity; } [MethodImpl(MethodImplOptions.NoInlining)] private set { _targetEntity = value; } }
        }
    }
}
