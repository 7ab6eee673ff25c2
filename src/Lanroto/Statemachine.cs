/*
 * A generic finite state machine: states are objects bound to an owner, configure registers a
 * state and chains transit calls that map a trigger id to a target state, and trigger looks up the
 * current state's table, runs onExit on the old state and onEnter on the new one, then raises
 * eventTransitted. The constructor enters the initial state at once, and update forwards each call
 * to the current state's onUpdate.
 */
using System;
using System.Collections.Generic;


namespace Lanroto
{
	namespace Fsm
	{
        /// <summary>
        /// Subclasses implement the enter, exit and update hooks; owner is assigned only through
        /// initialize, which the machine calls whenever it registers a state.
        /// </summary>
        public abstract class State<OwnerType> where OwnerType : class
        {
            public OwnerType owner { get; private set; }

            public void initialize(OwnerType owner)
            {
                this.owner = owner;
            }

            public abstract void onEnter();
            public abstract void onExit();
            public abstract void onUpdate();
        }

        public class StateMachine<OwnerType> where OwnerType : class
        {
            private OwnerType _owner;

            /// <summary>
            /// Keyed by the state object itself, so a state instance has at most one representation
            /// holding all transitions that leave it.
            /// </summary>
            private Dictionary<State<OwnerType>, StateRepresentation> _stateRepresentationMap; 

            /// <summary>
            /// Remembered so reset can re-enter it.
            /// </summary>
            private State<OwnerType> _initialState;

            public delegate void TransittedDelegate(int triggerId);
            TransittedDelegate _delegateTransitted;
            public event TransittedDelegate eventTransitted {
                add {
                    TransittedDelegate a = _delegateTransitted, b;
                    do
                    {
                        b = a;
                        a = System.Threading.Interlocked.CompareExchange(ref _delegateTransitted, (TransittedDelegate)System.Delegate.Combine(b, value), a);
                    } while (a != b);
                }
                remove {
                    TransittedDelegate a = _delegateTransitted, b;
                    do
                    {
                        b = a;
                        a = System.Threading.Interlocked.CompareExchange(ref _delegateTransitted, (TransittedDelegate)System.Delegate.Remove(b, value), a);
                    } while (a != b);
                }
            }

            /// <summary>
            /// Set by the constructor through setInitialState; a null initial state throws there
            /// before any assignment.
            /// </summary>
            public State<OwnerType> currentState { get; private set; }



            /// <summary>
            /// capacity only sizes the representation map up front; the initial state's onEnter
            /// runs before the constructor returns, with the owner already bound.
            /// </summary>
            public StateMachine(int capacity, OwnerType owner, State<OwnerType> initialState)
            {
                _stateRepresentationMap = new Dictionary<State<OwnerType>, StateRepresentation>(capacity);
                _owner = owner;
                setInitialState(initialState);
            }

            public int stateRepresentationCount
            {
                get {
                    return _stateRepresentationMap.Count;
                }
            }

            /// <summary>
            /// Returns the dictionary's struct enumerator; a configure call that adds a new state
            /// while enumerating invalidates it.
            /// </summary>
            public Dictionary<State<OwnerType>, StateRepresentation>.Enumerator stateRepresentations
            {
                get {
                    return _stateRepresentationMap.GetEnumerator();
                }
            }


            /// <summary>
            /// Re-enters the initial state with onEnter but does not call onExit on the state being
            /// left.
            /// </summary>
            public void reset()
            {
                setInitialState(_initialState);
            }

            /// <summary>
            /// Repeated calls for the same state return configurations over the same
            /// representation, so transitions accumulate.
            /// </summary>
            public StateConfiguration configure(State<OwnerType> state)
            {
                return new StateConfiguration(getOrCreateRepresentation(state));
            }

