/*
 * Holds a costume's lobby material and root bone, destroying the bone once worn.
 */
using Rs2;
using UnityEngine;

namespace Rs2
{
    public class Costume : MonoBehaviour
    {
        public GameObject rootBone;
        public Material materialForLobby;

        public void worn()
        {
            Destroy(rootBone);
        }
    }
}
