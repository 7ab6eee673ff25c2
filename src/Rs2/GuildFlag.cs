/*
 * Turns a guild emblem identifier into a flag texture name, loads that texture and puts it on the
 * flag's first material.
 */
using UnityEngine;

namespace Rs2
{
    public class GuildFlag : MonoBehaviour
    {
        [SerializeField] private MeshRenderer _renderer = default;
        
        public void setTexture(string emblem)
        {
            int emblemCount = 1;
            int.TryParse(emblem.Replace("Guildmark", string.Empty), out emblemCount);
            
            // Even numbers round down to the odd number below them, so 4 becomes 3 and 5 stays 5;
            // a string that fails to parse gives 0, which becomes -1.
            emblemCount = (emblemCount + 1) / 2 * 2 - 1;
            
            string emblemName = string.Format("Ea_guildmark_{0}", emblemCount.ToString("D2"));
            Texture emblemTexture = MonoSingleton<ResourceManager>.instance.loadGuildFlagTexture(emblemName);
            _renderer.materials[0].SetTexture("_MainTex", emblemTexture);
        }
    }
}
