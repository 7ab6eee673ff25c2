/*
 * Counts overkills and shows the running total on a digit display, hiding it one second after the
 * latest increase, with each increase restarting that one-second timer.
 */
using UnityEngine;

namespace Rs2 {

	public class OverkillCounter : DigitCounter {

		public static OverkillCounter instance;

		public int overkillCount { get; private set; }
		private Coroutine _hideCoroutine;

		protected override void Awake ()
		{
			base.Awake ();
			instance = this;
		}

		void OnDestroy()
		{
			instance = null;
		}

		public void increase()
		{
			overkillCount++;
			// In duals the count still grows but nothing is shown.
			if(MonoSingleton<SceneManager>.instance.isDuals)
				return;
			show(overkillCount);

			if(_hideCoroutine != null)
			{
				StopCoroutine(_hideCoroutine);
			}

			if(gameObject.activeInHierarchy)
				_hideCoroutine = StartCoroutine(hideLater());
			
		}

		System.Collections.IEnumerator hideLater()
		{
			yield return new WaitForSeconds(1f);

			hide();

			_hideCoroutine = null;
		}
	}
}
