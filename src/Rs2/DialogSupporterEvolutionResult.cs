/*
 * Displays the result of a supporter evolution as a panel showing avatar cards for the supporter
 * before and after, with a title and message chosen from the new supporter's group index. Each
 * time the object is enabled it restarts its particle effects, animations, tweens and sound, and
 * advances the supporter-evolve tutorial if it is running. Closing, whether from the depth
 * object's close event or a direct gevClose call, runs an optional reload callback and then
 * deactivates the panel.
 */
namespace Rs2
{
    public class DialogSupporterEvolutionResult : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField] private UnityEngine.Transform transformBefore;
        [UnityEngine.SerializeField] private UnityEngine.Transform transformAfter;
        [UnityEngine.SerializeField] private UILabel menuTitle;
        [UnityEngine.SerializeField] private UILabel resultMessage;
        [UnityEngine.SerializeField] private TweenScale tweenScale;
        [UnityEngine.SerializeField] private TweenAlpha tweenAlpha;
        [UnityEngine.SerializeField] private UnityEngine.ParticleSystem[] fxParticles;
        [UnityEngine.SerializeField] private UnityEngine.Animation[] fxAnimations;
        [UnityEngine.SerializeField] private string animationName;
        private UnityEngine.GameObject _avatarCardObjectBefore;
        private UnityEngine.GameObject _avatarCardObjectAfter;
        private AvatarCard _avatarCardBefore;
        private AvatarCard _avatarCardAfter;
        private System.Action reloadAvatar;

        private void Awake()
        {
            GUIDepthObject depthObject = gameObject.GetComponent<GUIDepthObject>();
            // Awake expects a GUIDepthObject on the same GameObject and routes its close event
            // into the same path as gevClose.
            depthObject.closeEvent = new System.Action(OnCloseClicked);
        }

        private void OnEnable()
        {
            UnityEngine.ParticleSystem[] particles = fxParticles;
            for (int i = 0; i < particles.Length; i++)
            {
                UnityEngine.ParticleSystem particle = particles[i];
                // Clearing before playing drops particles left over from an earlier showing, since
                // OnEnable runs again whenever the panel is reactivated.
                particle.Clear();
                particle.Play();
            }
            for (int j = 0; j < fxAnimations.Length; j++)
            {
                UnityEngine.Animation animation = fxAnimations[j];
                animation.Rewind();
                animation.Play();
            }
            tweenAlpha.ResetToBeginning();
            tweenAlpha.Play(true);
            tweenScale.ResetToBeginning();
            tweenScale.Play(true);
            // Stopping first restarts the sound rather than layering a second copy over one that
            // is still playing.
            MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Level up_Battle_001");
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Level up_Battle_001");
            // The tutorial check runs as a coroutine so it can wait without blocking the effects
            // started above.
            base.StartCoroutine(tutorialSupporterEvolve());
        }

        public void setReloadAvatar(System.Action action)
        {
            reloadAvatar = action;
        }

        public void setBeforeInfo(Supporter supporter)
        {
            _avatarCardBefore = GUIObject.activate<AvatarCard>(ref _avatarCardObjectBefore, "AvatarCard", transformBefore);
            _avatarCardBefore.updateSupporterContents(supporter.npcTemplate, supporter, true);
        }

        public void setAfterInfo(Supporter supporter)
        {
            _avatarCardAfter = GUIObject.activate<AvatarCard>(ref _avatarCardObjectAfter, "AvatarCard", transformAfter);
            _avatarCardAfter.updateSupporterContents(supporter.npcTemplate, supporter, true);
            // A remainder of 1 counts as a grade-up; any other remainder names the evolution
            // stage, with 0 mapped to 5. For example, groupIndex 7 gives stage 2, and groupIndex
            // 10 gives stage 5.
            if (supporter.groupIndex % 5 == 1)
            {
                menuTitle.text = L10n.getText("txt_ui_succeed_gradeup");
                resultMessage.text = L10n.getText("txt_msg_succeed_gradeup");
            }
            else
            {
                int evolutionStage = 5;
                if (supporter.groupIndex % 5 != 0)
                {
                    evolutionStage = supporter.groupIndex % 5;
                }
                menuTitle.text = L10n.getText("txt_ui_succeed_evolute");
                resultMessage.text = string.Format(L10n.getText("txt_msg_succeed_evolute"), evolutionStage);
            }
        }

        private System.Collections.IEnumerator tutorialSupporterEvolve()
        {
            // Without a TutorialManager instance the coroutine ends at once.
            if (!MonoSingleton<TutorialManager>.hasInstance())
            {
                yield break;
            }
            if (MonoSingleton<TutorialManager>.instance.isPlaying(Rs2.Protocol.TutorialCategory.supporterEvolve))
            {
                // Waiting 0.8 seconds lets the result panel appear before the tutorial moves on.
                yield return new UnityEngine.WaitForSeconds(0.8f);
                MonoSingleton<TutorialManager>.instance.tryNextStep();
            }
        }

        public void gevClose()
        {
            // The callback is optional and stays null unless setReloadAvatar was called.
            if (reloadAvatar != null)
            {
                reloadAvatar();
            }
            // Only deactivating the panel, rather than destroying it, lets the next activation
            // replay the effects through OnEnable.
            gameObject.SetActive(false);
        }

        private void OnCloseClicked()
        {
            gevClose();
        }
    }
}
