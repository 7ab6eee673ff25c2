// Stand-in for NGUI's UIRoot, UIPanel and the scrolling helpers (UIScrollView, UIDragScrollView,
// SpringPanel, UICenterOnChild, UIViewport): nothing is drawn; a scroll view moves its panel's
// transform and clip offset the way NGUI does, so positions read back as set.
using UnityEngine;

/// <summary>The top of an NGUI hierarchy, with the virtual screen size it is laid out for.</summary>
public class UIRoot : MonoBehaviour
{
	public int manualWidth = 1280;
	public int manualHeight = 720;
}

/// <summary>A draw group of widgets: alpha, depth, sort order and an optional clipped view.</summary>
public class UIPanel : UIRect
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip,
	}

	public int sortingOrder = 0;
	public int startingRenderQueue = 3000;
	public Clipping clipping = Clipping.None;

	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Offset of the clipped view; a scroll view moves the panel one way and this the other.</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>Centre (x, y) and size (z, w) of the clipped view.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	/// <summary>Size of the view: the clip region's, or the screen's for a panel that does not clip.</summary>
	public Vector2 GetViewSize()
	{
		if (clipping != Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
		return new Vector2(Screen.width, Screen.height);
	}

	/// <summary>The panel that the transform or its nearest parent carries.</summary>
	public static UIPanel Find(Transform trans)
	{
		for (; trans != null; trans = trans.parent)
		{
			UIPanel panel = trans.GetComponent<UIPanel>();
			if (panel != null) return panel;
		}
		return null;
	}
}

/// <summary>Drags the panel of its object; here it moves the panel's transform and clip offset when told to.</summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
		Custom,
	}

	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public OnDragNotification onDragStarted;
	public OnDragNotification onDragFinished;
	public OnDragNotification onStoppedMoving;

	bool mPressed;
	bool mDragStarted;
	bool mStartSaved;
	Vector3 mStartPos;
	Vector2 mStartClipOffset;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	public bool isDragging { get { return mPressed && mDragStarted; } }

	/// <summary>Size of the content's widgets, in the panel's space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	public bool shouldMoveHorizontally { get { return bounds.size.x > panel.GetViewSize().x + 0.001f; } }

	public bool shouldMoveVertically { get { return bounds.size.y > panel.GetViewSize().y + 0.001f; } }

	void SaveStart()
	{
		if (mStartSaved) return;
		mStartSaved = true;
		mStartPos = transform.localPosition;
		mStartClipOffset = panel != null ? panel.clipOffset : Vector2.zero;
	}

	void Awake() { SaveStart(); }

	/// <summary>Moves the content by the offset; the clip offset moves the other way so the view stays put.</summary>
	public void MoveRelative(Vector3 relative)
	{
		SaveStart();
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.clipOffset = new Vector2(p.clipOffset.x - relative.x, p.clipOffset.y - relative.y);
	}

	/// <summary>Scrolls to a fraction (0 = start, 1 = end) of the way through content larger than the view.</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		SaveStart();
		Vector2 view = panel.GetViewSize();
		Vector3 size = bounds.size;
		float overX = Mathf.Max(0f, size.x - view.x);
		float overY = Mathf.Max(0f, size.y - view.y);
		Vector3 target = mStartPos;
		if (movement != Movement.Vertical) target.x -= Mathf.Clamp01(x) * overX;
		if (movement != Movement.Horizontal) target.y += Mathf.Clamp01(y) * overY;
		MoveRelative(target - transform.localPosition);
	}

	/// <summary>Back to the start of the content.</summary>
	public void ResetPosition()
	{
		SetDragAmount(0f, 0f, false);
	}

	/// <summary>Keeps the content within its scroll range; returns whether it had to move.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		SaveStart();
		Vector2 view = panel.GetViewSize();
		Vector3 size = bounds.size;
		Vector3 pos = transform.localPosition;
		Vector3 target = pos;
		if (movement != Movement.Vertical) target.x = Mathf.Clamp(pos.x, mStartPos.x - Mathf.Max(0f, size.x - view.x), mStartPos.x);
		if (movement != Movement.Horizontal) target.y = Mathf.Clamp(pos.y, mStartPos.y, mStartPos.y + Mathf.Max(0f, size.y - view.y));
		if (target == pos) return false;
		MoveRelative(target - pos);
		return true;
	}

	/// <summary>A touch on the content starts (true) or ends (false) a drag.</summary>
	public void Press(bool pressed)
	{
		if (pressed)
		{
			mPressed = true;
			mDragStarted = false;
			return;
		}
		bool wasDragging = mDragStarted;
		mPressed = false;
		mDragStarted = false;
		if (wasDragging && onDragFinished != null) onDragFinished();
		if (onStoppedMoving != null) onStoppedMoving();
	}

	/// <summary>Moves the content by a drag delta, along the allowed axes.</summary>
	public void Drag(Vector2 delta)
	{
		if (!mDragStarted)
		{
			mDragStarted = true;
			if (onDragStarted != null) onDragStarted();
		}
		Vector3 move = new Vector3(movement == Movement.Vertical ? 0f : delta.x, movement == Movement.Horizontal ? 0f : delta.y, 0f);
		MoveRelative(move);
	}

	/// <summary>The mouse wheel: one step along the scroll axis.</summary>
	public void Scroll(float delta)
	{
		Vector3 move = movement == Movement.Vertical ? new Vector3(0f, -delta, 0f) : new Vector3(delta, 0f, 0f);
		MoveRelative(move);
		RestrictWithinBounds(true);
		if (onStoppedMoving != null) onStoppedMoving();
	}
}

