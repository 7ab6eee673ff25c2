using System.Collections.Generic;

namespace Rs2
{
	/// <summary>
	/// The popups open over one dialog, in the order they were opened; the last one is on top and
	/// is the one the back button closes.
	/// </summary>
	public class GUIDepthController
	{
		private List<GUIDepthObject> _objects = new List<GUIDepthObject>();

		/// <summary>
		/// Puts obj on top. Unless obj keeps it open, the popup below is hidden: one shown by scale
		/// stays in the list and comes back when obj is popped, any other is closed and leaves it.
		/// Returns false for null or a popup already in the list.
		/// </summary>
		public bool push(GUIDepthObject obj)
		{
			if (obj == null || _objects.Contains(obj))
			{
				return false;
			}

			GUIDepthObject top = peek();
			if (top != null && !obj.doNotClosePrevObject)
			{
				top.activate(false);
			}

			_objects.Add(obj);
			return true;
		}

		/// <summary>
		/// Takes obj out of the list wherever it is. When it was on top and had hidden the popup
		/// below, that popup is shown again.
		/// </summary>
		public void pop(GUIDepthObject obj)
		{
			int index = _objects.IndexOf(obj);
			if (index < 0)
			{
				return;
			}

			bool wasTop = index == _objects.Count - 1;
			_objects.RemoveAt(index);

			GUIDepthObject top = peek();
			if (wasTop && top != null && obj != null && !obj.doNotClosePrevObject)
			{
				top.activate(true);
			}
		}

		public void clear()
		{
			_objects.Clear();
		}

		public bool hasOpenedPopup()
		{
			return _objects.Count > 0;
		}

		public void swapLastTwoObject()
		{
			int count = _objects.Count;
			if (count < 2)
			{
				return;
			}

			GUIDepthObject last = _objects[count - 1];
			_objects[count - 1] = _objects[count - 2];
			_objects[count - 2] = last;
		}

		public bool checkLastOne(GUIDepthObject obj)
		{
			return obj != null && peek() == obj;
		}

		/// <summary>
		/// Closes the popup on top; closing it takes it out of the list.
		/// </summary>
		public void back()
		{
			GUIDepthObject top = peek();
			if (top != null)
			{
				top.closeGUIObject();
			}
		}

		private GUIDepthObject peek()
		{
			int count = _objects.Count;
			return count > 0 ? _objects[count - 1] : null;
		}
	}
}
