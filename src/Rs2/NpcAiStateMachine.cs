using Lanroto.Fsm;

namespace Rs2
{
    public class NpcAiStateMachine : StateMachine<NpcAI>
    {
        /// <summary>
        /// The first base argument is 30; its meaning is defined by the Lanroto.Fsm base class.
        /// </summary>
        public NpcAiStateMachine(NpcAI owner, State<NpcAI> initialState) : base(30, owner, initialState)
        {
        }
    }
}
