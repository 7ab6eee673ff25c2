// Stand-in for NGUI's drag and drop: UIDragDropItem (picked up on a drag, moved by the drag and
// dropped on the object under the touch), UIDragDropContainer (a drop target) and UIDragDropRoot
// (the object that carries items while they are dragged).
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	public enum Restriction
	{
		None,
		Horizontal,
		Vertical,
		PressAndHold,
	}

	public Restriction restriction = Restriction.None;
	/// <summary>Drag a copy and leave this item in place.</summary>
	public bool cloneOnDrag = false;
	public bool interactable = true;

	protected Transform mTrans;
	protected Transform mParent;
	protected Collider mCollider;
	protected Collider2D mCollider2D;
	protected UIButton mButton;
	protected UIGrid mGrid;
	protected UITable mTable;
	protected bool mDragging = false;

	/// <summary>The copy being dragged for this item: it takes the rest of the touch's events.</summary>
	UIDragDropItem mDraggedClone;

	protected virtual void Awake()
	{
		mTrans = transform;
		mCollider = GetComponent<Collider>();
		mCollider2D = GetComponent<Collider2D>();
		mButton = GetComponent<UIButton>();
	}

	/// <summary>NGUI's drag-start event: picks up this item, or a copy of it.</summary>
	protected virtual void OnDragStart()
	{
		if (!interactable || !enabled || mDragging) return;
		if (mTrans == null) Awake();

		if (cloneOnDrag)
		{
			GameObject clone = NGUITools.AddChild(mTrans.parent.gameObject, gameObject);
			clone.transform.localPosition = mTrans.localPosition;
			clone.transform.localRotation = mTrans.localRotation;
			clone.transform.localScale = mTrans.localScale;
			UIDragDropItem item = clone.GetComponent<UIDragDropItem>();
			if (item != null)
			{
				if (item.mTrans == null) item.Awake();
				mDraggedClone = item;
				item.OnClone(gameObject);
				item.OnDragDropStart();
			}
		}
		else
		{
			OnDragDropStart();
		}
	}

	/// <summary>NGUI's drag event: moves the dragged item.</summary>
	protected virtual void OnDrag(Vector2 delta)
	{
		if (mDraggedClone != null)
		{
			mDraggedClone.OnDrag(delta);
			return;
		}
		if (!mDragging || !enabled) return;
		if (restriction == Restriction.Horizontal) delta.y = 0f;
		else if (restriction == Restriction.Vertical) delta.x = 0f;
		OnDragDropMove(delta);
	}

	/// <summary>NGUI's drag-end event: drops the item on the object under the touch.</summary>
	protected virtual void OnDragEnd()
	{
		if (mDraggedClone != null)
		{
			UIDragDropItem clone = mDraggedClone;
			mDraggedClone = null;
			clone.OnDragEnd();
			return;
		}
		if (!mDragging || !enabled) return;
		OnDragDropRelease(UICamera.hoveredObject);
	}

	/// <summary>Called on a copy made for the drag, with the item it was copied from.</summary>
	protected virtual void OnClone(GameObject original) { }

	/// <summary>Lifts the item: its button or collider is turned off and it moves under the drag root.</summary>
	protected virtual void OnDragDropStart()
	{
		mDragging = true;
		if (mButton != null) mButton.isEnabled = false;
		else if (mCollider != null) mCollider.enabled = false;
		else if (mCollider2D != null) mCollider2D.enabled = false;

		mParent = mTrans.parent;
		mTable = mParent != null ? NGUITools.FindInParents<UITable>(mParent.gameObject) : null;
		mGrid = mParent != null ? NGUITools.FindInParents<UIGrid>(mParent.gameObject) : null;

		if (UIDragDropRoot.root != null) mTrans.parent = UIDragDropRoot.root;
		if (mTable != null) mTable.repositionNow = true;
		if (mGrid != null) mGrid.repositionNow = true;
	}

	protected virtual void OnDragDropMove(Vector2 delta)
	{
		mTrans.localPosition += new Vector3(delta.x, delta.y, 0f);
	}

	/// <summary>Drops the item: into the container under the surface, else back where it came from.</summary>
	protected virtual void OnDragDropRelease(GameObject surface)
	{
		if (!cloneOnDrag)
		{
			if (mButton != null) mButton.isEnabled = true;
			else if (mCollider != null) mCollider.enabled = true;
			else if (mCollider2D != null) mCollider2D.enabled = true;

			UIDragDropContainer container = surface != null ? NGUITools.FindInParents<UIDragDropContainer>(surface) : null;
			if (container != null)
			{
				mTrans.parent = container.reparentTarget != null ? container.reparentTarget : container.transform;
				Vector3 pos = mTrans.localPosition;
				pos.z = 0f;
				mTrans.localPosition = pos;
			}
			else
			{
				mTrans.parent = mParent;
			}

			mParent = mTrans.parent;
			mGrid = NGUITools.FindInParents<UIGrid>(mParent != null ? mParent.gameObject : null);
			mTable = NGUITools.FindInParents<UITable>(mParent != null ? mParent.gameObject : null);
			if (mTable != null) mTable.repositionNow = true;
			if (mGrid != null) mGrid.repositionNow = true;
			mDragging = false;
			OnDragDropEnd();
		}
		else
		{
			mDragging = false;
			NGUITools.Destroy(gameObject);
		}
	}

	protected virtual void OnDragDropEnd() { }
}

/// <summary>Marks an object as a place where dragged items may be dropped.</summary>
public class UIDragDropContainer : MonoBehaviour
{
	public Transform reparentTarget;
}

/// <summary>While enabled, dragged items are moved under this object.</summary>
public class UIDragDropRoot : MonoBehaviour
{
	public static Transform root;

	void OnEnable() { root = transform; }

	void OnDisable()
	{
		if (root == transform) root = null;
	}
}
