/*
 * Connects an Animation component to callbacks and a skip button. gavEvent forwards to the
 * animationEvent delegate, while gevSkip runs doWhenSkip, jumps the clip named by
 * setSkippableClipName to a set frame and hides the skip button. setSkippableClipName must be
 * called before a skip, since the jump looks the clip up by that name.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
  public class GuiAnimationEventHandler : MonoBehaviour
  {
    public GuiAnimationEventHandler.dAnimationFunc animationEvent;
    public GuiAnimationEventHandler.dAnimationFunc doWhenSkip;
    [SerializeField]
    private int skipDestinationFrame;
    [SerializeField]
    private UIButton skipBtn;
    [SerializeField]
    private bool stopSoundWhenSkip;
    private Animation _animation;
    private string _clipName;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
      this._animation = this.GetComponent<Animation>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void gavEvent()
    {
      this.animationEvent();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setSkippableClipName(string clipName)
    {
      this._clipName = clipName;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setSkipButton(UIButton btn)
    {
      this.skipBtn = btn;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void gavPlaySound(string groupName)
    {
      MonoSingleton<AudioManager>.instance.stopEffectSound(groupName);
      MonoSingleton<AudioManager>.instance.playEffectSound(groupName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void enableSkipBtn()
    {
      // Unity's null comparison also treats a destroyed button as missing.
      if ((UnityEngine.Object) null == (UnityEngine.Object) this.skipBtn)
        return;
      // The object is activated before the component is enabled; disableSkipBtn undoes this in
      // reverse order.
      this.skipBtn.gameObject.SetActive(true);
      this.skipBtn.enabled = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void disableSkipBtn()
    {
      if ((UnityEngine.Object) null == (UnityEngine.Object) this.skipBtn)
        return;
      this.skipBtn.enabled = false;
      this.skipBtn.gameObject.SetActive(false);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void playClip(string clipName)
    {
      this._animation.Play(clipName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void rewindClip(string clipName)
    {
      this._animation.Rewind(clipName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void skipAnimation()
    {
      AnimationState animationState = this._animation[this._clipName];
      // Converts the frame to seconds: frame 90 at 30 fps sets time to 3.0 seconds. The float cast
      // keeps the division from truncating.
      animationState.time = (float) this.skipDestinationFrame / animationState.clip.frameRate;
      if (!this.stopSoundWhenSkip)
        return;
      MonoSingleton<AudioManager>.instance.stopCurrentEffectSound();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void gevSkip()
    {
      // The callback runs before the jump, and the button is hidden only after both.
      if (this.doWhenSkip != null)
        this.doWhenSkip();
      this.skipAnimation();
      this.disableSkipBtn();
    }

    public delegate void dAnimationFunc();
  }
}
