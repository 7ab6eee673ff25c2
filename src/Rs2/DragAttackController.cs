namespace Rs2
{
    using System;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Drag widget on a portrait or skill button: dragging from it and letting go over an entity
    /// on the field picks that entity. A player portrait reports the pick as a target, a skill
    /// button as the target of its next skill. It also shows the skill name balloon of its button.
    /// </summary>
    public class DragAttackController : MonoBehaviour
    {
        [SerializeField]
        private GameObject balloonRoot;
        [SerializeField]
        private UILabel balloonLabel;
        [SerializeField]
        private float balloonDisplayTime = 2f;
        [SerializeField]
        private LayerMask touchableLayers = -1;

        /// <summary>
        /// Raised for skill buttons with the entity the skill is reserved for.
        /// </summary>
        public event Action<BaseEntity> eventReservedAction;

        /// <summary>
        /// Raised for the player portrait with the entity to target.
        /// </summary>
        public event Action<BaseEntity> eventTargettingAction;

        private BaseCharacter _owner;
        private TeamType _teamType;
        private DragAttackerType _type;
        private bool _isDragging;
        private Coroutine _balloonCoroutine;

        public void setInitValues(BaseCharacter owner, TeamType teamType, DragAttackerType type)
        {
            _owner = owner;
            _teamType = teamType;
            _type = type;
            _isDragging = false;
        }

        /// <summary>
        /// For portraits on the right of the screen: the balloon opens to the left.
        /// </summary>
        public void setRightSide()
        {
            if (balloonRoot == null)
            {
                return;
            }
            Vector3 position = balloonRoot.transform.localPosition;
            position.x = -Mathf.Abs(position.x);
            balloonRoot.transform.localPosition = position;
        }

        /// <summary>
        /// Shows text in the balloon, which hides itself after balloonDisplayTime seconds.
        /// </summary>
        public void setBalloon(string text)
        {
            if (balloonRoot == null || balloonLabel == null)
            {
                return;
            }
            // A coroutine cannot start on an inactive object, so the balloon is skipped then.
            if (!base.gameObject.activeInHierarchy)
            {
                return;
            }
            if (_balloonCoroutine != null)
            {
                base.StopCoroutine(_balloonCoroutine);
            }
            balloonLabel.text = text;
            _balloonCoroutine = base.StartCoroutine(showBalloon());
        }

        private IEnumerator showBalloon()
        {
            balloonRoot.SetActive(true);
            yield return new WaitForSeconds(balloonDisplayTime);
            balloonRoot.SetActive(false);
            _balloonCoroutine = null;
        }

        /// <summary>
        /// NGUI sends the drag messages to the widget under the touch.
        /// </summary>
        private void OnDragStart()
        {
            // A supporter of another player shows its balloon but cannot be aimed.
            _isDragging = _type != DragAttackerType.none && _type != DragAttackerType.Supporter_NoDrag;
        }

        private void OnDragEnd()
        {
            if (!_isDragging)
            {
                return;
            }
            _isDragging = false;

            BaseEntity entity = pickEntity(UICamera.lastEventPosition);
            if (entity == null || entity.isDead())
            {
                return;
            }

            if (_type == DragAttackerType.PlayerPortrait)
            {
                if (eventTargettingAction != null)
                {
                    eventTargettingAction(entity);
                }
                return;
            }

            if (eventReservedAction != null)
            {
                eventReservedAction(entity);
            }
        }

        /// <summary>
        /// The entity under a screen point of the field camera, or null.
        /// </summary>
        private BaseEntity pickEntity(Vector2 screenPosition)
        {
            if (!MonoSingleton<MainPlayCamera>.hasInstance())
            {
                return null;
            }
            Camera camera = MonoSingleton<MainPlayCamera>.instance.mainCamera;
            if (camera == null)
            {
                return null;
            }

            Ray ray = camera.ScreenPointToRay(screenPosition);
            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit, float.PositiveInfinity, (int)touchableLayers))
            {
                return null;
            }
            if (hit.transform == null)
            {
                return null;
            }
            return hit.transform.GetComponentInParent<BaseEntity>();
        }
    }
}
