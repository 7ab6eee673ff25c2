/*
 * Raises the phase from 0 to 1 once, the first frame the NPC's HP rate is at or below 0.5. The
 * coroutine started on enable checks every frame and ends after that change. The combat state
 * reads this phase.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
  public class MerrnanderRaidAI : NpcAI
  {
    public int phase { get; private set; }

    protected override void OnEnable()
    {
      base.OnEnable();
      StartCoroutine(updatePhase());
    }

    protected override NpcAiState createCombatNpcAiState()
    {
      return new MerrnanderCombatNpcAiState();
    }

    public override void sevPhaseChanged(int phase)
    {
      var statusCode = currentState.getCode();

      // A phase change outside combat or death also fires the angried trigger before the base
      // handling runs.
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
