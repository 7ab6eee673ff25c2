/*
 * Makes an auto-skill button draggable. A single-touch drag remembers the button's position. On
 * release the button snaps back there, and if it was dropped onto another auto-skill item, the
 * AutoSkillSettingController is asked to swap skill numbers using the two ButtonIndexer indices.
 */
using UnityEngine;


namespace Rs2
{
    public class AutoSkillDragDropItem : UIDragDropItem
    {
        private Vector3 _prevPos = new Vector3();

        public ButtonIndexer index = null;


		//--------------------------------------------
		public AutoSkillDragDropItem () {}


        //--------------------------------------------
        protected override void OnDragStart()
        {
            // A multi-touch gesture starts no drag, so _prevPos keeps whatever value it had
            // before.
            if (Input.touchCount > 1)
                return;

            _prevPos = gameObject.transform.position;
            base.OnDragStart();
        }

        //--------------------------------------------
        protected override void OnDragDropRelease(GameObject surface)
        {
            ButtonIndexer btnIndexer = null;
            AutoSkillDragDropItem autoSkillDDItem = null;
            if (surface)
            {
                autoSkillDDItem = NGUITools.FindInParents<AutoSkillDragDropItem>(surface);
                btnIndexer = surface.GetComponent<ButtonIndexer>();
            }

            // The dragged item always returns to its start; any reordering is left to the
            // controller rather than to this object's position.
            gameObject.transform.position = _prevPos;

            if (null != autoSkillDDItem)
            {
                MonoSingleton<AutoSkillSettingController>.instance.changeSkillNumber(this.index.index, btnIndexer.index);
            }

            base.OnDragDropRelease(surface);
        }
	}
}
