/*
 * Shows at most one portrait effect object, chosen by an effect type, and hides the rest.
 */
using UnityEngine;

namespace Rs2
{
	public class PortraitEffect : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] _effects;

		private PortraitFxType currType;

		public void initialize()
		{
			reset();
		}

		public void setFx(PortraitFxType type, bool isOn)
		{
			if (!isOn)
			{
				currType = PortraitFxType.None;
			}
			else
			{
				currType = type;
			}
			for (int i = 0; i < 13; i++)
			{
				if (null == _effects[i])
				{
					continue;
				}
				// Type value n lights slot n - 1, and value 0 lights none. The loop reads 13
				// slots, so the array needs at least that many.
				_effects[i].SetActive(isOn && (currType != 0 && i == (int)(currType - 1)));
			}
		}

		private void reset()
		{
			for (int i = 0; i < 13; i++)
			{
				if (null != _effects[i])
				{
					_effects[i].SetActive(false);
				}
			}
		}
	}
}
