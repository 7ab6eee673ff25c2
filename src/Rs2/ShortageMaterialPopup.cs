/*
 * Fills a popup showing the two extra materials that a myth option needs at a given level: icon,
 * name and an "owned/required" count, coloured red when too few are owned. The material codes come
 * from the template, the required amounts from the ExpTable row for the level, and the owned
 * amounts from the Account's mana shard counts. gevClose hides the popup.
 */
using UnityEngine;
using System;

namespace Rs2{
    public class ShortageMaterialPopup : MonoBehaviour{

        [System.Serializable]
        public class ShortageMaterialGUI {
            public MythMaterialGUI material;
            public UILabel materialName1;
            public UILabel materialName2;
        }

        /// <summary>
        /// Groups the sprite and label references that setMaterialInfo writes into.
        /// </summary>
        [SerializeField]ShortageMaterialGUI guiLinker;

        /// <summary>
        /// A null template returns early, leaving whatever the popup last showed.
        /// </summary>
        public void openShortageMaterialPopup(MythOptionTemplate template,int level) {
            if(null == template) {
                return;
            }
            setMaterialInfo(template, level);
        }

        void setMaterialInfo(MythOptionTemplate template, int level) {

            // The template's material fields are cast through int to become item codes.
            DataCode.Value code1 = (DataCode.Value)(int)template.additionMaterial1;
            DataCode.Value code2 = (DataCode.Value)(int)template.additionMaterial2;

            int material1Amount = getManaShard(code1);
            int material2Amount = getManaShard(code2);

            // Shortage means owned is strictly less than required: owning 3 of 5 shows "3/5" in
            // red, while owning 5 of 5 stays white.
            Color materialColor1 =  isShortageMaterial1(template,level) ? Color.red : Color.white;
            Color materialColor2 =  isShortageMaterial2(template,level) ? Color.red : Color.white;

            // Required amounts come from the level's ExpTable row, not from the template itself.
            ExpTemplate expTemplate = BaseDataTable<ExpTable,ExpTemplate,int>.instance.getTemplateByLevel(level);

            guiLinker.material.materialSprite1.spriteName = ContentHelper.Item.getIconName(code1);
            guiLinker.material.materialSprite2.spriteName = ContentHelper.Item.getIconName(code2);

            guiLinker.materialName1.text = ContentHelper.Item.getItemName(code1);
            guiLinker.materialName2.text = ContentHelper.Item.getItemName(code2);

            // The count reads as owned over required, with the whole string tinted by the shortage
            // colour.
            guiLinker.material.materialAmount1.text = ContentHelper.Etc.changeNormalColor(string.Format("{0}/{1}",material1Amount,expTemplate.mythMaterialAmount1.ToString()),materialColor1);

            guiLinker.material.materialAmount2.text = ContentHelper.Etc.changeNormalColor(string.Format("{0}/{1}",material2Amount,expTemplate.mythMaterialAmount2.ToString()),materialColor2);
        }

        int getManaShard(DataCode.Value code) {
            return Singleton<Account>.instance.getManaShard(code);
        }

        /// <summary>
        /// Rereads both the owned amount and the level row instead of reusing values from
        /// setMaterialInfo; isShortageMaterial2 does the same for the second material.
        /// </summary>
        bool isShortageMaterial1(MythOptionTemplate template,int level) {

            int material1Amount = getManaShard((DataCode.Value)(int)template.additionMaterial1);
            ExpTemplate expTemplate = BaseDataTable<ExpTable,ExpTemplate,int>.instance.getTemplateByLevel(level);
            return (expTemplate.mythMaterialAmount1 > material1Amount) ? true : false;

        }

        bool isShortageMaterial2(MythOptionTemplate template,int level) {

            int material2Amount = getManaShard((DataCode.Value)(int)template.additionMaterial2);
            ExpTemplate expTemplate = BaseDataTable<ExpTable,ExpTemplate,int>.instance.getTemplateByLevel(level);
            return (expTemplate.mythMaterialAmount2 > material2Amount) ? true : false;

        }

        /// <summary>
        /// Only deactivates the object; the filled-in texts stay until the next open call
        /// overwrites them.
        /// </summary>
        public void gevClose() {
            gameObject.SetActive(false);
        }
    }
}
