/*
 * Applies a game effect to stats: the public apply stores the level rate, skill level, caster,
 * castee and caster flag, then calls the subclass's protected apply. Subclasses read that stored
 * context and use getEffectValue to scale template values by skill level. Both scriptTemplate and
 * the public apply must come before getEffectValue, which dereferences scriptTemplate and
 * levelRate.
 */
namespace Rs2;

using System.Diagnostics;

public abstract class EffectScript
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EffectScriptTemplate scriptTemplateValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EffectLevelRate levelRateValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int skillLevelValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BaseEntity casterValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private BaseEntity casteeValue;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool isToCasterValue;

	public EffectScriptTemplate scriptTemplate
	{
		get
		{
			return scriptTemplateValue;
		}
		set
		{
			scriptTemplateValue = value;
		}
	}

	protected EffectLevelRate levelRate
	{
		get
		{
			return levelRateValue;
		}
		private set
		{
			levelRateValue = value;
		}
	}

	protected int skillLevel
	{
		get
		{
			return skillLevelValue;
		}
		private set
		{
			skillLevelValue = value;
		}
	}

	protected BaseEntity caster
	{
		get
		{
			return casterValue;
		}
		private set
		{
			casterValue = value;
		}
	}

	protected BaseEntity castee
	{
		get
		{
			return casteeValue;
		}
		private set
		{
			casteeValue = value;
		}
	}

	protected bool isToCaster
	{
		get
		{
			return isToCasterValue;
		}
		private set
		{
			isToCasterValue = value;
		}
	}

	/// <summary>
	/// The context stays in the fields after the override returns, until the next call overwrites
	/// it.
	/// </summary>
	public void apply(EffectStats effectStats, EffectLevelRate levelRate, int skillLevel, BaseEntity caster, BaseEntity castee, bool isToCaster)
	{
		this.levelRate = levelRate;
		this.skillLevel = skillLevel;
		this.caster = caster;
		this.castee = castee;
		this.isToCaster = isToCaster;
		apply(effectStats);
	}

	protected float getEffectValue(int valueIndex)
	{
		float baseValue = scriptTemplate.getEffectValue(valueIndex);
		float ratePerLevel = levelRate.getValue(valueIndex);
		float levelBonus = ratePerLevel * (float)skillLevel;
		// The level bonus moves the value away from zero: base 10, rate 2, level 3 gives 16; base
		// -10 gives -16.
		return ((!(baseValue >= 0f)) ? (baseValue - levelBonus) : (baseValue + levelBonus));
	}

	protected abstract void apply(EffectStats effectStats);
}
