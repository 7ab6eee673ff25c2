/*
 * Holds seven float ability values in one array indexed by Ability, which can be zeroed, copied,
 * or added and subtracted slot by slot so a bonus set can be applied and later removed.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Runtime.CompilerServices;
namespace Rs2{
[Serializable]
public class Abilities {
    /// <summary>
    /// Fixed at seven slots, and each loop below walks indices 0 to 6; an Ability whose int value
    /// falls outside 0–6 makes the indexer throw IndexOutOfRangeException.
    /// </summary>
    private ObscuredFloat[] _values = new ObscuredFloat[7];
    public ObscuredFloat this[Ability slot] {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get { return _values[(int)slot]; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set { _values[(int)slot] = value; }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void reset() {
        for(int i = 0; i < 7; ++i) {
            _values[i] = 0.0f;
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void copyFromAbilities(Abilities other) {
        for(int i = 0; i < 7; ++i){
            _values[i] = other._values[i];
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void apply(Abilities other) {
        for(int i = 0; i < 7; ++i) {
            _values[i] += other._values[i];
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void unapply(Abilities other) {
        for(int i = 0; i < 7; ++i) {
            // Reverses apply: strength 5 plus 3 gives 8, and unapply with the same set brings it
            // back to 5, up to float rounding.
            _values[i] -= other._values[i];
        }
    }
}
}
