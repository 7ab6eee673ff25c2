using UnityEngine;

namespace Rs2
{
    //------- T Y P E S 

    /// <summary>
    /// 시네마 연출 재생 도중 이벤트 전용 시네마 사용하기 위한 클래스
    /// Pause And Resume
    /// </summary>
    public class CinemaStageEventTrigger : MonoBehaviour
    {
        [SerializeField] private int dialogEventGroupId;
        //-------------------------------------------------------------
        void OnEnable()
        {
            // The cutscene may be absent; the dialogue still runs without pausing anything.
            if (MonoSingleton<CinemaManager>.hasInstance())
            {
                MonoSingleton<CinemaManager>.instance.pauseCutScene();
            }

            MonoSingleton<DialogEventManager>.instance.runTalk(dialogEventGroupId, DialogEventType.CutScene, eventFinishedDialogEvent, 0, 0f);
        }

        /// <summary>
        /// Called when the dialogue ends; resumes only if the cinema manager still exists.
        /// </summary>
        private void eventFinishedDialogEvent()
        {
            if (!MonoSingleton<CinemaManager>.hasInstance())
            {
                return;
            }

            MonoSingleton<CinemaManager>.instance.resumeCutScene();
        }
    }
}
