/*
 * Three relationship states: Deactivated as the 0 default, then Activatable and Activated.
 */
using UnityEngine;

namespace Rs2
{
	public enum RelationshipState
	{
		Deactivated, Activatable, Activated,
	}
}
