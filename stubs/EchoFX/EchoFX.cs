// Stand-in for the Echo FX shader plug-in: its events hold what is set on them; nothing is
// rendered.
using System;
using UnityEngine;

public class EchoGameObject : MonoBehaviour
{
    public void SwapMaterial()
    {
    }
}

public class EchoFXEvent
{
    public EchoGameObject target;
    public float from;
    public float to;
    public float time;
    public float delay;
    public Action onStart;
    public Action<bool> onDone;

    public static void PoolAlloc(int count, bool growable)
    {
    }

    public static EchoFXEvent Dissolve_echoShader(EchoGameObject target, float from, float to, float time)
    {
        return new EchoFXEvent { target = target, from = from, to = to, time = time };
    }

    public void StartDelay(float delay)
    {
        this.delay = delay;
    }

    public void SetEventStart(Action callback)
    {
        onStart = callback;
    }

    public void SetEventDone(Action<bool> callback)
    {
        onDone = callback;
    }
}