/// <summary>Passes drags on its object to a scroll view.</summary>
public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (scrollView != null && enabled) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (scrollView != null && enabled) scrollView.Drag(delta);
	}
}

/// <summary>Springs a scroll view's panel to a target position over frames.</summary>
[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	void Update()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		bool done = (after - target).sqrMagnitude < 0.0001f;
		if (done) after = target;

		Vector3 offset = after - before;
		transform.localPosition = after;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipOffset = new Vector2(panel.clipOffset.x - offset.x, panel.clipOffset.y - offset.y);

		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

/// <summary>Centres a child of its object in the scroll view's panel.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	public OnCenterCallback onCenter;

	void Start() { Recenter(); }

	/// <summary>Centres the active child nearest to the middle of the panel's view.</summary>
	public void Recenter()
	{
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (scrollView == null) return;
		UIPanel panel = scrollView.panel;
		Vector4 region = panel.baseClipRegion;
		Vector3 viewCenter = panel.transform.TransformPoint(new Vector3(region.x + panel.clipOffset.x, region.y + panel.clipOffset.y, 0f));
		Transform closest = null;
		float nearest = float.MaxValue;
		foreach (Transform child in transform)
		{
			float distance = (child.position - viewCenter).sqrMagnitude;
			if (!child.gameObject.activeInHierarchy || distance >= nearest) continue;
			nearest = distance;
			closest = child;
		}
		CenterOn(closest);
	}

	/// <summary>Springs the panel so the target sits in the middle of its view, then reports it.</summary>
	public void CenterOn(Transform target)
	{
		UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (target == null || scrollView == null) return;
		UIPanel panel = scrollView.panel;
		Transform panelTrans = panel.transform;
		Vector4 region = panel.baseClipRegion;
		Vector3 viewCenter = new Vector3(region.x + panel.clipOffset.x, region.y + panel.clipOffset.y, 0f);
		Vector3 offset = panelTrans.InverseTransformPoint(target.position) - viewCenter;
		if (scrollView.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
		if (scrollView.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
		offset.z = 0f;

		SpringPanel.Begin(panel.gameObject, panelTrans.localPosition - offset, springStrength);
		if (onCenter != null) onCenter(target.gameObject);
	}
}

/// <summary>Fits a camera's view to a region of the UI; here it holds the UI camera.</summary>
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
}
