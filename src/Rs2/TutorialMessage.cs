/*
 * Shows a tutorial step's localized message over a dimmed backdrop with effects, then hides it and
 * asks the tutorial manager to advance. updateContents fills the label and calls setShow, which
 * toggles the three objects and starts the success coroutine when shown. That coroutine plays the
 * animation and waits in scaled time or, while time is paused, drives the animation and particles
 * by hand.
 */
namespace Rs2 {
#region Using

using UnityEngine;
using System.Collections;

#endregion

public class TutorialMessage : TutorialBase
{
    [SerializeField] private GameObject dim;
    [SerializeField] private GameObject message;
    [SerializeField] private UILabel lblMessage;
    [SerializeField] private GameObject fx;
    [SerializeField] private string animName;
    [SerializeField] private ParticleSystem[] particles;

    private Animation anim;
    private float maxPlayTime;

    protected override void Awake()
    {
        base.Awake();

        anim = GetComponent<Animation>();
        // The clip must only run when showSuccessMessage plays it.
        anim.playAutomatically = false;
    }

    protected override void updateContents(DataCode.Value currCode)
    {
        if (stepData == null)
        {
            setShow(false);
            return;
        }

        lblMessage.text = L10n.getDataCodeName(currCode);

        // A messageTime of zero or less hides everything without starting the coroutine.
        setShow(0.0f < stepData.commonData.messageTime);
    }

    private void setShow(bool value)
    {
        dim.SetActive(value);
        message.SetActive(value);
        fx.SetActive(value);

        if (value)
            StartCoroutine(showSuccessMessage());
    }

    private IEnumerator showSuccessMessage()
    {
        WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();

        MonoSingleton<AudioManager>.instance.playEffectSound("UI_Get_001");

        anim.Play(animName);

        AnimationState animState = anim[animName];

        // Cached on first run as the longest of the clip length and each particle duration, e.g.
        // clip 1.5 and particle 2.0 give 2.0.
        if (maxPlayTime == 0.0f)
        {
            maxPlayTime = animState.length;

            for (int i = 0; i < particles.Length; ++i)
                maxPlayTime = Mathf.Max(maxPlayTime, particles[i].duration);
        }

        for (int i = 0; i < particles.Length; ++i)
            particles[i].time = 0.0f;

        // With timeScale at zero, scaled waits and normal playback stall, so unscaled delta time
        // samples the clip and simulates particles until maxPlayTime passes.
        if (0.0f >= Time.timeScale)
        {
            float time = 0.0f;

            bool playing = true;

            while (playing)
            {
                time += Time.unscaledDeltaTime;

                animState.normalizedTime = time / maxPlayTime;

                anim.Sample();

                for (int i = 0; i < particles.Length; ++i)
                    particles[i].Simulate(Time.unscaledDeltaTime, true, false);

                if (time >= maxPlayTime)
                    playing = false;

                yield return waitFrame;
            }
        }
        else
        {
            // This path waits only the clip length, not maxPlayTime.
            yield return new WaitForSeconds(anim[animName].length);
        }

        setShow(false);

        MonoSingleton<TutorialManager>.instance.tryNextStep();
    }

    private IEnumerator showMessage()
    {
        // Waits messageTime using the same paused and scaled branches.
        float playTime = stepData.commonData.messageTime;

        if (0.0f >= Time.timeScale)
        {
            float time = 0.0f;

            bool playing = true;

            while (playing)
            {
                time += Time.unscaledDeltaTime;

                if (time >= playTime)
                    playing = false;

                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            yield return new WaitForSeconds(playTime);
        }

        setShow(false);

        MonoSingleton<TutorialManager>.instance.tryNextStep();
    }
}
}
