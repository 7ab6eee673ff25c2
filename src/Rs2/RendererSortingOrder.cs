/*
 * Applies the serialized sorting order to the assigned renderer once, when Start runs.
 */
using UnityEngine;

namespace Rs2
{
	public class RendererSortingOrder : MonoBehaviour
	{
		[SerializeField]
		private Renderer theRenderer;
		[SerializeField]
		private int sortingOrder;

		void Start()
		{
			theRenderer.sortingOrder = sortingOrder;
		}
	}
}
