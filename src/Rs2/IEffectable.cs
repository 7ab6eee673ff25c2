/*
 * Receives combat feedback: grab alarm on or off, dodge, counter, and an EffectResult applied with
 * its attacker, skill templates and message prefix text id.
 */
using UnityEngine;

namespace Rs2
{
	public interface IEffectable
	{
		void showGrabAlaram(bool on);

		void dodged();

		void countered();

		void applyEffectResult(BaseEntity attacker, EffectResult effectResult, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, string messagePrefixTxtId);
	}
}
