/*
 * Prepares a one-line nickname field and, on confirmation, rejects empty text or lengths outside 2
 * to 8 before asking the session manager to rename the current account. A successful reply passes
 * the returned nickname to the character-select controller, and any other result code goes to the
 * session manager's error handler along with the retry callback.
 */
using UnityEngine;

namespace Rs2
{
	[RequireComponent(typeof(UIInput))]
	public class CreateNickName : MonoBehaviour
	{
		UIInput mInput;
		public CharacterSelectSceneController ctrl;
		void Awake()
		{
			mInput = GetComponent<UIInput>();

			mInput.label.maxLineCount = 1;
			mInput.value = string.Empty;
			mInput.defaultText = L10n.getText("txt_msg_name_input_normal");

			mInput.onValidate += StringValidator.nicknameValidate;
		}

		public void gevOK_CreateNicName()
		{
			if (string.IsNullOrEmpty(mInput.value)) {
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_input_empty"), null);
				return;
			}

			// A 1-character or a 9-character name gets the same message and has the field cleared.
			if (mInput.value.Length < 2) {
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_name_input"), null);
				mInput.value = string.Empty;
				return;
			}

			if (mInput.value.Length > 8) {
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_name_input"), null);
				mInput.value = string.Empty;
				return;
			}

			MonoSingleton<SessionManager>.instance.changeNickname(Singleton<Account>.instance.id, mInput.value, (requestResultCode, result, retryCallback) => {
				if (SessionManager.isOK(requestResultCode)) {
					// Reload character info
					ctrl.setAvatarInfoAfterSettingNick(result.nickname);
				} else {
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				}
			});
		}
	}
}
