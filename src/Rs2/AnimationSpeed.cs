/*
 * Plays the attached Animation and, at random intervals between minDuration and maxDuration
 * seconds, gives every animation state a new random playback speed between minSpeed and maxSpeed.
 * Awake stops playback, caches an enumerator over the states and starts the coroutine that does
 * the timing.
 */
namespace Rs2
{
  using System.Collections;
  using System.Collections.Generic;
  using UnityEngine;

  public class AnimationSpeed : MonoBehaviour
  {
    public float minSpeed = 5.0f;

    public float maxSpeed = 5.0f;

    public float minDuration = 1.0f;

    public float maxDuration = 5.0f;

    private Animation _animation;

    private IEnumerator _animStates;

    private void Awake()
    {
      this._animation = this.GetComponent<Animation>();
      this._animation.Stop();
      this._animStates = this._animation.GetEnumerator();
      this.StartCoroutine(this.doRandomPlay());
    }

    private IEnumerator doRandomPlay()
    {
      yield return null;
      this._animation.Play();
      // Starting at zero makes the first frame after Play already assign speeds; with durations 1
      // to 5, each speed set then holds for 1 to 5 seconds.
      float duration = 0.0f;
      while(true)
      {
        yield return null;
        duration -= Time.deltaTime;
        if(duration > 0.0f)
        {
          continue;
        }
        // Rewinds the cached enumerator so each pass visits every state again.
        this._animStates.Reset();
        while(this._animStates.MoveNext())
        {
          AnimationState animState = (AnimationState)this._animStates.Current;
          animState.speed = this.getSpeed();
        }
        duration = this.getDuration();
      }
    }

    private float getSpeed()
    {
      return Random.Range(this.minSpeed, this.maxSpeed);
    }

    private float getDuration()
    {
      return Random.Range(this.minDuration, this.maxDuration);
    }
  }
}
