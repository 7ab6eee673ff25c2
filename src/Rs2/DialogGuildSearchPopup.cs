/*
 * Drives a guild-name search popup. On enable it empties the text input and drops any listed
 * results. A search of at least two characters asks the session manager for a guild and shows the
 * reply as a single list row. Join and info clicks on rows are passed outward through this
 * component's events. Closing raises the close event before deactivating the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class DialogGuildSearchPopup : MonoBehaviour
    {
        [SerializeField]
        private GUIGuildSearch guiLinker;

        private string defaultSearchName = string.Empty;
        private List<DialogGuildListItem> guildItems = new List<DialogGuildListItem>();

        /// <summary>
        /// These events start with empty handlers, so raising them with no subscribers needs no
        /// null check.
        /// </summary>
        public event Action<Protocol.GuildSimpleInfo> eventSubscription = (guildInfo) => { };
        public event Action<Protocol.GuildSimpleInfo> eventShowGuildInfo = (guildInfo) => { };
        public event Action eventClosePopup = () => { };

        private void OnEnable()
        {
            resetInput();
            clearList();
        }

        private void resetInput()
        {
            // Only the first non-empty input value is kept in defaultSearchName; later enables
            // leave it unchanged.
            if (string.IsNullOrEmpty(defaultSearchName) == true)
            {
                defaultSearchName = guiLinker.inputName.value;
            }

            guiLinker.inputName.value = string.Empty;
        }

        private void clearList()
        {
            // Handlers are detached before the list is cleared so that old rows stop forwarding
            // clicks into this popup.
            for (int i = 0; i < guildItems.Count; ++i)
            {
                guildItems[i].eventJoinGuild -= trySubscription;
                guildItems[i].eventShowInfo -= tryShowGuildInfo;
            }
            guildItems.Clear();

            guiLinker.gridCtrl.removeAllItem();
        }

        private void trySubscription(Protocol.GuildSimpleInfo guildInfo)
        {
            eventSubscription(guildInfo);
        }

        private void tryShowGuildInfo(Protocol.GuildSimpleInfo guildInfo)
        {
            eventShowGuildInfo(guildInfo);
        }

        private void reqSearchGuild(string targetGuildName)
        {
            // Each search replaces the previous results.
            clearList();

            MonoSingleton<SessionManager>.instance.findGuild(Singleton<Account>.instance.id, targetGuildName, (result, value, retryCallback) =>
            {
                // On failure the result and retry callback go to the session manager's error
                // handling, and no row is added.
                if (SessionManager.isOK(result) == false)
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback);
                    return;
                }

                // Each successful reply adds exactly one row, wired to the same forwarders that
                // clearList later removes.
                GameObject guildCreator = guiLinker.gridCtrl.addItem(false);
                DialogGuildListItem guildListItem = guildCreator.GetComponent<DialogGuildListItem>();
                guildListItem.eventJoinGuild += trySubscription;
                guildListItem.eventShowInfo += tryShowGuildInfo;
                guildListItem.setGuildInfo(value, DialogGuildListItem.ShowType.ReCmdOrSearch);

                guildItems.Add(guildListItem);

                guiLinker.gridCtrl.reposition();
                guiLinker.scrollView.ResetPosition();
            });
        }

        public void gevSearchGuild()
        {
            string strGuildName = guiLinker.inputName.value;
            // For example, "A" (length 1) shows the limit message, while "AB" starts a search.
            if (strGuildName.Length < 2)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_insert_limits"));
                return;
            }

            reqSearchGuild(strGuildName);
        }

        public void gevClose()
        {
            // Listeners are notified while the popup is still active, before the object is hidden.
            eventClosePopup();

            gameObject.SetActive(false);
        }

        [Serializable]
        private struct GUIGuildSearch
        {
            public UIInput inputName;
            public GridController gridCtrl;
            public UIScrollView scrollView;
        }
    }
}
