/*
 * Owns one damage meter dialog, loaded once in Init from the CommonDamageMeter GUI resource and
 * parented under this singleton's object. toggleDamageMeter alternates between showDamageMeter and
 * back, recording which it did in wasDamageMeterOpened. Showing first closes the chat dialog when
 * a chat manager exists and reports its window open, then activates the dialog if needed and
 * refreshes its content.
 */
using UnityEngine;

namespace Rs2
{
    public class CommonDamageMeter : MonoSingleton<CommonDamageMeter>
    {
        public DialogDamageMeter damageMeter { get; private set; }
        public bool wasDamageMeterOpened { get; private set; }

        public override void Init()
        {
            loadResource();
        }

        /// <summary>
        /// The flag tracks only calls made through this method; calling showDamageMeter or back
        /// directly leaves it unchanged.
        /// </summary>
        public void toggleDamageMeter()
        {
            if (wasDamageMeterOpened == true)
            {
                back();
                wasDamageMeterOpened = false;
            }
            else
            {
                // 출력하기 전에 열려있는 창은 닫아준다.
                showDamageMeter();
                wasDamageMeterOpened = true;
            }
        }

        public void showDamageMeter()
        {
            // 출력하기전에 채팅이 보여지고 있다면 닫아준다.
            if (MonoSingleton<ChatManager>.hasInstance() == true)
            {
                if (MonoSingleton<ChatManager>.instance.wasChatWindowOpened == true)
                {
                    MonoSingleton<ChatDialogManager>.instance.closeChatDialog();
                }
            }

            // 이미 열려있는 경우에는 갱신만 시켜준다.
            if (damageMeter.gameObject.activeInHierarchy == false)
            {
                damageMeter.gameObject.SetActive(true);
            }
            damageMeter.updateContent();
        }

        public void back()
        {
            if (damageMeter != null)
            {
                damageMeter.backBtnAction();
            }
        }

        private void loadResource()
        {
            // Returns early when the dialog already exists, so a repeated Init does not load a
            // second copy.
            if (damageMeter != null)
                return;
            GameObject prefab = MonoSingleton<ResourceManager>.instance.loadGui("CommonDamageMeter");
            if (prefab == null)
                return;

            prefab.transform.parent = gameObject.transform;

            damageMeter = prefab.GetComponent<DialogDamageMeter>();
        }
    }
}
