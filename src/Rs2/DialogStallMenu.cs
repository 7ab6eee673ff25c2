/*
 * Menu dialog that, on activation, sets its title from localized stall-menu text and refreshes.
 */
using UnityEngine;

namespace Rs2
{
    public class DialogStallMenu: DialogBase
    {
        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            init(L10n.getText("txt_ui_stallmenu"), gameObject);

            uiUpdate();
        }
    }
}
