// Stand-in for the DynamicBone plug-in (DynamicBone, DynamicBoneCollider): bone physics for hair
// and cloth. Nothing is simulated here; the components only hold their enabled state.
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
	/// <summary>
	/// Starts the simulation over from the bones' current pose; with no simulation there is
	/// nothing to reset.
	/// </summary>
	public void Restart()
	{
	}
}

public class DynamicBoneCollider : MonoBehaviour
{
}
