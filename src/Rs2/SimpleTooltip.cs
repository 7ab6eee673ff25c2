/*
 * Shows a data code's localized name in a label placed at one transform plus an offset.
 */
using UnityEngine;

namespace Rs2
{
	public class SimpleTooltip : MonoBehaviour
	{
		[SerializeField]
		private UILabel label;

		public void setData(Transform ts, Transform lts, Vector3 offset, DataCode.Value code)
		{
			transform.parent = ts;
			transform.localPosition = Vector.zero3;
			transform.localScale = Vector.one3;
			// Setting parent keeps the world position, so the offset is added from ts's position
			// in lts's local space.
			transform.parent = lts;
			transform.localPosition += offset;
			label.text = L10n.getDataCodeName(code);
		}

		public void setActive(bool on)
		{
			gameObject.SetActive(on);
		}
	}
}
