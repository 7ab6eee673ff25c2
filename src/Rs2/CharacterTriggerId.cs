namespace Rs2
{
	/// <summary>
	/// Values run from 0 to 22 with no gaps; none (-1) is no trigger and takes no transition.
	/// </summary>
	public enum CharacterTriggerId
	{
		none = -1,
		spawn = 0,
		revive = 1,
		stop = 2,
		run = 3,
		die = 4,
		evade = 5,
		pause = 6,
		knockBack = 7,
		knockDown = 8,
		standUp = 9,
		recoil = 10,
		dash = 11,
		attack = 12,
		counterattack = 13,
		castSkill = 14,
		grab = 15,
		taken = 16,
		dragged = 17,
		transform = 18,
		standBy = 19,
		sit = 20,
		sell = 21,
		fishing = 22
	}
}
