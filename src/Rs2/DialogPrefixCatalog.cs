/*
 * Opens the prefix catalog. On activation it sets the localized title, refreshes the base UI and
 * shows a PrefixController, drawn at panel depth 100, with its catalog open.
 */
using UnityEngine;

namespace Rs2 {

	public class DialogPrefixCatalog : DialogBase
	{
        private GameObject prefixControllerObj = null;
        private PrefixController prefixController;

	    public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();
			
			init( L10n.getText( "txt_ui_prefix_catalog" ) , gameObject );
			
			base.uiUpdate();
			
			showPrefixController();
		}
		
		void showPrefixController()
		{
            // prefixControllerObj is passed by reference so activate can assign it; the depth and
            // active-state lines after it depend on that object.
            prefixController = GUIObject.activate<PrefixController>( ref prefixControllerObj , "PrefixController_N" , transform );
            prefixControllerObj.GetComponent<UIPanel>().depth = 100;
            prefixControllerObj.SetActive( true );    
            
            prefixController.openPrefixCatalog();
		}
	}
} // namespace Rs2
