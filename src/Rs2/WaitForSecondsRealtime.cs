using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
	/// <summary>
	/// Counts unscaled real time, so Time.timeScale has no effect. Calling reset(2) at 10 s waits
	/// until 12 s; the constructor starts the first wait the same way.
	/// </summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		private float _waitTime;

		public WaitForSecondsRealtime(float time)
		{
			this.reset(time);
		}

		public override bool keepWaiting
		{
			get
			{
				return Time.realtimeSinceStartup < this._waitTime;
			}
		}

		public void reset(float time)
		{
			this._waitTime = Time.realtimeSinceStartup + time;
		}
	}
}
