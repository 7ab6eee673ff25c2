/*
 * Shows one selectable myth option. setItem looks up the option code in the equip option table,
 * then follows its buff label to a buff template and shows that buff's description. Clicks raise
 * eventSelected with the option's template. An option marked as previous is dimmed and disabled
 * and never raises the event. enableSelectEffect shows the highlight only on the item whose option
 * code matches.
 */
namespace Rs2
{
    using System;

    using UnityEngine;
    using Value = Rs2.DataCode.Value;

    public class MythOptionItem : MonoBehaviour
    {
        [SerializeField]
        private GUIMythOption guiLinker;
        /// <summary>
        /// Must be set before setItem for the dimming to apply, and gevClicked reads it again at
        /// click time.
        /// </summary>
        public bool _prevOption;
        private MythOptionTemplate _optionTemp;

        public event Action<MythOptionTemplate> eventSelected = delegate { };

        [Serializable]
        public struct GUIMythOption
        {
            public UILabel optionInfo;
            public GameObject selected;
            public UISprite optionSprite;
            public UIButton button;
        }

        public void setItem(MythOptionTemplate mythOptionTemp)
        {
            // A null template leaves the display unchanged and _optionTemp unset, so gevClicked
            // then does nothing.
            if (mythOptionTemp != null)
            {
                this._optionTemp = mythOptionTemp;

                // The unsigned optionCode is cast through int to get the table key.
                EquipOptionTemplate equipOptionTemplate = BaseDataTable<EquipOptionTable, EquipOptionTemplate, Value>.instance.getTemplate((Value)(int)mythOptionTemp.optionCode);
                BuffTemplate templateByLabel = BaseDataTable<BuffTable, BuffTemplate, Value>.instance.getTemplateByLabel(equipOptionTemplate.entry.buff_code);
                this.guiLinker.optionInfo.text = L10n.getDataCodeDesc(templateByLabel.buffCode);
                this.guiLinker.selected.SetActive(false);

                if (this._prevOption)
                {
                    this.guiLinker.optionSprite.alpha = 0.5f;
                    this.guiLinker.button.enabled = false;
                }
            }
        }

        public void enableSelectEffect(uint code)
        {
            // Expects setItem to have stored a template first, because it reads _optionTemp
            // without a null check.
            this.guiLinker.selected.SetActive(this._optionTemp.optionCode == code);
        }

        public void gevClicked()
        {
            if (this._optionTemp != null && !this._prevOption)
            {
                this.eventSelected(this._optionTemp);
            }
        }
    }
}
