/*
 * Keeps the three latest lobby chat lines in a fixed array, with the newest in slot 0, and writes
 * them into a label with the oldest first. updateMessage shifts the older entries down and drops
 * the oldest. It then stores the new text, redraws the label and turns on the dim sprite only when
 * the label has text. show and hide change visibility by scaling the transform, not by
 * deactivating it, and record the state in isHidden.
 */
using UnityEngine;
using System.Text;

namespace Rs2
{
    public class ChatLobbyMessage : MonoBehaviour
    {
        [SerializeField]
        UILabel lobbyChatLabel;
        [SerializeField]
        UISprite dimSprite;

        public bool isHidden { get; private set; }
        string[] _messages;
        StringBuilder _sb;

        void Awake()
        {
            // The lobby shows the last three messages.
            _messages = new string[3];
            _sb = new StringBuilder();
        }

        public void updateMessage(ChatRecord chatRecord)
        {
            sortMessage();

            if (chatRecord.isSystemMessage())
            {
                _messages[0] = chatRecord.message;
            }
            else
            {
                _messages[0] = ChatManager.makeChatMessage(chatRecord);
            }

            showMessage();
            dimSprite.enabled = !string.IsNullOrEmpty(lobbyChatLabel.text);
        }

        public void show()
        {
            transform.localScale = Vector.one3;
            isHidden = false;
        }

        public void hide()
        {
            transform.localScale = Vector.zero3;
            isHidden = true;
        }

        void sortMessage()
        {
            // Each entry moves one slot toward the end and the last is overwritten, which leaves
            // slot 0 free; for example [a,b,c] becomes [a,a,b] before slot 0 is replaced.
            int i = _messages.Length - 1;
            while (i > 0)
            {
                _messages[i] = _messages[i - 1];
                i--;
            }
        }

        void showMessage()
        {
            // The loop runs from the oldest slot, so the newest line ends up at the bottom;
            // [new,b,c] renders as c, b, new. Slot 0 gets no line break, so the text has no
            // trailing newline.
            for (int i = _messages.Length - 1; i >= 0; i--)
            {
                string msg = _messages[i];

                if (string.IsNullOrEmpty(msg))
                    continue;

                if (i == 0)
                {
                    _sb.Append(msg);
                }
                else
                {
                    _sb.AppendLine(msg);
                }
            }

            lobbyChatLabel.text = _sb.ToString();
            // Clears the shared builder for the next redraw.
            _sb.Length = 0;
        }
    }
}
