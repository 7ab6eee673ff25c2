/*
 * Drives the rank-up part of the clear result screen through a GuiAnimationEventHandler found on
 * the same object. setAnimationEvent must run first: it caches that handler, marks the
 * ClearRankShow clip skippable and installs the callback, and hide and disableSkipBtn rely on the
 * cached handler. After clearTutorial is called, the rank animation is neither played nor disabled
 * and the panel is not deactivated, though its alpha still changes. An optional eventShowExpGain
 * callback can be raised directly or when skip is pressed.
 */
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 클리어 결과에서 랭크업을 보여줍니다.
    /// </summary>
    public class ClearRankReport : MonoBehaviour
    {
        [SerializeField]
        UIPanel rankPanel;

        [SerializeField]
        Animation rankAnimation;

        GuiAnimationEventHandler _animationEventHandler;

        /// <summary>
        /// Set to true only by clearTutorial and not cleared anywhere in this class.
        /// </summary>
        bool _isTutorial;

        public delegate void CallbackEventShowExpGain();
        public CallbackEventShowExpGain eventShowExpGain;


        //------------------------------------------------------------------------
        /// <summary>
        /// 튜토리얼의 정보를 받아온다
        /// </summary>
        public void clearTutorial()
        {
            _isTutorial = true;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// 애니메이션 이벤트 핸들러에 이벤트를 설정한다.
        /// </summary>
        public void setAnimationEvent(GuiAnimationEventHandler.dAnimationFunc animationEvent)
        {
            // The handler is looked up once; later calls only replace the callback.
            if(null == _animationEventHandler)
            {
                _animationEventHandler = GetComponent<GuiAnimationEventHandler>();
                _animationEventHandler.setSkippableClipName("ClearRankShow");
            }
            _animationEventHandler.animationEvent = animationEvent;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// 클리어 보상 화면을 종료한다.
        /// </summary>
        public void hide()
        {
            _animationEventHandler.playClip("ClearRankHide");
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// 랭크업의 투명도를 조절한다.
        /// </summary>
        public void hideRankPanel(float scale)
        {
            // Outside the tutorial the rank animation is disabled before the alpha is set; in the
            // tutorial only the alpha changes.
            if (false == _isTutorial)
            {
                rankAnimation.enabled = false;
            }
            rankPanel.alpha = scale;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// 랭크 패널을 비활성화한다.
        /// </summary>
        public void deactiveRankPanel()
        {
            if (false == _isTutorial)
            {
                rankPanel.gameObject.SetActive(false);
            }
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// 랭크 애니메이션을 재생한다.
        /// </summary>
        public void showRankObject()
        {
            if (false == _isTutorial)
            {
                rankAnimation.Play("ResultRankAni");
            }
        }

        public void disableSkipBtn()
        {
            _animationEventHandler.disableSkipBtn();
        }

        public void showRaidExpGain()
        {
            if (eventShowExpGain != null)
            {
                eventShowExpGain();
            }
        }

     
        public void showDailyGoldWhenSkipPressed()
        {
            if (eventShowExpGain != null)
            {
                // The skip action is installed only when a listener is set at this moment.
                _animationEventHandler.doWhenSkip = invokeShowExpGain;
            }
        }

        /// <summary>
        /// Skip-time wrapper that raises eventShowExpGain.
        /// </summary>
        void invokeShowExpGain()
        {
            eventShowExpGain();
        }
    }

}
