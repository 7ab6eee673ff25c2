/*
 * Tooltip variant that also exposes a serialized move root object.
 */
using UnityEngine;

namespace Rs2
{
public class NameDescTooltipEx : NameDescTooltip {
	[SerializeField]
	private GameObject _moveRoot;

	public GameObject moveRoot {
		get {
			return _moveRoot;
		}
	}
}
} // namespace Rs2
