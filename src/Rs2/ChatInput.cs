/*
 * Takes the text typed into a single-line input field and, when it is submitted, acts on it
 * according to the serialized input type. Message text is censored and handed to the chat dialog
 * controller for confirmation, and channel text asks the chat manager to switch channels. Nothing
 * is submitted while the chat manager is disconnected; a system message is shown instead. Start
 * caches the UIInput, so it must run before editMessage or any submit.
 */
using UnityEngine;

namespace Rs2
{
    public class ChatInput : MonoBehaviour
    {
        public enum ChatInputType
        {
            Message,
            Channel,
            WhisperTarget,
        }

        [SerializeField]
        ChatInputType inputType;

        UIInput _input;

        void Start()
        {
            _input = GetComponent<UIInput>();
            _input.label.maxLineCount = 1;        
            EventDelegate.Add(_input.onSubmit, onSubmit);
        }

        public void editMessage(string text)
        {
            _input.value = text;
            _input.isSelected = true;
        }

        void onSubmit()
        {
            if (!checkConnection())
                return;

            // Symbols are stripped before the emptiness check, so input that holds only markup is
            // ignored.
            string text = NGUIText.StripSymbols(_input.value);

            if (text == string.Empty || text == null)
                return;

            if (inputType == ChatInputType.Message)
                processMessage(text);
            else
            if (inputType == ChatInputType.Channel)
                processChannel(text);
            else
            if (inputType == ChatInputType.WhisperTarget)
                processWhisperTarget(text);

            // The field is cleared only after a real submission; a disconnected or empty submit
            // returns early, so the typed text stays in the field for another try.
            resetInput();
        }

        void processMessage(string text)
        {
            text = ProhibitedWordTable.censorProhibitedChatWord(text);

            // The result is checked again because censoring may leave nothing to send.
            if (!string.IsNullOrEmpty(text))
            {
                ChatDlgCtrl chatDlgCtrl = MonoSingleton<ChatDialogManager>.instance.chatDlgCtrl;
                chatDlgCtrl.confirmChatMessage(text, this);
            }
        }

        void processChannel(string text)
        {
            MonoSingleton<ChatManager>.instance.changeChannel(text);
        }

        void processWhisperTarget(string text)
        {
        }

        void resetInput()
        {
            _input.value = string.Empty;
            _input.isSelected = false;
        }

        bool checkConnection()
        {
            ChatManager chatManager = MonoSingleton<ChatManager>.instance;
            if (chatManager.isConnected == false)
            {
                chatManager.addSystemMessage(L10n.getText("txt_msg_chat_connecting"), true);
                return false;
            }

            return true;
        }
    }
}
