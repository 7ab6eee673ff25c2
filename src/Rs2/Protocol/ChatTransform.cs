/*
 * Carries a position and a yaw angle in a flat, serializable form for protocol messages. The set
 * overloads copy a position and the Y rotation in from Unity types. getPosition and getRotation
 * rebuild Unity values from the stored fields, and toJson writes the same four fields into a
 * JsonObject.
 */
using SimpleJson;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2.Protocol
{
    [Serializable]
    public class ChatTransform
    {
        public float x;
        public float y;
        public float z;
        public int angle; //eulerAngles.y

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void set(Transform t)
        {
            set(t.position, t.rotation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void set(Vector3 p, Quaternion r)
        {
            set(p);
            // The cast truncates and keeps only yaw. For example, 123.9 degrees is stored as 123,
            // and pitch and roll are lost.
            angle = (int)r.eulerAngles.y;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void set(Vector3 p)
        {
            x = p.x;
            y = p.y;
            z = p.z;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3 getPosition()
        {
            return new Vector3(this.x, this.y, this.z);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Quaternion getRotation()
        {
            // Rebuilds rotation around the Y axis only, matching the single angle stored by set.
            return Quaternion.Euler(0.0f, (float)angle, 0.0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonObject toJson()
        {
            // Keys match the field names: x, y, z and angle.
            var result = new JsonObject();
            result.Add("x", x);
            result.Add("y", y);
            result.Add("z", z);
            result.Add("angle", angle);
            return result;
        }
    }
}
