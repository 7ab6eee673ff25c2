/*
 * Shows a popup listing the packages that share a group with a given package code. update sets the
 * title, keeps only PackageTable templates in that group, and passes them to updateItems.
 * updateItems drops duplicates, rebuilds the grid with one PackageItemIcon cell per package, then
 * lays the grid out. Each enable replays the scale tween from its start. Closing, whether through
 * the GUIDepthObject close event or gevClose, resets the scroll view and deactivates the object.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Rs2
{
	public class PackageItemList : MonoBehaviour
	{
		//----------------------------------------------------------
		#region fields

		//	Fields (inspector)
		[SerializeField] UILabel			title;
		[SerializeField] TweenScale			tweenScale;
		[SerializeField] UIScrollView		scrollView;
		[SerializeField] GridController		gridController;
			
		List<PackageTemplate>	packageList = new List<PackageTemplate>();

		#endregion

		//----------------------------------------------------------
		#region Unity event functions

		void Awake()
		{
            // A GUIDepthObject must be on the same GameObject; if it is missing, GetComponent
            // returns null and the assignment below throws.
            GUIDepthObject gUIDepthObject = gameObject.GetComponent<GUIDepthObject>();
            gUIDepthObject.closeEvent = OnClickClose;
        }

        void OnEnable ()
        {
            // Rewinding before Play makes every reopen animate from the starting scale instead of
            // staying at the end state.
            tweenScale.ResetToBeginning ();
            tweenScale.Play (true);
        }
        #endregion

        //----------------------------------------------------------
        #region public functions

        public void update (DataCode.Value packageCode, string packageName )
		{
            // update title
            title.text = packageName;

            // get package list
            int packageGroup = PackageGroupCode.getPackageGroup (packageCode);
            List<PackageTemplate> templates = new List<PackageTemplate>();
            foreach (var packageItem in PackageTable.instance.templates)
            {
                // Templates from other groups are skipped, and matches keep the table's order.
                if (packageItem.group != packageGroup )
                     continue;
                templates.Add (packageItem);
            }

            updateItems (templates);
        }

		void updateItems( List<PackageTemplate> packageItems )
		{
			packageList.Clear();

			int count = packageItems.Count;
			for( int i = 0; i < count; ++i )
			{
			 	PackageTemplate item = packageItems[i];

			 	// Keeps only the first copy of each template, so input [A, B, A] becomes [A, B];
			 	// Contains is a linear scan, so this step is quadratic in the list size.
			 	if( packageList.Contains( item ) == false )
			 		packageList.Add( item );
			}

			// Old cells are removed first so the grid holds exactly one cell per entry in
			// packageList.
			gridController.removeAllItem();

			count = packageList.Count;
			for( int i = 0; i < count; ++i )
			{
				GameObject go = gridController.addItem(false);

				PackageItemIcon icon = go.GetComponent<PackageItemIcon>();					
				icon.update(packageList[i]);
			}

			// Layout runs once, after all cells are added.
			gridController.reposition();
		}

		public void gevClose()
		{
            // The scroll position is reset before hiding, so the next open starts from the scroll
            // view's initial position.
            scrollView.ResetPosition ();
            this.gameObject.SetActive (false);
        }

        void OnClickClose ()
        {
            gevClose ();
        }
		#endregion
	}
}
