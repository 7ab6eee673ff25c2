/*
 * Turns a game object into a trigger area that reports characters entering, staying in or leaving
 * it. Start puts the object on the trigger layer and adds one trigger collider, a sphere or a box
 * depending on areaKind. Unity's physics callbacks then find a BaseCharacter on the touching
 * collider and raise the player or NPC event of the matching kind. Stay and leave are filtered by
 * layersToObserve, but enter is not. turnOff disables the collider at once, then one second later
 * re-enables it and deactivates the object, so the object is ready when it is reactivated.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{

    public class AreaTrigger : MonoBehaviour
    {
        /// <summary>
        /// Handlers receive both the character and the trigger that raised the event, so one
        /// handler can serve several triggers.
        /// </summary>
        public delegate void EventDelegate(BaseCharacter target, AreaTrigger trigger);

        [HideInInspector]
        public TriggerAreaType type = TriggerAreaType.Spawn;

        public enum AreaShape
        {
            Rectangular,
            Circular,
        }
        public AreaShape areaKind = AreaShape.Rectangular;

        public LayerMask layersToObserve = Layers.allyMask | Layers.monsterMask;

        /// <summary>
        /// Player events fire only for characters whose isPlayer is true, and NPC events only for
        /// the others whose isNpc is true. A character flagged as both only ever raises the player
        /// event.
        /// </summary>
        public event EventDelegate eventPlayerEnter;
        public event EventDelegate eventPlayerLeave;
        public event EventDelegate eventPlayerStay;

        public event EventDelegate eventNPCEnter;
        public event EventDelegate eventNPCLeave;
        public event EventDelegate eventNPCStay;


        //==============================================

        Collider _collider = null;

        protected virtual void Start()
        {
            // The trigger object itself is put on the trigger layer, which decides which colliders the
            // physics layer matrix lets it touch.
            gameObject.layer = Layers.triggerLayer;

            // Any value other than Circular takes the box branch.
            if (areaKind == AreaShape.Circular)
            {
                var c = gameObject.AddComponent<SphereCollider>();
                // The radius of 1 and the box size are fixed, so the object's transform scale sets
                // how large the area is.
                c.radius = 1f;

                c.gameObject.layer = Layers.triggerLayer;

                c.isTrigger = true;

                _collider = c;
            }
            else
            {
                var c = gameObject.AddComponent<BoxCollider>();
                c.size = Vector.one3;

                c.gameObject.layer = Layers.triggerLayer;

                c.isTrigger = true;

                _collider = c;
            }
            // Overwrites whatever mask was set in the inspector or field initializer, so only
            // the ally layer is filtered on stay and leave once Start has run.
            layersToObserve = Layers.allyMask;
        }

        void OnEnable()
        {
            // On the first activation OnEnable runs before Start, so no collider exists yet. On
            // later activations this turns the collider back on.
            if (_collider != null)
            {
                _collider.enabled = true;
            }
        }


        //==============================================
        void OnTriggerEnter(Collider target)
        {
            // Colliders without a BaseCharacter are ignored. Unlike stay and exit, enter has no
            // layer check.
            var c = target.GetComponent<BaseCharacter>();
            if (c == null)
            {
                return;
            }
            if (c.isPlayer)
            {
                if (eventPlayerEnter != null)
                {
                    eventPlayerEnter(c, this);
                }
            }
            else if (c.isNpc && eventNPCEnter != null)
            {
                eventNPCEnter(c, this);
            }

        }

        void OnTriggerStay(Collider target)
        {
            if (!Layers.hasLayer(layersToObserve, target.gameObject.layer))
            {
                return;
            }

            // When nobody listens, this skips the GetComponent lookup, which matters because stay
            // fires every physics step for each overlapping collider.
            if (eventPlayerStay == null && eventNPCStay == null)
            {
                return;
            }

            var c = target.GetComponent<BaseCharacter>();
            if (c == null)
            {
                return;
            }

            if (c.isPlayer)
            {
                if (eventPlayerStay != null)
                {
                    eventPlayerStay(c, this);
                }
            }
            else if (c.isNpc && eventNPCStay != null)
            {
                eventNPCStay(c, this);
            }

        }

        void OnTriggerExit(Collider target)
        {
            if (!Layers.hasLayer(layersToObserve, target.gameObject.layer))
            {
                return;
            }

            if (eventPlayerLeave == null && eventNPCLeave == null)
            {
                return;
            }

            var c = target.GetComponent<BaseCharacter>();
            if (c == null)
            {
                return;
            }
            if (c.isPlayer)
            {
                if (eventPlayerLeave != null)
                {
                    eventPlayerLeave(c, this);
                }
            }
            else if (c.isNpc && eventNPCLeave != null)
            {
                eventNPCLeave(c, this);
            }

        }

        //===============================================

        protected void turnOff()
        {
            // Disabling the collider first stops further enter, stay and exit callbacks during the
            // one-second wait.
            if (_collider != null)
            {
                _collider.enabled = false;
            }
            StartCoroutine(doTurnOffLater());
        }

        System.Collections.IEnumerator doTurnOffLater()
        {
            yield return new WaitForSeconds(1);

            // The collider is re-enabled before deactivation so it is already on the next time the
            // object is activated.
            if (_collider != null)
            {
                _collider.enabled = true;
            }
            gameObject.SetActive(false);
        }
    }

}
