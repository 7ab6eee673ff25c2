/*
 * Rebinds skinned meshes to another skeleton by matching bone names. addSkinnedMeshTo copies the
 * first renderer it finds into a new object under parent. replaceSkinnedMesh instead reparents the
 * given object and rewires its own renderer. Both resolve every bone through findChildByName, a
 * depth-first search of root.
 */
using UnityEngine;

namespace Rs2
{
    public static class SkinnedMeshTools
    {
        public static GameObject addSkinnedMeshTo(GameObject obj, Transform parent, Transform root, bool shouldDestroyObj = true)
        {
            GameObject meshObject = null;
            SkinnedMeshRenderer[] renderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
            // Only the first renderer is used, and an object with none throws an out-of-range
            // exception here.
            SkinnedMeshRenderer renderer = renderers[0];
            meshObject = processBonedObject(renderer, parent, root);
            if (shouldDestroyObj)
            {
                // Destroying the source happens after the copy has already taken its mesh,
                // materials and bones.
                Object.Destroy(obj);
            }
            return meshObject;
        }

        public static SkinnedMeshRenderer replaceSkinnedMesh(GameObject obj, Transform parent, Transform root)
        {
            obj.transform.parent = parent;
            obj.transform.localPosition = Vector.zero3;
            obj.transform.localRotation = Rotation.identity;
            SkinnedMeshRenderer[] renderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
            SkinnedMeshRenderer renderer = renderers[0];
            Transform[] bones = new Transform[renderer.bones.Length];
            for (int i = 0; i < renderer.bones.Length; i++)
            {
                // A bone name not found under root leaves a null entry in the array.
                bones[i] = findChildByName(renderer.bones[i].name, root);
            }
            renderer.bones = bones;
            return renderer;
        }

        /// <summary>
        /// Parameters are typed object and cast at each use, so an argument of the wrong type
        /// throws InvalidCastException.
        /// </summary>
        private static GameObject processBonedObject(object smr, object parent, object root)
        {
            GameObject meshObject = new GameObject(((SkinnedMeshRenderer)smr).gameObject.name);
            Transform meshTransform = meshObject.transform;
            meshTransform.parent = (Transform)parent;
            meshTransform.localPosition = Vector.zero3;
            meshTransform.localRotation = Rotation.identity;
            Transform[] bones = new Transform[((SkinnedMeshRenderer)smr).bones.Length];
            for (int i = 0; i < ((SkinnedMeshRenderer)smr).bones.Length; i++)
            {
                bones[i] = findChildByName(((SkinnedMeshRenderer)smr).bones[i].name, (Transform)root);
            }
            SkinnedMeshRenderer renderer = meshObject.AddComponent<SkinnedMeshRenderer>();
            renderer.materials = ((SkinnedMeshRenderer)smr).materials;
            // rootBone still points at the source's bone and is not looked up under root.
            renderer.rootBone = ((SkinnedMeshRenderer)smr).rootBone;
            renderer.bones = bones;
            renderer.sharedMesh = ((SkinnedMeshRenderer)smr).sharedMesh;
            return meshObject;
        }

        /// <summary>
        /// Searches depth-first and checks the node itself before its children, so the first match
        /// in child order wins on duplicate names; returns null if no node matches.
        /// </summary>
        public static Transform findChildByName(string name, Transform transform)
        {
            if (transform.name == name)
            {
                return transform;
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                Transform match = findChildByName(name, child);
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }
    }
}
