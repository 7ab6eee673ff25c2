// Stand-in for NGUI's layout helpers: UIGrid (fixed cells), UITable (rows and columns sized by
// the children's widgets) and UIWrapContent (a scrolling list that reuses its children and has
// them filled through onInitializeItem). Only active children are laid out, in sibling order.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Lays its active children out in cells of a fixed size.</summary>
public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>Cells per row (or column for a vertical grid); 0 = no limit.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public bool hideInactive = true;
	public OnReposition onReposition;

	/// <summary>Set to lay the grid out again on the next frame.</summary>
	public bool repositionNow = false;

	protected virtual void Start() { Reposition(); }

	protected virtual void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>The children that take a cell, in order.</summary>
	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	/// <summary>The child at that place among the grid's children (out of range throws, as Transform.GetChild does).</summary>
	public Transform GetChild(int index) { return transform.GetChild(index); }

	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		Reposition();
	}

	public bool RemoveChild(Transform t)
	{
		if (t == null || t.parent != transform) return false;
		t.parent = null;
		Reposition();
		return true;
	}

	/// <summary>Places the children cell by cell from the grid's origin, shifted by the pivot.</summary>
	public virtual void Reposition()
	{
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		var cells = new Vector2[list.Count];
		for (int i = 0; i < list.Count; ++i)
		{
			cells[i] = new Vector2(x, y);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (arrangement == Arrangement.Horizontal)
			{
				if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
			}
			else
			{
				if (++y >= maxPerLine && maxPerLine > 0) { y = 0; ++x; }
			}
		}

		int p = (int)pivot;
		float shiftX = -(p % 3) * 0.5f * maxX * cellWidth;
		float shiftY = (p / 3) * 0.5f * maxY * cellHeight;
		for (int i = 0; i < list.Count; ++i)
		{
			Vector3 pos = list[i].localPosition;
			list[i].localPosition = new Vector3(cells[i].x * cellWidth + shiftX, -cells[i].y * cellHeight + shiftY, pos.z);
		}
		if (onReposition != null) onReposition();
	}
}

/// <summary>Lays its active children out in rows and columns sized by their widgets.</summary>
public class UITable : UIWidgetContainer
{
	public enum Direction
	{
		Down,
		Up,
	}

	public delegate void OnReposition();

	/// <summary>Children per row; 0 = all in one row.</summary>
	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;
	public OnReposition onReposition;

	/// <summary>Set to lay the table out again on the next frame.</summary>
	public bool repositionNow = false;

	protected virtual void Start() { Reposition(); }

	protected virtual void LateUpdate()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public List<Transform> GetChildList()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}

	/// <summary>Each child goes in the next cell; a column is as wide and a row as tall as its largest child plus padding.</summary>
	public virtual void Reposition()
	{
		List<Transform> children = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(children.Count, 1);
		int rows = (children.Count + cols - 1) / cols;
		var bounds = new Bounds[children.Count];
		var colWidth = new float[cols];
		var rowHeight = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < children.Count; ++i)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i], children[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
		}

		float y = 0f;
		for (int r = 0; r < rows; ++r)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < children.Count; ++c)
			{
				int i = r * cols + c;
				Bounds b = bounds[i];
				Vector3 pos = children[i].localPosition;
				pos.x = x + padding.x - b.min.x;
				pos.y = direction == Direction.Down ? -(y + padding.y) - b.max.y : y + padding.y - b.min.y;
				children[i].localPosition = pos;
				x += colWidth[c] + padding.x * 2f;
			}
			y += rowHeight[r] + padding.y * 2f;
		}
		if (onReposition != null) onReposition();
	}
}

/// <summary>A scrolling list that keeps its children in a line, itemSize apart, and has each filled through onInitializeItem.</summary>
public class UIWrapContent : MonoBehaviour
{
	/// <summary>go is the child, wrapIndex its place among the children, realIndex the item it shows.</summary>
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

	public int itemSize = 100;
	/// <summary>Range of item indices shown; equal values mean no limit.</summary>
	public int minIndex = 0;
	public int maxIndex = 0;
	public OnInitializeItem onInitializeItem;

	List<Transform> mChildren = new List<Transform>();

	bool horizontal
	{
		get
		{
			UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
			return scrollView == null || scrollView.movement == UIScrollView.Movement.Horizontal;
		}
	}

	protected virtual void Start()
	{
		SortBasedOnScrollMovement();
		WrapContent();
	}

	/// <summary>Takes the active children in the order of their place along the scroll axis and lines them up.</summary>
	public void SortBasedOnScrollMovement()
	{
		bool h = horizontal;
		mChildren.Clear();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeInHierarchy) mChildren.Add(t);
		}
		if (h) mChildren.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else mChildren.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		ResetChildPositions(h);
	}

	void ResetChildPositions(bool h)
	{
		for (int i = 0; i < mChildren.Count; ++i)
			mChildren[i].localPosition = h ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
	}

	/// <summary>
	/// Has each child filled for the item its position stands for (x / itemSize across, y / itemSize
	/// down, so a vertical list counts 0, -1, -2 ...); a child outside the index range is left as it is.
	/// </summary>
	public void WrapContent()
	{
		bool h = horizontal;
		for (int i = 0; i < mChildren.Count; ++i)
		{
			Transform t = mChildren[i];
			if (t == null) continue;
			int realIndex = h ? Mathf.RoundToInt(t.localPosition.x / itemSize) : Mathf.RoundToInt(t.localPosition.y / itemSize);
			bool inRange = minIndex == maxIndex || (realIndex >= minIndex && realIndex <= maxIndex);
			if (inRange && onInitializeItem != null) onInitializeItem(t.gameObject, i, realIndex);
		}
	}
}
