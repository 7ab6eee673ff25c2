// Stand-in for MasterAudio's DynamicSoundGroup: a sound group that a prefab brings in at run time;
// it holds nothing else here.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class DynamicSoundGroup : MonoBehaviour
	{
	}
}
