/*
 * Keeps a serialized letterbox ratio component and forwards camera updates to it. setUse(false)
 * destroys the manager's GameObject and clears the singleton instance. setUse(true) keeps it
 * across scene loads.
 */
using System.Runtime.CompilerServices;

using UnityEngine;

namespace Rs2
{
public class ForceCameraRatioManager : MonoSingleton<ForceCameraRatioManager>
{
    [SerializeField]
    private LetterboxCamera.ForceCameraRatio forceCameraRatio;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override void Init()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void setUse(bool value)
    {
        if (!value)
        {
            // Destroy only takes effect at the end of the frame, so the singleton instance is
            // cleared here in the same call.
            Destroy(gameObject);
            if (MonoSingleton<ForceCameraRatioManager>.hasInstance())
            {
                MonoSingleton<ForceCameraRatioManager>.destroy();
            }
        }
        else
        {
            // Passing the component keeps its root GameObject alive across scene loads.
            DontDestroyOnLoad(this);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void forceUpdateCameraRatio()
    {
        forceCameraRatio.updateSceneCamera();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CalculateAndSetCameraRatios(Camera targetCamera)
    {
        // A null camera is ignored and no ratio is computed.
        if (null == targetCamera)
        {
            return;
        }

        forceCameraRatio.CalculateAndSetCameraRatios(new LetterboxCamera.CameraRatio(targetCamera, new UnityEngine.Vector2(0.5f, 0.5f)));
    }
}
}
