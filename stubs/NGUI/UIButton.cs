// Stand-in for NGUI's touch side: UICamera (Notify delivers an event such as "OnClick" to the
// components of an object, as a touch would), UIEventListener, UIButtonColor, UIButton,
// UIButtonScale and UIToggle (groups, onChange, UIToggle.current).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>Marks the classes that take NGUI's touch events.</summary>
public abstract class UIWidgetContainer : MonoBehaviour
{
}

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	/// <summary>Enabled event cameras, the first one is the main one.</summary>
	public static List<UICamera> list = new List<UICamera>();

	public static GameObject hoveredObject;
	public static Vector2 lastEventPosition;
	public static Vector3 lastWorldPosition;

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	public static Camera mainCamera
	{
		get { return list.Count > 0 ? list[0].cachedCamera : null; }
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	void OnDisable() { list.Remove(this); }

	/// <summary>
	/// Calls the method of that name (with no argument, or with one that takes obj) on every
	/// component of the object, as NGUI does for a touch; an inactive object gets nothing.
	/// </summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			if (mb == null) continue;
			MethodInfo method = FindMethod(mb.GetType(), funcName, obj);
			if (method == null) continue;
			object[] args = method.GetParameters().Length == 0 ? null : new[] { obj };
			try
			{
				method.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}

	static MethodInfo FindMethod(System.Type type, string name, object obj)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (MethodInfo m in type.GetMethods(flags))
			{
				if (m.Name != name) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) return m;
				if (ps.Length == 1 && (obj == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(obj))) return m;
			}
		}
		return null;
	}
}

/// <summary>Turns NGUI's events on its object into delegate calls.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	void OnClick() { if (onClick != null) onClick(gameObject); }

	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

/// <summary>Colours a target widget by button state; here it holds the colours.</summary>
public class UIButtonColor : UIWidgetContainer
{
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}
}

/// <summary>A button: a click runs its onClick list while it is enabled.</summary>
public class UIButton : UIButtonColor
{
	public static UIButton current;

	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	[SerializeField] bool mIsEnabled = true;

	/// <summary>True while the component is enabled and the button has not been disabled.</summary>
	public override bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set { mIsEnabled = value; }
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = null;
		}
	}
}

/// <summary>Scales a target on hover and press; nothing is drawn, so it only marks the object.</summary>
public class UIButtonScale : MonoBehaviour
{
}

/// <summary>A check box or tab; toggles of one group (non-zero) are exclusive.</summary>
public class UIToggle : UIWidgetContainer
{
	/// <summary>Enabled toggles, searched for the members of a group.</summary>
	public static List<UIToggle> list = new List<UIToggle>();

	public static UIToggle current;

	public int group = 0;
	public bool startsActive = false;
	public bool optionCanBeNone = false;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive;
	bool mStarted;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set { Set(value, true); }
	}

	void OnEnable() { if (!list.Contains(this)) list.Add(this); }

	void OnDisable() { list.Remove(this); }

	void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mIsActive = startsActive;
	}

	/// <summary>A click turns it on, or off unless it is the chosen one of a group that must keep one.</summary>
	void OnClick()
	{
		if (!enabled) return;
		if (value && group != 0 && !optionCanBeNone) return;
		value = !value;
	}

	/// <summary>
	/// Sets the state; turning one of a group on turns the others of the group off. onChange runs
	/// (with UIToggle.current set) when the state changes and notify is true.
	/// </summary>
	public void Set(bool state, bool notify = true)
	{
		if (!mStarted)
		{
			mStarted = true;
			mIsActive = startsActive;
		}
		if (mIsActive == state) return;

		if (state && group != 0)
		{
			foreach (UIToggle other in list.ToArray())
				if (other != this && other != null && other.group == group && other.value) other.Set(false, notify);
		}

		mIsActive = state;
		startsActive = state;

		if (notify && current == null)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
	}
}
