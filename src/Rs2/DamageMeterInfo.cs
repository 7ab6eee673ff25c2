/*
 * A plain data holder pairing a name and icon name with an unsigned damage total.
 */
using UnityEngine;

namespace Rs2
{
	public class DamageMeterInfo
	{
		public string name;
		public string iconName;
		public ulong damage;
	}
}