            public class StateRepresentation
            {
                internal StateRepresentation(OwnerType owner, State<OwnerType> initialState)
                {
                    _transitions = new Dictionary<string, Transition<OwnerType>>();
                    _owner = owner;
                    _initialState = initialState;
                    // _initialState here is the state this representation stands for, the source
                    // of every transition it stores.
                    _initialState.initialize(_owner);
                }

                public void addTransition(int triggerId, State<OwnerType> finalState)
                {
                    // Binding the target to the owner here means a state reached only as a target
                    // never needs its own configure call.
                    finalState.initialize(_owner);
                    Transition<OwnerType> transiton = new Transition<OwnerType>(triggerId, _initialState, finalState);
                    // Keyed by the transition's hash code as a string; Dictionary.Add throws
                    // ArgumentException if that key is already present.
                    _transitions.Add(transiton.GetHashCode().ToString(), transiton);
                }

                public Transition<OwnerType> getTransition(int triggerId)
                {
                    Transition<OwnerType> transition = null;
                    // The lookup finds an entry only when Transition.getHashCode for this source
                    // and trigger equals the GetHashCode stored by addTransition.
                    int transitionHash = Transition<OwnerType>.getHashCode(_initialState, triggerId);
                    if (false == _transitions.TryGetValue(transitionHash.ToString(), out transition))
                    {
                        return null;
                    }
                    return transition;
                }

                OwnerType _owner;
                State<OwnerType> _initialState;
                Dictionary<string, Transition<OwnerType>> _transitions;
            }

            public class StateConfiguration
            {
                public StateConfiguration(StateRepresentation reprentation)
                {
                    _reprentation = reprentation;
                }

                /// <summary>
                /// Returns this, so calls chain: configure(idle).transit(1, walk).transit(2, jump).
                /// </summary>
                public StateConfiguration transit(int triggerId, State<OwnerType> finalState)
                {
                    _reprentation.addTransition(triggerId, finalState);
                    return this;
                }

                StateRepresentation _reprentation;
            }

            /// <summary>
            /// Returns false, changing nothing, when the current state was never configured or has
            /// no transition for triggerId.
            /// </summary>
            public bool trigger(int triggerId)
            {
                StateRepresentation currentRep = getRepresentation(currentState);
                if (currentRep == null) {
                    return false;
                }

                Transition<OwnerType> transition = currentRep.getTransition(triggerId);
                if (transition == null) {
                    return false;
                }

                transit(transition, triggerId);
                return true;
            }

            /// <summary>
            /// Moves directly without a transition lookup or eventTransitted, and does not call
            /// initialize on newState.
            /// </summary>
            public void transitState(State<OwnerType> newState)
            {
                currentState.onExit();
                currentState = newState;
                currentState.onEnter();
            }

            public void update()
            {
                if (currentState != null) {
                    currentState.onUpdate();
                }
            }

            /// <summary>
            /// Order matters: the owner is bound before onEnter so the hook can use it.
            /// </summary>
            private void setInitialState(State<OwnerType> state)
            {
                state.initialize(_owner);
                _initialState = state;
                currentState = state;
                currentState.onEnter();
            }

            private void transit(Transition<OwnerType> transition, int triggerId)
            {
                currentState.onExit();
                currentState = transition.finalState;
                currentState.onEnter();

                // Handlers run after the new state's onEnter, so they observe currentState already
                // changed.
                if (_delegateTransitted != null){
                    _delegateTransitted(triggerId);
                }
            }

            /// <summary>
            /// Creates the representation on first use, which also binds the state to the owner.
            /// </summary>
            private StateRepresentation getOrCreateRepresentation(State<OwnerType> state)
            {
                StateRepresentation representation = getRepresentation(state);
                if (representation == null) {
                    representation = new StateRepresentation(_owner, state);
                    _stateRepresentationMap.Add(state, representation);
                }
                return representation;
            }

            private StateRepresentation getRepresentation(State<OwnerType> state)
            {
                StateRepresentation representation = null;
                _stateRepresentationMap.TryGetValue(state, out representation);
                return representation;
            }
        }
    }
}
