/*
 * Player evade state that adds nothing to the inherited character evade behavior.
 */
using UnityEngine;

namespace Rs2
{
	public class PlayerEvadeState : CharacterEvadeState
	{
		public PlayerEvadeState() : base(){}
	}
}
