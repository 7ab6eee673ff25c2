// Stand-in for the Unity engine's UnityEngine.UI, UnityEngine.Events and UnityEngine.Assertions
// namespaces: the game imports them but calls none of their types.
namespace UnityEngine.UI
{
    internal static class Namespace
    {
    }
}

namespace UnityEngine.Events
{
    internal static class Namespace
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class Namespace
    {
    }
}
