// Stand-in for the Unity wiki's DrawArrow script: it draws arrows as editor gizmos; nothing is
// drawn here.
using UnityEngine;

public static class DrawArrow
{
    public static void ForGizmo(Vector3 pos, Vector3 direction, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f)
    {
    }
}
