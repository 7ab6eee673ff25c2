/*
 * Relays a Unity animation event to whatever callback has been assigned to animationEvent;
 * guiSimpleAnimationEvent is the function the clip calls, and it does nothing while no callback is
 * set.
 */
using UnityEngine;


namespace Rs2
{
    public class SimpleAnimationEventHandler : MonoBehaviour
    {
        public delegate void AnimationEventFunc();

        public AnimationEventFunc animationEvent = null;


		//--------------------------------------------
		public SimpleAnimationEventHandler () {}


        //--------------------------------------------
        public void guiSimpleAnimationEvent()
        {
            if (null != animationEvent)
            {
                animationEvent();
            }
        }
	}
}
