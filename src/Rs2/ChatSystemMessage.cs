/*
 * Shows a chat record's message text in the linked label, doing nothing when the label or the
 * record is null.
 */
using UnityEngine;

namespace Rs2
{
    public class ChatSystemMessage : MonoBehaviour
    {
        [SerializeField]
        private GUIChatSystemMessage guiLinker;

        public void updateMessage(ChatRecord chatRecord, bool reposiotionTable)
        {
            if (null == guiLinker.message)
            {
                return;
            }

            if (chatRecord == null)
            {
                return;
            }

            guiLinker.message.text = chatRecord.message;

            if (reposiotionTable)
            {
                // Expects the parent object to carry a UITable; setting the flag makes it lay out
                // its rows again.
                transform.parent.GetComponent<UITable>().repositionNow = true;
            }
        }
    } //end of class

} //end of namespace
