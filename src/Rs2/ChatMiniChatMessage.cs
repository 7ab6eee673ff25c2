/*
 * Shows the latest chat line in a small label and hides it ten seconds after the most recent
 * update. Hiding and showing only change the scale, so the object stays active and its countdown
 * coroutine keeps running. isHidden tracks which of the two states was last applied.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class ChatMiniChatMessage : MonoBehaviour
    {
        [SerializeField]
        UILabel miniChatLabel;

        [SerializeField]
        UISprite miniChatBG;

        public bool isHidden { get; private set; }

        IEnumerator hideMessageCoroutine;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateMessage(ChatRecord chatRecord)
        {
            show();
            if (chatRecord.isSystemMessage())
            {
                miniChatLabel.text = chatRecord.message;
            }
            else
            {
                miniChatLabel.text = ChatManager.makeChatMessage(chatRecord);
            }
            // Re-resolves the background's anchors now that the label text has changed size.
            miniChatBG.ResetAnchors();

            // Stopping the pending countdown restarts the timer. A new message arriving eight
            // seconds after the last one still stays visible for a full ten seconds.
            if (hideMessageCoroutine != null)
            {
                StopCoroutine(hideMessageCoroutine);
            }
            hideMessageCoroutine = hideMessage();
            StartCoroutine(hideMessageCoroutine);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void show()
        {
            // Scale, not SetActive, is used so that coroutines on this object are not stopped.
            transform.localScale = Vector.one3;
            isHidden = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void hide()
        {
            transform.localScale = Vector.zero3;
            isHidden = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator hideMessage()
        {
            yield return new WaitForSeconds(10);
            hide();
        }
    }
}
