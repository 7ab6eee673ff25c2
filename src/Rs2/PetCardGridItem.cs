/*
 * Drives one pet card cell in a grid. It holds an optional PetData, draws it through an
 * InventoryItemIcon, and toggles the equipped and selected markers. setPetData fills the cell and
 * reset clears it. The button and collider are enabled only while a pet is set, so an empty cell
 * ignores clicks. gevPressed and gevSelected pass UI events on to the delegates that the owner
 * assigns.
 */
using System;
using UnityEngine;

namespace Rs2
{
    public class PetCardGridItem : MonoBehaviour
    {
        public delegate void onCardPressed (PetData petData);
        [Serializable]
        struct GUIPetCardGridItem
        {
            public InventoryItemIcon itemIcon;
            public GameObject equipedIcon;
            public GameObject selectedRoot;
        }

        public delegate void onSelected ();

        [SerializeField] GUIPetCardGridItem guiLink;

        PetData	_petData;
        /// <summary>
        /// Yields 0 when no pet is set.
        /// </summary>
        public ulong petId => _petData?.petId ?? 0;

        /// <summary>
        /// These are cached in Awake and may be absent, so setClickable checks each one for null.
        /// </summary>
        UIButton clickButton;
        BoxCollider clickCollider;

        public onCardPressed	OnCardPressed;	// OnPressed
        public onSelected		OnSelected;

        void Awake ()
        {
            this.clickButton = GetComponent<UIButton> ();
            this.clickCollider = GetComponent<BoxCollider> ();
        }

        public void reset ()
        {
            _petData = null;
            // The icon is given the now-null pet.
            this.guiLink.itemIcon.setPetInfo (_petData, false, false);

            this.guiLink.equipedIcon.SetActive (false);

            setClickable (false);
        }

        public void setPetData (PetData petData, bool isEquiped)
        {
            _petData = petData;
            updateContents (isEquiped);
        }

        public void setSelectable (PetData petData)
        {
            // The marker shows only for non-null petData, and the argument is not stored.
            this.guiLink.selectedRoot.SetActive (null != petData);
        }

        public void refreshLockState (byte lockState)
        {
            // A pet must already be set, because _petData is dereferenced without a check.
            _petData.setLockState (lockState);
            this.guiLink.itemIcon.setPetInfo (_petData, false, false);
        }

        void updateContents (bool isEquiped)
        {
            if( _petData != null)
            {
                this.guiLink.itemIcon.setPetInfo (_petData, false, false);

                this.guiLink.equipedIcon.SetActive (isEquiped);

                // Clicks turn on only with a pet present, so the delegates normally receive
                // non-null data.
                setClickable (true);
            }
            else
            {
                this.guiLink.equipedIcon.SetActive (false);

                setClickable (false);
            }
        }

        void setClickable (bool value)
        {
            // Either component may be missing, and each one is toggled only when it exists.
            if (null != this.clickButton)
                this.clickButton.enabled = value;
            if (null != this.clickCollider)
                this.clickCollider.enabled = value;
        }

        public void gevSelected ()
        {
            OnSelected?.Invoke ();
        }

        public void gevPressed ()
        {
            // Passes the current pet, which is null after reset, although clicks are disabled
            // then.
            OnCardPressed?.Invoke (_petData);
        }
    }
}
