// Stand-in for the Unity player: what the prefab files (not here) of the screens of the other battle modes (daily and event dungeons, towers, tutorial, expedition, total war, guild total war, wave defense)
// hold, as the code shows it.
using UnityEngine;

public static partial class Player
{
    /// <summary>The GUI prefabs of these screens whose name is not their component's class name.</summary>
    private static void RegisterModesPrefabs()
    {
    }

    /// <summary>The values the prefab files give the components of these screens; true when c was one
    /// of them.</summary>
    private static bool SetModesFileValues(Component c)
    {
        return false;
    }
}
