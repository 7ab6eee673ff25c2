using UnityEngine;

namespace Rs2
{
    public static class SkinnedMeshTools
    {
        /// <summary>
        /// Copies the first skinned renderer of obj onto a new object under parent, bound to bones
        /// found by name under root. Throws if obj has no SkinnedMeshRenderer.
        /// </summary>
        public static GameObject addSkinnedMeshTo(GameObject obj, Transform parent, Transform root, bool shouldDestroyObj = true)
        {
            GameObject from = null;
            SkinnedMeshRenderer[] renderers = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
            SkinnedMeshRenderer renderer = renderers[0];
            from = processBonedObject(renderer, parent, root);
            if (shouldDestroyObj)
            {
                Object.Destroy(obj);
            }
            return from;
        }

        /// <summary>
        /// Moves obj itself under parent and rebinds its first renderer's bones to same-named
        /// transforms under root. A bone missing under root becomes null.
        /// </summary>
        public static SkinnedMeshRenderer replaceSkinnedMesh(GameObject obj, Transform parent, Transform root)
        {
            GameObject gameObject = obj;
            gameObject.transform.parent = parent;
            gameObject.transform.localPosition = Vector.zero3;
            gameObject.transform.localRotation = Rotation.identity;
            SkinnedMeshRenderer[] componentsInChildren = obj.GetComponentsInChildren<SkinnedMeshRenderer>();
            SkinnedMeshRenderer renderer = componentsInChildren[0];
            Transform[] transformArray = new Transform[renderer.bones.Length];
            for (int i = 0; i < renderer.bones.Length; i++)
            {
                transformArray[i] = findChildByName(renderer.bones[i].name, root);
            }
            renderer.bones = transformArray;
            return renderer;
        }

        private static GameObject processBonedObject(object smr, object parent, object root)
        {
            GameObject obj2 = new GameObject(((SkinnedMeshRenderer)smr).gameObject.name);
            Transform transform = obj2.transform;
            transform.parent = (Transform)parent;
            transform.localPosition = Vector.zero3;
            transform.localRotation = Rotation.identity;
            Transform[] transformArray = new Transform[((SkinnedMeshRenderer)smr).bones.Length];
            for (int i = 0; i < ((SkinnedMeshRenderer)smr).bones.Length; i++)
            {
                transformArray[i] = findChildByName(((SkinnedMeshRenderer)smr).bones[i].name, (Transform)root);
            }
            SkinnedMeshRenderer renderer = obj2.AddComponent<SkinnedMeshRenderer>();
            // Reading materials, not sharedMaterials, gives the new renderer instance copies.
            renderer.materials = ((SkinnedMeshRenderer)smr).materials;
            renderer.rootBone = ((SkinnedMeshRenderer)smr).rootBone;
            renderer.bones = transformArray;
            renderer.sharedMesh = ((SkinnedMeshRenderer)smr).sharedMesh;
            return obj2;
        }

        /// <summary>
        /// Depth-first search that includes transform itself; returns the first match or null.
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
                Transform transform3 = findChildByName(name, child);
                if (transform3 != null)
                {
                    return transform3;
                }
            }
            return null;
        }
    }
}
