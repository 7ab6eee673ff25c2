/*
 * Declares the controller's state, the UI references set in the inspector and the enums that turn
 * byte fields from dialog table rows into cases. The queue and current-line fields carry the
 * sequence between nextDialog and updateDialog. The timing fields (text length, voice length,
 * per-character wait) are written while a line is drawn and read by waitAndNextDialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rs2;
using Schemas;
using Rs2.Protocol;

namespace Rs2
{
    public partial class DialogEventController : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private Camera npcTalkCamera;
        [SerializeField]
        private float autoPagingDelay;
        [SerializeField]
        private DialogGUIs guiLinkers;
        /// <summary>
        /// Tag in the talk text that updateTalk turns into a newline.
        /// </summary>
        [SerializeField]
        private string newLineTag;
        [SerializeField]
        private string playerTag;

        private bool _isStarted;
        private Avatar _activeAvatar;
        /// <summary>
        /// Lines not yet shown; nextDialog dequeues one per page.
        /// </summary>
        private Queue<DialogGroupTemplate> _dialogEvents = new Queue<DialogGroupTemplate>();
        private DialogGroupTemplate _currentEvent;
        /// <summary>
        /// Set once the reward step has run, so further page requests after the last line do
        /// nothing; cleared when the next dialog starts.
        /// </summary>
        private bool _isDialogFinished;
        private bool _isPlaying;
        private System.DateTime lastUpdateTime;
        private int dialogRewardGroup;
        private DialogEventType _currnetEventType;
        private GUIDepthObject _GUIDepthObject;
        /// <summary>
        /// Non-null turns on voice playback and voice-based auto-play timing.
        /// </summary>
        private GameObject _dialogVoice;
        /// <summary>
        /// The single pending auto-advance, stopped before a new one starts.
        /// </summary>
        private Coroutine _waitAndNextDialogCoroutine;
        /// <summary>
        /// Seconds of auto-play wait per character of the talk text.
        /// </summary>
        private float _waittimePerText;
        /// <summary>
        /// Character count of the current talk text after tag replacement.
        /// </summary>
        private int _textLength;
        /// <summary>
        /// Clip length of the current voice, or 0 when none is known.
        /// </summary>
        private float _voiceLength;
        private readonly float EFFECT_FADE_INOUT_TIME;
        private readonly float EFFECT_FLASH_TIME;

        #endregion Fields

        #region GUIs

        [System.Serializable]
        public struct DialogGUIs
        {
            public GameObject baseRoot;
            public GUIEpidoseName episodeName;
            public GUILocalName localName;
            public UITexture bgTexture; //배경 이미지 변경
            public GUIAvatar left;
            public GUIAvatar right;
            public GameObject[] objTalkBox;
            public UILabel dialogText;

            public UISprite dim; //타입에 따라 화면 전체 밝기 바뀜
            public GameObject next;
            public GameObject skip;
            public UIToggle autoPlayToggle;

            public GameObject rewardPopupRoot;
            public string rewardPopupName;
        }

        [System.Serializable]
        public struct GUIEpidoseName
        {
            public GameObject root;
            public UILabel mainName;
            public UILabel subName;
            public TweenScale[] tweenScals;
            public TweenAlpha[] tweenAlphas;

            /// <summary>
            /// Does nothing when root is unset. Otherwise it shows the card and restarts every
            /// scale and alpha tween from its beginning.
            /// </summary>
            public void updateContents(string main, string sub)
            {
                if (null == root)
                    return;

                root.SetActive(true);
                mainName.text = main;
                subName.text = sub;

                foreach (TweenScale t in tweenScals)
                {
                    t.ResetToBeginning();
                    t.Play(true);
                }

                for (int i = 0; i < tweenAlphas.Length; ++i)
                {
                    TweenAlpha t = tweenAlphas[i];
                    t.ResetToBeginning();
                    t.Play(true);
                }
            }

            public void hide()
            {
                if (null == root)
                    return;

                root.SetActive(false);
            }
        }

        [System.Serializable]
        public struct GUILocalName
        {
            public GameObject root;
            public UILabel name;
            public UILabel sub;
            public TweenAlpha tAlpha;
            public GameObject splitLine; //type 1, 2 이면 hide

            /// <summary>
            /// An empty subtitle disables the sub label and hides the split line. The alpha tween
            /// is reset to its start each time.
            /// </summary>
            public void updateContents(string strTitle, string strSubTitle)
            {
                root.SetActive(true);
                name.text = strTitle;

                if (false == string.IsNullOrEmpty(strSubTitle))
                {
                    sub.enabled = true;
                    sub.text = strSubTitle;
                }
                else
                {
                    sub.enabled = false;
                    splitLine.SetActive(false);
                }

                tAlpha.enabled = true;
                tAlpha.ResetToBeginning();
            }

            public void hide()
            {
                root.SetActive(false);
            }
        }

        [System.Serializable]
        public struct GUIAvatar
        {
            public GameObject root;
            public UITexture texture;
            public UITexture nameBox;
            public UILabel name;

            /// <summary>
            /// Toggles the texture, name box and label objects, but not root.
            /// </summary>
            public void activateUIs(bool on)
            {
                texture.gameObject.SetActive(on);
                nameBox.gameObject.SetActive(on);
                name.gameObject.SetActive(on);
            }
        }

        #endregion GUIs

        #region Enums

        /// <summary>
        /// Byte values of front_layer_color; getFrontLayerColor maps them to black, red or white.
        /// </summary>
        private enum DialogFxColor : byte
        {
            NotUse = 0,
            Dark = 1,
            Red = 2,
        }

        /// <summary>
        /// Values of avatar_position; anything other than Left is drawn on the right.
        /// </summary>
        private enum AvatarPosition
        {
            Invalid = 0,
            Left = 1,
            Right = 2,
        }

        /// <summary>
        /// Values of avatar_type; the two narration types hide both portraits.
        /// </summary>
        private enum AvatarType
        {
            Invalid = 0,
            PC = 1,
            NPC = 2,
            NarrationSmall = 3,
            NarrationBig = 4,
        }

        /// <summary>
        /// Values of monologue; Use hides the side that is not speaking.
        /// </summary>
        private enum Monologue
        {
            NotUse = 0,
            Use = 1,
        }

        /// <summary>
        /// Values of display_type; anything other than None is drawn as a title card with no talk
        /// box.
        /// </summary>
        private enum DialogDisplayType
        {
            None = 0,
            EpisodeName = 1,
            LocalName = 2,
        }

        /// <summary>
        /// Values of illust_effect, applied to the speaker's portrait.
        /// </summary>
        private enum IllustEffect
        {
            None = 0,
            Shake = 1,
            FadeIn = 2,
            FadeOut = 3,
        }

        /// <summary>
        /// Values of bg_layer_effect, applied to the dim layer's alpha.
        /// </summary>
        private enum FrontLayerEffect
        {
            None = 0,
            Flash = 1,
            FadeIn = 2,
            FadeOut = 3,
        }
        #endregion Enums
    }
}
