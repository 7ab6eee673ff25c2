/*
 * A confirmation popup for a myth upgrade. Opening it shows the buff description that belongs to
 * the chosen option. Confirming hides the popup and then raises eventUpgrade.
 */
namespace Rs2
{
    using System;

    using UnityEngine;
    using Value = Rs2.DataCode.Value;

    public class MythUpgradePopup : MonoBehaviour
    {
        [SerializeField]
        private UILabel _mythOptionLabel;

        public event Action eventUpgrade = delegate { };

        public void openMythUpgradePopup(MythOptionTemplate template)
        {
            // A null template leaves the label showing the previous text.
            if (template != null)
            {
                EquipOptionTemplate templateOption = BaseDataTable<EquipOptionTable, EquipOptionTemplate, Value>.instance.getTemplate((Value)(int)template.optionCode);
                this._mythOptionLabel.text = L10n.getDataCodeDesc(BaseDataTable<BuffTable, BuffTemplate, Value>.instance.getTemplateByLabel(templateOption.entry.buff_code).buffCode);
            }
        }

        public void gevClose()
        {
            base.gameObject.SetActive(false);
        }

        public void gevUpgrade()
        {
            // Hiding the popup first means any eventUpgrade handler runs with it already inactive.
            this.gevClose();
            this.eventUpgrade();
        }
    }
}
