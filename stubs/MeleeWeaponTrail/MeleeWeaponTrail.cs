// Stand-in for the Melee Weapon Trail script (the swoosh drawn behind a swung weapon): nothing is
// drawn; it holds its tip and whether it emits.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
	public Transform tip;

	private bool _emit = true;

	public bool Emit
	{
		get { return _emit; }
		set { _emit = value; }
	}
}
