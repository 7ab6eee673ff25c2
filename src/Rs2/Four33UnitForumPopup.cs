using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 画像掲示板 popup: the web board of one unit, opened in a web view.
    /// </summary>
    public class Four33UnitForumPopup : MonoBehaviour
    {
        [SerializeField]
        private WebViewSprite webViewSprite;

        /// <summary>
        /// 画像掲示板を開く: the board of unitCode for the board kind type, as the active avatar.
        /// </summary>
        public void open( DataCode.Value unitCode, Rs2.UnitforumType type )
        {
            var account = Singleton<Account>.instance;
            var avatar = account.activeAvatar;

            string url = Pelvedex.getUnitforumUrl( ( (int)unitCode ).ToString(), ( (int)type ).ToString(), account.id.ToString(), avatar.name, avatar.currentLevel.ToString() );

            gameObject.SetActive( true );
            webViewSprite.open( url );
        }

        public void gevClose()
        {
            webViewSprite.close();
            gameObject.SetActive( false );
        }
    }
}
