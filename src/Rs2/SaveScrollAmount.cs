/*
 * Remembers how far the user scrolled an NGUI scroll view and restores that offset after the
 * grid's items are rebuilt. Awake caches the panel, grid and their starting values, then hooks the
 * drag events. A drag moves dragState from None to Started to StopMoving, and the offset is
 * recorded only when the view then stops moving. applySavedScrollAmount shifts the view by the
 * stored amount, pushing it further when many items were added, while forceScrollPostion moves the
 * view to an explicit offset from its reset position.
 */
using UnityEngine;

namespace Rs2
{
    public class SaveScrollAmount : MonoBehaviour
    {
        /// <summary>
        /// A drag moves through None, then Started on drag start, then StopMoving on drag finish,
        /// then back to None once motion ends.
        /// </summary>
        enum DragState{ None, Started, Finished, StopMoving }

        UIScrollView	scrollView = null;
        UIPanel			scrollViewPanel = null;
        UIGrid			grid = null;
        /// <summary>
        /// Grid child count taken when the last drag settled; applySavedScrollAmount compares
        /// against it to count added items.
        /// </summary>
        int				prevChildCount = 0;
        /// <summary>
        /// Clip offset at Awake; the saved amount is measured relative to it.
        /// </summary>
        Vector2 		clipOffsetDefault;
        /// <summary>
        /// Captured once in Awake and not refreshed if the panel is resized later.
        /// </summary>
        Vector2			scrollViewSize;
        /// <summary>
        /// Saved scroll offset; a settle writes only the component for the current movement axis.
        /// </summary>
        Vector2			dragedAmount;
        Vector3			scrollViewDefaultLocalPosition;
        DragState 		dragState = DragState.None;
        
        /// <summary>
        /// Expects a UIScrollView on this object with a UIPanel beside it, and uses the first
        /// UIGrid found beneath it.
        /// </summary>
        void Awake()
        {	scrollView = gameObject.GetComponent<UIScrollView>();
            scrollViewPanel = scrollView.GetComponent<UIPanel>();		
            grid = scrollView.GetComponentInChildren<UIGrid>();			
            scrollViewDefaultLocalPosition = scrollView.transform.localPosition;
            clipOffsetDefault = scrollViewPanel.clipOffset;
            scrollViewSize = scrollViewPanel.GetViewSize();				

            scrollView.onStoppedMoving 	+= onStoppedMoving;
            scrollView.onDragStarted 	+= onDragStarted;
            scrollView.onDragFinished 	+= OnDragFinished;
        }

        public void onDragStarted()
        {
            // A new drag start is ignored until the previous drag has fully settled.
            if (DragState.None != dragState)
                return;

            if( null == scrollView)
                return;

            dragState = DragState.Started;
        }

        public void OnDragFinished()
        {	if (DragState.Started != dragState)
                return;

            if( null == scrollView)
                return;

            dragState = DragState.StopMoving;
        }

        public void onStoppedMoving()
        {	
            // Stops that do not follow a finished drag are ignored.
            if(DragState.StopMoving != dragState)
                return;

            if( null == scrollView)
                return;

            // Example: default clip x 0 and current clip x 250 give a saved x of 250.
            if(scrollView.movement == UIScrollView.Movement.Horizontal)
            {
                Vector2 clipOffset	= scrollViewPanel.clipOffset;
                dragedAmount.x 		= clipOffset.x - clipOffsetDefault.x;
            }
            else if( scrollView.movement == UIScrollView.Movement.Vertical)
            {
                Vector2 clipOffset	= scrollViewPanel.clipOffset;
                dragedAmount.y 		= clipOffset.y - clipOffsetDefault.y;
            }

            dragState 			= DragState.None;
            // Snapshot of the item count so a later apply can tell how many items were added.
            prevChildCount 		= (int)grid.transform.childCount;
        }

        public void initSavedScrollAmount()
        {	
            dragedAmount 	= Vector.zero2;
        }

        /// <summary>
        /// Checks run in order: empty grid, nothing saved, content smaller than the view, and only
        /// then is the offset applied.
        /// </summary>
        public void applySavedScrollAmount(bool restrictWithinBounds = true)
        {
            int childCount 			= grid.transform.childCount;
            if( childCount == 0)
            {
                // An empty grid clears the saved amount and puts the view back at its start.
                resetDragAmount();
                return;
            }

            if(dragedAmount == Vector.zero2)
            {
                return;
            }

            // Content that fits inside the view cannot scroll, e.g. width 400 with three cells of
            // 100 needs 300, so the view resets.
            if( scrollView.movement == UIScrollView.Movement.Horizontal
                && scrollViewSize.x >= (grid.cellWidth*childCount))
            {
                resetDragAmount();
                return;
            }

            if( scrollView.movement == UIScrollView.Movement.Vertical
                && scrollViewSize.y >= (grid.cellHeight*childCount))
            {
                resetDragAmount();
                return;
            }

            // Holds the new count minus the old count, so it is positive when items were added.
            int addedCount 			= childCount - prevChildCount;

            if( scrollView.movement == UIScrollView.Movement.Horizontal)
            {
                // Example: view 450 over cell 100 gives 4.5, truncated to 4 fully visible cells;
                // adding 5 items then adds 500 to the saved x.
                float boundaryX			= scrollViewSize.x/grid.cellWidth;
                int contentsCountX		= (int)boundaryX;

                if( addedCount >= contentsCountX )
                    dragedAmount.x 		+= (grid.cellWidth * addedCount );
            }
            else if( scrollView.movement == UIScrollView.Movement.Vertical)
            {
                float boundaryY			= scrollViewSize.y/grid.cellHeight;
                int contentsCountY		= (int)boundaryY;

                if( addedCount >= contentsCountY )
                    dragedAmount.y 		+= (grid.cellHeight * addedCount );
            }

            Transform scrollViewTransform 	= scrollView.transform;
            Vector3 scrollViewLocalPosition	= scrollViewTransform.localPosition;

            // The transform moves opposite to the clip offset, so together they scroll the content
            // without moving it on screen.
            scrollViewTransform.localPosition 	= new Vector3(scrollViewLocalPosition.x - dragedAmount.x,
                scrollViewLocalPosition.y - dragedAmount.y,
                scrollViewLocalPosition.z);

            scrollViewPanel.clipOffset += dragedAmount;

            if(restrictWithinBounds)
            {
                // Clamps the view when the shifted offset lies beyond the content's edges.
                scrollView.RestrictWithinBounds(true);
            }
        }

        /// <summary>
        /// Grid reposition and view reset come first, so postion counts from the start position
        /// rather than adding to the current scroll.
        /// </summary>
        public void forceScrollPostion(Vector2 postion)
        {
            grid.Reposition();
            scrollView.ResetPosition();

            Transform scrollViewTransform 	= scrollView.transform;
            Vector3 scrollViewLocalPosition	= scrollViewTransform.localPosition;

            scrollViewTransform.localPosition 	= new Vector3(scrollViewLocalPosition.x + postion.x,
                scrollViewLocalPosition.y + postion.y,
                scrollViewLocalPosition.z);

            // Signs are the reverse of applySavedScrollAmount: positive postion raises the
            // transform and lowers the clip offset.
            scrollViewPanel.clipOffset -= postion;
        }

        /// <summary>
        /// Clears the saved offset and returns the grid and view to their starting layout.
        /// </summary>
        void resetDragAmount()
        {		
            dragedAmount 	= Vector.zero2;
            grid.Reposition();
            scrollView.ResetPosition();
        }
    }
}
