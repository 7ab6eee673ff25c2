// Stand-in for NGUI's tweens (UITweener, TweenScale, TweenAlpha, TweenPosition, TweenColor,
// TweenTransform), AnimatedAlpha, RealTime and the frame animations (UISpriteAnimation,
// UI2DSpriteAnimation): a tween moves its value from 'from' to 'to' over frames of
// UnityEngine.Time, then runs onFinished and turns itself off.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	/// <summary>The tween whose onFinished list is running.</summary>
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	/// <summary>Applies the easing twice, for a sharper start or end.</summary>
	public bool steeperCurves = false;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1000f;
	float mFactor = 0f;

	/// <summary>Change of the factor per second; its sign is the direction of play.</summary>
	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	protected virtual void Start() { Update(); }

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;

		if (!mStarted)
		{
			delta = 0f;
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime) return;

		mFactor += duration == 0f ? 1f : amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;

			if (current != this)
			{
				UITweener before = current;
				current = this;
				try
				{
					EventDelegate.Execute(onFinished);
				}
				finally
				{
					current = before;
				}
			}
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	/// <summary>Puts the tween at a point: factor 0 is 'from', 1 is 'to', through the easing and the curve.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		val = Ease(val);
		if (steeperCurves) val = Ease(val);
		if (animationCurve != null) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	float Ease(float f)
	{
		switch (method)
		{
			case Method.EaseIn: return f * f;
			case Method.EaseOut: return 1f - (1f - f) * (1f - f);
			case Method.EaseInOut: return f * f * (3f - 2f * f);
			default: return f;
		}
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	/// <summary>Plays from where it stands towards 'to' (forward) or 'from'.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		Update();
	}

	/// <summary>Back to the start of the current direction, waiting for the delay again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

	/// <summary>Gets (or adds) the tween on the object and starts it forward from 0 over the duration.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }
}

/// <summary>Tweens the alpha of the widget or panel on its object.</summary>
public class TweenAlpha : UITweener
{
	[Range(0f, 1f)] public float from = 1f;
	[Range(0f, 1f)] public float to = 1f;

	public float value
	{
		get
		{
			UIRect rect = GetComponent<UIRect>();
			return rect != null ? rect.alpha : 1f;
		}
		set
		{
			UIRect rect = GetComponent<UIRect>();
			if (rect != null) rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }
}

/// <summary>Tweens the colour of the widget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			return widget != null ? widget.color : Color.white;
		}
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null) widget.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }
}

/// <summary>Moves, turns and scales its object from one transform's place to another's.</summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	Vector3 mPos;
	Quaternion mRot;
	Vector3 mScale;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		if (from == null || from == transform)
		{
			// No other start: the object's own place at the start of the tween is kept.
			if (factor == 0f || mScale == Vector3.zero)
			{
				mPos = transform.position;
				mRot = transform.rotation;
				mScale = transform.localScale;
			}
			transform.position = Vector3.Lerp(mPos, to.position, factor);
			transform.rotation = Quaternion.Slerp(mRot, to.rotation, factor);
			transform.localScale = Vector3.Lerp(mScale, to.localScale, factor);
			return;
		}
		transform.position = Vector3.Lerp(from.position, to.position, factor);
		transform.rotation = Quaternion.Slerp(from.rotation, to.rotation, factor);
		transform.localScale = Vector3.Lerp(from.localScale, to.localScale, factor);
	}

	public static TweenTransform Begin(GameObject go, float duration, Transform from, Transform to)
	{
		TweenTransform comp = Begin<TweenTransform>(go, duration);
		comp.from = from;
		comp.to = to;
		comp.mScale = Vector3.zero;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Keeps the alpha of the widget or panel on its object at its own value (set by an animation).</summary>
public class AnimatedAlpha : MonoBehaviour
{
	[Range(0f, 1f)] public float alpha = 1f;

	void LateUpdate()
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = alpha;
	}
}

/// <summary>Time that the time scale does not slow down.</summary>
public class RealTime : MonoBehaviour
{
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

/// <summary>Plays the pictures of an atlas whose names start with namePrefix on the sprite of its object.</summary>
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	public int framerate = 30;
	public string namePrefix = "";
	public bool loop = true;
	public bool ignoreTimeScale = true;

	List<string> mSpriteNames = new List<string>();
	int mIndex = 0;
	float mDelta = 0f;
	bool mActive = true;

	public int frames { get { return mSpriteNames.Count; } }

	public bool isPlaying { get { return mActive; } }

	void Start() { RebuildSpriteList(); }

	void Update()
	{
		if (!mActive) return;
		if (mSpriteNames.Count < 2 || framerate == 0)
		{
			mActive = false;
			return;
		}
		mDelta += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float rate = 1f / framerate;
		while (rate < mDelta && mActive)
		{
			mDelta -= rate;
			if (++mIndex >= mSpriteNames.Count)
			{
				mIndex = 0;
				mActive = loop;
			}
			if (mActive) GetComponent<UISprite>().spriteName = mSpriteNames[mIndex];
		}
	}

	void RebuildSpriteList()
	{
		mSpriteNames.Clear();
		UISprite sprite = GetComponent<UISprite>();
		if (sprite == null || sprite.atlas == null) return;
		foreach (string name in sprite.atlas.GetListOfSprites())
			if (string.IsNullOrEmpty(namePrefix) || name.StartsWith(namePrefix)) mSpriteNames.Add(name);
		mSpriteNames.Sort(string.CompareOrdinal);
	}

	public void Play() { mActive = true; }

	public void Pause() { mActive = false; }

	public void ResetToBeginning()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null && mSpriteNames.Count > 0) sprite.spriteName = mSpriteNames[0];
	}
}

/// <summary>Plays a list of Unity sprites on the UI2DSprite of its object.</summary>
public class UI2DSpriteAnimation : MonoBehaviour
{
	public int framerate = 20;
	public bool ignoreTimeScale = true;
	public bool loop = true;
	public Sprite[] frames;

	int mIndex = 0;
	float mNextFrame = 0f;

	/// <summary>Playing while enabled; one without frames, or a non-looping one past its last frame, stops.</summary>
	public bool isPlaying { get { return enabled; } }

	public void Play()
	{
		if (frames == null || frames.Length == 0) return;
		enabled = true;
		mNextFrame = Now() + (framerate > 0 ? 1f / framerate : 0f);
		ShowFrame();
	}

	public void Pause() { enabled = false; }

	public void ResetToBeginning()
	{
		mIndex = 0;
		mNextFrame = Now() + (framerate > 0 ? 1f / framerate : 0f);
		ShowFrame();
	}

	void Start() { Play(); }

	void Update()
	{
		if (frames == null || frames.Length == 0)
		{
			enabled = false;
			return;
		}
		if (framerate <= 0) return;

		float time = Now();
		if (time < mNextFrame) return;
		mNextFrame = time + 1f / framerate;
		if (mIndex + 1 >= frames.Length && !loop)
		{
			enabled = false;
			return;
		}
		mIndex = (mIndex + 1) % frames.Length;
		ShowFrame();
	}

	float Now() { return ignoreTimeScale ? Time.unscaledTime : Time.time; }

	void ShowFrame()
	{
		if (frames == null || frames.Length == 0) return;
		UI2DSprite sprite = GetComponent<UI2DSprite>();
		if (sprite != null) sprite.sprite2D = frames[Mathf.Clamp(mIndex, 0, frames.Length - 1)];
	}
}
