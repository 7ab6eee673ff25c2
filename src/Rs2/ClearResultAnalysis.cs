/*
 * Picks which victory voice plays after a stage clear. Callers call resetFlags, report battle
 * events through the flag setters, then call checkClearResult, which rolls weighted random checks
 * against those flags and stores the outcome in _state. playVictoryVoice maps _state to an audio
 * event name, and setState can assign _state without rolling.
 */
using UnityEngine;

namespace Rs2
{
    public class ClearResultAnalysis
	{
		private bool _useRessurection;
		private bool _supporterDied;
		private bool _clearHighRank;
		private bool _useSkill;
		private bool _transformed;
		private bool _isRankableStage;
		private ClearResultState _state;

		public void setState(ClearResultState state)
		{
			_state = state;
		}

		public void resetFlags()
		{
			_useRessurection = false;
			_supporterDied = false;
			_clearHighRank = false;
			_useSkill = false;
			_transformed = false;
			_isRankableStage = false;
		}

		public void useRessurection()
		{
			_useRessurection = true;
		}

		public void supporterDied()
		{
			_supporterDied = true;
		}

		/// <summary>
		/// Any call marks the stage as rankable, so the rank branch of getClearResult runs only for
		/// stages that reported a rank; the argument chooses high or low.
		/// </summary>
		public void clearHighRank(bool clearHighRank)
		{
			_isRankableStage = true;
			_clearHighRank = clearHighRank;
		}

		public void useSkill()
		{
			_useSkill = true;
		}

		public void transformed()
		{
			_transformed = true;
		}

		public void checkClearResult()
		{
			_state = getClearResult();
		}

		/// <summary>
		/// Checks run in a fixed priority order, and the first passing roll wins. Unity's integer
		/// Random.Range excludes 100, so "&lt;= 35" passes on 36 of the values 0..99, a 36% chance;
		/// the later checks give 26%, 16%, 21% and 11%. If every check fails, Default is returned.
		/// </summary>
		private ClearResultState getClearResult()
		{
			if (_useRessurection && Random.Range(0, 100) <= 35)
			{
				return ClearResultState.UseRessurection;
			}
			if (_supporterDied && Random.Range(0, 100) <= 25)
			{
				return ClearResultState.SupporterDied;
			}
			if (_isRankableStage)
			{
				if (_clearHighRank)
				{
					if (Random.Range(0, 100) <= 15)
					{
						return ClearResultState.ClearHighRank;
					}
				}
				else if (Random.Range(0, 100) <= 20)
				{
					return ClearResultState.ClearLowRank;
				}
			}
			if (!_useSkill && Random.Range(0, 100) <= 10)
			{
				return ClearResultState.UseNoSkill;
			}
			if (_transformed)
			{
				if (Random.Range(0, 100) <= 10)
				{
					return ClearResultState.Transformed;
				}
			}
			else if (Random.Range(0, 100) <= 10)
			{
				return ClearResultState.DidNotTransform;
			}
			return ClearResultState.Default;
		}

		public void playVictoryVoice()
		{
			string eventName = string.Empty;
			ClearResultState state = _state;
			switch(state)
			{
			case ClearResultState.Transformed:
				eventName = "Voice_Transformed";
				break;
			case ClearResultState.UseNoSkill:
				eventName = "Voice_UseNoSkill";
				break;
			case ClearResultState.DidNotTransform:
				eventName = "Voice_DidNotTransform";
				break;
			case ClearResultState.ClearHighRank:
				eventName = "Voice_ClearHighRank";
				break;
			case ClearResultState.ClearLowRank:
				eventName = "Voice_ClearLowRank";
				break;
			case ClearResultState.Default:
				eventName = "Voice_Default";
				break;
			case ClearResultState.UseRessurection:
				eventName = "Voice_UseRessurection";
				break;
			case ClearResultState.SupporterDied:
				eventName = "Voice_SupporterDied";
				break;
			default:
				eventName = string.Empty;
				break;
			}
			MonoSingleton<AudioManager>.instance.stopVoices();
			MonoSingleton<AudioManager>.instance.playEffectSound(eventName);
		}
	}
}
