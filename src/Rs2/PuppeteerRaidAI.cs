/*
 * Starts a coroutine on enable that checks the HP rate each frame. The first time it is at or
 * below 0.5, it moves the phase from 0 to 1 and reports the change, then the coroutine ends.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
  public class PuppeteerRaidAI : NpcAI
  {
    public int phase { get; private set; }

    protected override void OnEnable()
    {
      base.OnEnable();
      StartCoroutine(updatePhase());
    }

    protected override NpcAiState createCombatNpcAiState()
    {
      return new PuppeteerCombatNpcAiState();
    }

    public override void sevPhaseChanged(int phase)
    {
      var statusCode = currentState.getCode();

      // Unless the NPC is already in combat or dead, the angried trigger fires before the base
      // phase handling runs.
      if (statusCode != NpcAiState.Code.combat && statusCode != NpcAiState.Code.dead)
      {
        trigger(NpcAiTriggerId.angried);
      }

      base.sevPhaseChanged(phase);
    }

    private IEnumerator updatePhase()
    {
      float hpRate;

      while (true)
      {
        yield return null;

        if (phase == 0)
        {
          hpRate = npc.getHpRate();

          if (hpRate <= 0.5f)
          {
            phase += 1;
            sevPhaseChanged(phase);
          }
        }
        else if (phase == 1)
        {
          yield break;
        }
      }
    }
  }
}
