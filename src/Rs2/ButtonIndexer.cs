/*
 * Raises an event carrying this button's stored index when clicked.
 */
using System;
using UnityEngine;

namespace Rs2
{
	public class ButtonIndexer : MonoBehaviour
	{
		public int index;

		public event Action<int> eventClicked = delegate { };

		public void doAction()
		{
			eventClicked(index);
		}
	}
}
