/*
 * Swaps a character's body mesh for a costume model and attaches the costume's looping effects.
 * Awake caches the BaseCharacter, and initialize must run before wear. The wear method loads the
 * costume object by asset name and rebinds its skinned mesh to the character's root bone. It then
 * discards the old character renderer, re-initializes CharacterFx and attaches up to three loop
 * effects. Attached particles are tracked per costume code in a dictionary that the layer-sync and
 * removal methods walk.
 */
using System.Collections.Generic;
using Rs2;
using Schemas;
using UnityEngine;
using GameDB = Rs2;

namespace Rs2
{
    public class CostumeController : MonoBehaviour
    {
        private BaseCharacter _character;
        private CharacterFx _characterFx;
        private CostumeTemplate _costumeTemplate;
        /// <summary>
        /// Groups live particles by costume code so they can be re-layered or released together;
        /// attachEffect fills it and removeAllEquipmentEffect empties it.
        /// </summary>
        private Dictionary<GameDB.DataCode.Value, List<Particle>> _attachedParticles = new Dictionary<GameDB.DataCode.Value, List<Particle>>();

        void Awake()
        {
            _character = GetComponent<BaseCharacter>();
        }

        public void initialize(CostumeTemplate template)
        {
            _costumeTemplate = template;
        }

        /// <summary>
        /// Only the Replace wear type is handled; any other type returns before anything is loaded
        /// or changed.
        /// </summary>
        public void wear(bool isForLobby)
        {
            Transform parent;

            switch (_costumeTemplate.wearType)
            {
                case CostumeWearType.Value.Replace:
                {
                    parent = _character.cachedCharacterEquipment.rootMesh;
                    break;
                }
                default:
                {
                    return;
                }
            }

            // The loaded object's Costume component supplies the lobby material and the bone
            // hierarchy that is destroyed below.
            var costumeObject = MonoSingleton<ResourceManager>.instance.loadCostume(_costumeTemplate.assetName);
            var costume = costumeObject.GetComponent<Costume>();

            SkinnedMeshRenderer equipmentMesh;
            equipmentMesh = SkinnedMeshTools.replaceSkinnedMesh(costumeObject, transform, parent);
            equipmentMesh.transform.parent = parent;
            // Binding to the character's own root bone makes the new mesh follow the existing
            // skeleton, so the costume's root bone is no longer needed and worn can destroy it.
            equipmentMesh.rootBone = _character.rootBone;

            costume.worn();

            GameObject characterRenderer = _character.cachedCharacterFx.characterRenderer.gameObject;
            // Unity's Destroy takes effect only at the end of the frame, so deactivating first
            // hides the old renderer immediately.
            characterRenderer.SetActive(false);
            Destroy(characterRenderer);

            _character.costumeWorn(equipmentMesh);

            if (isForLobby)
            {
                equipmentMesh.material = costume.materialForLobby;
            }

            {
                _characterFx = GetComponent<CharacterFx>();
                // CharacterFx is re-initialized after the mesh swap so that it works with the
                // current renderer before any effects are attached through it.
                _characterFx.initRenderer(_character.cachedTransform);

                attacthEffects();
            }
        }

        #region 이펙트 레거시 코드. 

        public void syncEffectLayerCharacter()
        {
            foreach (KeyValuePair<GameDB.DataCode.Value, List<Particle>> pair in _attachedParticles)
            {
                List<Particle> particles = pair.Value;
                int count = particles.Count;
                for (int i = 0; i < count; ++i)
                {
                    Particle particle = particles[i];
                    if(null != particle)
                    _character.cachedCharacterFx.chagneLayersInChildren(particle.cachedTransform, _character.gameObject.layer);
                }
            }
        }

        public void removeAllEquipmentEffect()
        {
            foreach (KeyValuePair<GameDB.DataCode.Value, List<Particle>> pair in _attachedParticles)
            {
                List<Particle> particles = pair.Value;

                foreach(Particle particle in particles)
                {
                    if (particle != null)
                    {
                        particle.release();
                    }
                }
            }
            _attachedParticles.Clear();
        }

        void attacthEffects()
        {
            // Releasing earlier effects first keeps repeated wear calls from stacking duplicate
            // particles.
            removeAllEquipmentEffect();

            costume_t entry = _costumeTemplate.entry;
            attachEffect((GameDB.DataCode.Value)entry.costume_code, entry.loopeffect_1);
            attachEffect((GameDB.DataCode.Value)entry.costume_code, entry.loopeffect_2);
            attachEffect((GameDB.DataCode.Value)entry.costume_code, entry.loopeffect_3);
        }

        void attachEffect(GameDB.DataCode.Value equipCode, string effectInfo)
        {
            Particle particle;
            List<Particle> list;
            particle = _character.cachedCharacterFx.attachEffect(effectInfo, null, false);
            if (particle != null)
            {
                // All three loop effects share the costume code as their key, so three non-null
                // results end up in one list of three particles.
                if (_attachedParticles.ContainsKey(equipCode))
                {
                    _attachedParticles[equipCode].Add(particle);
                }
                else
                {
                    list = new List<Particle>();
                    list.Add(particle);

                    _attachedParticles.Add(equipCode, list);
                }
            }
        }

        #endregion
    }

}
