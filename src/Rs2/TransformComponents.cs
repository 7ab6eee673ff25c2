/*
 * Serializable set of a character form's parts: animator names, avatar, attachment nodes, effect
 * point and up to two weapon items per hand.
 */
using UnityEngine;

namespace Rs2 {
    [System.Serializable]
    public class TransformComponents {
        public string animatorName;
        public string lobbyAnimatorName;
        public UnityEngine.Avatar avatar;
        public Transform rootMesh;
        public Transform rightHandNode;
        public Transform leftHandNode;
        public Transform headNode;
        public WeaponItem rightHandWeaponItem;
        public WeaponItem leftHandWeaponItem;
        public WeaponItem rightHandWeaponItem2;
        public WeaponItem leftHandWeaponItem2;
        public Transform effectPosition;

        /// <summary>
        /// These are skipped by serialization. dynamicBones is filled in Transformation.Awake.
        /// </summary>
        [System.NonSerialized]
        public RuntimeAnimatorController animatorController;

        [System.NonSerialized]
        public DynamicBone[] dynamicBones;
    }
}
