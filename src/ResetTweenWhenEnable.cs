/*
 * Replays a tween from its start each time this component is enabled, and offers a public call
 * that hides the tweened object again.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class ResetTweenWhenEnable : MonoBehaviour
{
	[SerializeField] UITweener	tweener;

	[MethodImpl( MethodImplOptions.NoInlining )]
	void OnEnable()
	{
		tweener.gameObject.SetActive( true );
		
		tweener.ResetToBeginning();
		tweener.PlayForward();
	}

	[MethodImpl( MethodImplOptions.NoInlining )]
	public void deactivateObject()
	{
		tweener.gameObject.SetActive( false );
	}
}
