/*
 * Fills a scrollable grid with one development icon per guild hall item and shows the guild's
 * point total, and closing simply deactivates the object. openList stores the controller, cancels
 * any unfinished build and starts createItems, which clears the grid, waits a frame, then adds and
 * sets up one icon per dictionary entry before laying the grid out and resetting the scroll view.
 * The controller must be stored before the coroutine runs, because each icon is handed it.
 */
using System.Collections;
using System.Collections.Generic;
using Rs2;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class GuildHallItemDevelopmentList : MonoBehaviour
	{
		[SerializeField]
		private UIScrollView   _scrollView		    = null;

		[SerializeField]
		private GridController _gridContriller	    = null;

        [SerializeField]
        private UILabel        _guildPointLabel     = null;

        private Coroutine      _createItemsCoroutine= null;

        private GuildHallItemController _guildHallItemController = null;
		
		// -------------------------------------------------------------------------------------------------
		private void Awake()
        {
			GUIDepthObject guiDepth = this.gameObject.GetComponent <GUIDepthObject>();
			// A close raised through the GUIDepthObject on this same object hides the list via
			// gevClose; the component must be present or this throws.
			guiDepth.closeEvent = gevClose;
		}

		// -------------------------------------------------------------------------------------------------
		public void openList(Dictionary<Rs2.GuildHallItemType, Rs2.Protocol.GuildObjectInfo> guildItemInfo, GuildHallItemController controller)
		{
			_guildHallItemController = controller;
            // Stopping a build still in progress keeps two coroutines from adding icons to the
            // same grid together.
            if(null != _createItemsCoroutine)
            {
                this.StopCoroutine(_createItemsCoroutine);
                _createItemsCoroutine = null;
            }
            _createItemsCoroutine = this.StartCoroutine(createItems(guildItemInfo));
            _guildPointLabel.text = L10n.toIntString(Account.instance.guild.guildInfo.guildPoint);
    }

		// -------------------------------------------------------------------------------------------------
		private IEnumerator createItems(Dictionary<Rs2.GuildHallItemType, Rs2.Protocol.GuildObjectInfo> guildItemInfo)
		{
			_gridContriller.removeAllItem();

			// The grid is refilled only from the next frame after it has been cleared.
			yield return null;

			foreach (KeyValuePair<GuildHallItemType, GuildObjectInfo> it in guildItemInfo)
			{
                var guildItem = it.Value;
				GameObject addObject = _gridContriller.addItem();
				GuildHallItemDevelopmentIcon developmentIcon = addObject.GetComponent<GuildHallItemDevelopmentIcon>();
				// Each icon gets the controller before setItemIcon, which also receives this list.
				developmentIcon.setContriller(_guildHallItemController);

				developmentIcon.setItemIcon(guildItem, this);
			}

			// Layout and scroll reset happen once, after every icon exists.
			_gridContriller.reposition();
			_scrollView.ResetPosition();
			// Clearing the handle marks the build finished, so a later openList has nothing to
			// stop.
			_createItemsCoroutine = null;
		}

		// -------------------------------------------------------------------------------------------------
		public void gevClose()
		{
			this.gameObject.SetActive(false);
		}

		// -------------------------------------------------------------------------------------------------
		public void gevHelpPage()
		{
			DialogLobby.instance.gevGuildHallHelpPage();
		}
	}
}
