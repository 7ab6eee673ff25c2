/*
 * Shows a single NPC model for a GUI window, under a transform whose parent Awake moves to y=1000,
 * away from the scene. loadNpc replaces any entity already shown, and unLoad returns it to
 * ResourceManager when called directly or when the component is disabled.
 */
using UnityEngine;

namespace Rs2
{
    public class CamAvatarLoader : MonoBehaviour
    {
        [SerializeField]
        private ShowWindowAvatar showWindowAvatar;

        private Transform _transform;
        private BaseCharacter _loadedEntity;

        void Awake()
        {
            _transform = transform;
            // The parent rig, not this transform, is moved, so anything under that parent moves
            // with it.
            _transform.parent.position = new Vector3(0, 1000, 0);
        }

        void OnDisable()
        {
            unLoad();
        }

        public void unLoad()
        {
            if (_loadedEntity != null)
            {
                MonoSingleton<ResourceManager>.instance.unloadEntity(_loadedEntity);
                _loadedEntity = null;
            }
        }

        public void loadNpc(DataCode.Value npcCode, bool inLobby = false)
        {
            unLoad();

            // Codes of any other type leave nothing loaded, since the previous entity was already
            // released.
            if (DataCode.compareType(npcCode, CodeType.Value.Npc))
            {
                GameObject prefab = MonoSingleton<ResourceManager>.instance.loadNpcPrefab(npcCode);

                if (prefab == null)
                {
                    return;
                }

                GameObject npcObject = Instantiate(prefab);

                Npc npc = npcObject.GetComponent<Npc>();

                npc.initializeForGui(npcCode, _transform);

                // The entity is recorded before the layer and pose setup, so unLoad releases it
                // even if that setup throws.
                _loadedEntity = npc;

                if (MonoSingleton<GameManager>.instance.needForceCameraRatio)
                {
                    NGUITools.SetLayer(npc.gameObject, 18);
                }
                else
                {
                    NGUITools.SetLayer(npc.gameObject, 30);
                }

                // Runs after SetLayer so the equipment effects take the layer just chosen.
                npc.cachedCharacterEquipment.syncEffectLayerCharacter();

                float npcRotY = npc.cachedTransform.localRotation.eulerAngles.y;
                
                // Adds the template's stand angle to the prefab's own yaw; e.g. 180° plus 30°
                // gives 210°.
                npc.setLocalRotation(Quaternion.Euler(new Vector3(0, npcRotY + npc.npcTemplate.inventoryStandAngle, 0)));

                // Dividing by offsetRatio shrinks the model when the ratio is above 1; a ratio of
                // 2 halves it.
                npc.cachedTransform.localScale = npc.cachedTransform.localScale / showWindowAvatar.offsetRatio;
            }
        }
    }
}
