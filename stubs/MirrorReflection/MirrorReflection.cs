// Stand-in for the Unity wiki's MirrorReflection script: it renders a mirror image into a shared
// texture; nothing is rendered here, so the texture is a plain one.
using UnityEngine;

public class MirrorReflection : MonoBehaviour
{
    public static RenderTexture m_ReflectionTexture;
}
