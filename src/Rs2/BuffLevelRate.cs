using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    /// <summary>
    /// Adds a battle rate to the four effect rates it inherits.
    /// </summary>
    public class BuffLevelRate : SkillLevelRate
    {
        //战斗增加比例
        public float actLevelRate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }
    };
}
