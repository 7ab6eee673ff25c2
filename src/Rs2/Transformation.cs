/*
 * On Awake, gathers the DynamicBone components on the same object into its components bundle. On
 * Start, hides each hand's secondary weapon if one is assigned.
 */
using UnityEngine;

namespace Rs2 {
    public class Transformation : MonoBehaviour {
        public TransformComponents components;

        void Awake() {
            components.dynamicBones = GetComponents<DynamicBone>();
        }

        void Start() {
            hideSecondaryWeapons();
        }

        void hideSecondaryWeapons() {
            if (components.rightHandWeaponItem2 != null) {
                components.rightHandWeaponItem2.show(false);
            }

            if (components.leftHandWeaponItem2 != null) {
                components.leftHandWeaponItem2.show(false);
            }
        }
    }
}
