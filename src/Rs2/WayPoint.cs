/*
 * Empty Unity component type with no fields, methods or behavior.
 */
using UnityEngine;

namespace Rs2
{
    public class WayPoint : MonoBehaviour
    {
    }
}
