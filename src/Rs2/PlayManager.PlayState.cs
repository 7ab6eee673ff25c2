/*
 * Declares PlayManager's nested PlayState enumeration, whose four values are Waiting, Playing,
 * Stopped and Finished.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
    public partial class PlayManager : MonoSingleton<PlayManager>, IEntitySpawnerEvents
    {
        public enum PlayState
        {
            Waiting,
            Playing,
            Stopped,
            Finished
        }
    }
}
