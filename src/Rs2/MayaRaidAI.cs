/*
 * Tracks a raid boss's phase from its health and supplies MayaCombatNpcAiState as its combat
 * state. A coroutine started on enable checks the HP rate every frame and raises the phase at
 * fixed thresholds, reporting each step through sevPhaseChanged.
 */
using System.Collections;

namespace Rs2
{
    public class MayaRaidAI : NpcAI
    {
        public int phase
        {
            get;
            private set;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // 根据伤害变化phase
            this.StartCoroutine(this.updatePhase());
        }

        protected override NpcAiState createCombatNpcAiState()
        {
            return new MayaCombatNpcAiState();
        }

        public override void sevPhaseChanged(int phase)
        {
            // An NPC outside combat or death gets the angried trigger before the base handler
            // runs.
            var prevState = this.currentState.getCode();

            if (prevState != NpcAiState.Code.combat && prevState != NpcAiState.Code.dead)
            {
                trigger(NpcAiTriggerId.angried);
            }

            base.sevPhaseChanged(phase);
        }

        private IEnumerator updatePhase()
        {
            while (true)
            {
                yield return null;

                var hpRate = this.npc.getHpRate();

                // At most one step per frame: HP falling from full to 40% at once gives phase 1
                // that frame and phase 2 the next.
                if (this.phase == 0)
                {
                    if (hpRate <= 0.75f)
                    {
                        this.phase += 1;
                        this.sevPhaseChanged(this.phase);
                    }
                }
                else if (this.phase == 1)
                {
                    if (hpRate <= 0.5f)
                    {
                        this.phase += 1;
                        this.sevPhaseChanged(this.phase);
                    }
                }
                else if (this.phase == 2)
                {
                    // 提前退出
                    yield break;
                }
            }
        }

    }
}
