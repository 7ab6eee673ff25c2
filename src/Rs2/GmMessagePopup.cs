/*
 * Shows a GM message in a popup: updateData copies the message's title, sender name and contents
 * into the three linked labels. gevClose hides the popup by deactivating its GameObject, which
 * leaves the object in place rather than destroying it.
 */
using UnityEngine;
using System;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
    public class GmMessagePopup : MonoBehaviour
    {
        /// <summary>
        /// Label references set in the Unity inspector.
        /// </summary>
        public GUIGmMessagePopup guiLinker;
        [System.Serializable]
        public struct GUIGmMessagePopup
        {
            public UILabel gmName;
            public UILabel msgTitle;
            public UILabel message;
        }

        public void updateData(GmMessageData data)
        {
            updateContents(data);
        }

        private void updateContents(GmMessageData data)
        {            
            guiLinker.msgTitle.text = data.title;
            guiLinker.gmName.text = data.senderName;            
            guiLinker.message.text = data.contents;
        }

        public void gevClose()
        {
            gameObject.SetActive(false);
        }
    }
}
