/*
 * Secretary grab state that keeps every Magician grab behaviour unchanged.
 */
using UnityEngine;

namespace Rs2
{
    public class SecretaryGrabState : MagicianGrabState
    {
        public SecretaryGrabState()
            : base()
        { }
    }
}
