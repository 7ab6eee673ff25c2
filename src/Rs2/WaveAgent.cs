/*
 * When enabled while a PlayManager exists, launches each listed wave that WaveManager knows,
 * passing false. Names it does not know are skipped.
 */
using UnityEngine;

namespace Rs2
{
	public class WaveAgent : MonoBehaviour
	{
		[SerializeField] private string[] waveNameList;

		private void OnEnable ()
		{
			if( !MonoSingleton<PlayManager>.hasInstance() )
				return;

			var dicWave = MonoSingleton<WaveManager>.instance.dicWave;
			for( int i = 0; i < waveNameList.Length; i++ )
			{
				var waveName = waveNameList[ i ];
				if( dicWave.ContainsKey( waveName ) )
				{
					dicWave[ waveName ].launch( false );
				}
			}
		}
	}
}
