/*
 * Plain data holder with a result code, count, chance flag, fish id and timestamp.
 */
namespace Rs2
{
	using System;
	using UnityEngine;

	public class fishingInfo {
		public int resultCode;

		public int count;

		public bool chance;

		public int fishId;

		public DateTime fishUpTime;

		public fishingInfo() {
		}
	}
}
