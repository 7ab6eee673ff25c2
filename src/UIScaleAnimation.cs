/*
 * Shows and hides a GameObject by tweening its scale between _scaleFrom and _scaleTo, and keeps it
 * inactive at _scaleFrom while hidden. Show and Hide start a tween only when the tween field holds
 * none. The finish callbacks destroy that tween, and after a hide the object is deactivated again.
 * Show does nothing while UITweener.current is set, and Hide does nothing while the object is
 * inactive.
 */
using UnityEngine;

public class UIScaleAnimation : MonoBehaviour {
	public float duration;
	public float startDelay;
	private Vector3 _scaleFrom;
	private Vector3 _scaleTo;
	TweenScale tween;
	AnimationCurve _ShowAnimationCurve;
	AnimationCurve _HideAnimationCurve;

	void Awake() {
		SetDisable();
	}

	private void SetDisable() {
		gameObject.transform.localScale = _scaleFrom;

		gameObject.SetActive(false);
	}

	public void Init() {
		SetDisable();
	}

	public void Show() {
		if (UITweener.current != null) {
			return;
		}

		if (tween != null) {
			return;
		}

		Init();

		tween = TweenScale.Begin(gameObject, duration, _scaleTo);
		if (tween == null) {
			return;
		}

		gameObject.SetActive(true);
		tween.duration = duration;
		tween.delay = startDelay;
		tween.animationCurve = _ShowAnimationCurve;
		tween.AddOnFinished(new EventDelegate.Callback(OnShowFinished));
	}

	public void Hide() {
		if (!gameObject.activeSelf) {
			return;
		}

		if (tween != null) {
			return;
		}

		tween = TweenScale.Begin(gameObject, duration, _scaleFrom);
		if (tween == null) {
			return;
		}

		tween.duration = duration;
		tween.delay = startDelay;
		tween.animationCurve = _HideAnimationCurve;
		tween.AddOnFinished(new EventDelegate.Callback(OnHideFinished));
	}

	private void OnHideFinished() {
		if (tween) { Destroy(tween); }
		Init();
	}

	private void OnShowFinished() {
		if(tween) { Destroy(tween); }
	}
}
