// Stand-in for NGUI's text input (UIInput) and drop-down list (UIPopupList): they hold the value,
// show it in their label and run onChange/onSubmit as typing and choosing would.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>Filters one typed character: returns the character to insert, or 0 to drop it.</summary>
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public static UIInput current;

	public UILabel label;
	public int characterLimit = 0;
	public OnValidate onValidate;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";
	bool mSelected;

	/// <summary>The text; setting it shows it in the label and runs onChange when it changes.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
			if (mValue == value) return;
			mValue = value;
			UpdateLabel();
			if (current == null)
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

	/// <summary>Shown in the label while the value is empty.</summary>
	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	public bool isSelected
	{
		get { return mSelected; }
		set { mSelected = value; }
	}

	/// <summary>Runs onSubmit, as the keyboard's return key does.</summary>
	public void Submit()
	{
		if (current != null) return;
		current = this;
		try
		{
			EventDelegate.Execute(onSubmit);
		}
		finally
		{
			current = null;
		}
	}

	void Start() { UpdateLabel(); }

	void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}
}

/// <summary>A drop-down list of strings; the chosen one is its value.</summary>
public class UIPopupList : UIWidgetContainer
{
	public static UIPopupList current;

	static UIPopupList mOpen;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mSelectedItem;

	public static bool isOpen { get { return mOpen != null; } }

	/// <summary>The chosen item; choosing another runs onChange.</summary>
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (current == null)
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

	public void AddItem(string text) { items.Add(text); }

	public void Clear() { items.Clear(); }

	public void Show()
	{
		if (enabled && gameObject.activeInHierarchy && items.Count > 0) mOpen = this;
	}

	public void CloseSelf()
	{
		if (mOpen == this) mOpen = null;
	}

	void OnDisable() { CloseSelf(); }
}
