/*
 * Keeps seven float rates, one per Ability slot, which can be zeroed, copied, or added and removed
 * slot by slot; BaseStats keeps one of these as the per-level rate of each ability.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Runtime.CompilerServices;
namespace Rs2{
[Serializable]
public class AbilityRates {
    /// <summary>
    /// The indexer casts the Ability to an int index into this seven-slot array, so a value outside
    /// 0–6 throws IndexOutOfRangeException.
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
    public void copyFromAbilityRates(AbilityRates other) {
        for(int i = 0; i < 7; ++i) {
            // Copies values into this object's own array, so the two objects stay independent
            // afterwards.
            _values[i] = other._values[i];
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void apply(AbilityRates other) {
        for(int i = 0; i < 7; ++i) {
            _values[i] += other._values[i];
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void unapply(AbilityRates other) {
        for(int i = 0; i < 7; ++i) {
            _values[i] -= other._values[i];
        }
    }
}
}
