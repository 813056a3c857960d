using System;
using System.Collections.Generic;

namespace CalvaLor
{
    // Specifies what action has been performed on a state of a finite state machine.
    public enum FiniteStateChangeAction
    {
        Ending, // The finite state machine is about to end a state.
        Ended, // The finite state machine has ended a state.
        Begun, // The finite state machine has begun a state.
    }

    // Represents a state change event.
    public class FiniteStateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Passes a state to OnStateChange, so the state must not be null.
        /// </summary>
        public FiniteStateChangeEventArgs(FiniteStateChangeAction action, FiniteState state)
        {
            Diagnostic.Assert(state != null);
            this.Action = action;
            this.State = state;
        }

        // Specifies what action has been performed on a state of a finite state machine.
        public FiniteStateChangeAction Action { get; private set; }

        // Gets the state that is involved in the action.
        public FiniteState State { get; private set; }
    }

    // Represents a state of a finite state machine.
    public abstract class FiniteState
    {
        // Define the state-specific event 'StateChange'.
        event EventHandler<FiniteStateChangeEventArgs> _stateChange;

        // A state of a finite state machine.
        public FiniteState()
        {
        }

        // StateChange event.
        public event EventHandler<FiniteStateChangeEventArgs> StateChange
        {
            add { this._stateChange += value; }
            remove { this._stateChange -= value; }
        }

        // Called when this state becomes the active state of a finite state machine.
        // It may include parameters ('parameters') that are used to customize this action.
        public virtual void Begin(params object[] parameters)
        {
        }

        // Called when another state becomes the active state of a finite state machine.
        // If the 'abort' parameter is true, the finite state machine has been aborted
        // and states are being destroyed.
        public virtual void End(bool abort)
        {
        }

        // Called once per frame so the state can update itself.
        public virtual void Run()
        {
        }

        // Raises the 'StateChange' event for this state.
        internal void OnStateChange(FiniteStateChangeEventArgs e)
        {
            // Subscribers run in the order of the transition: Ending, Ended, then Begun.
            if (this._stateChange != null)
            {
                this._stateChange(this, e);
            }
        }
    }

    // Represents a finite state machine.
    public class FiniteStateMachine
    {
        Dictionary<Type, FiniteState> states;

        /// <summary>
        /// Only one transition can be pending at a time; a second post before Update replaces the
        /// first.
        /// </summary>
        public Type pendingStateType; // The type of the next state to become activated in the next invocation of Update.
        object[] pendingStateParameters; // The parameters that will be passed into states when initially Begun.
        // Define the state machine-specific event 'StateChange'.
        event EventHandler<FiniteStateChangeEventArgs> _stateChange;

        // Represents a finite state machine.
        public FiniteStateMachine()
        {
            this.states = new Dictionary<Type, FiniteState>();
        }

        // StateChange event.
        public event EventHandler<FiniteStateChangeEventArgs> StateChange
        {
            add { this._stateChange += value; }
            remove { this._stateChange -= value; }
        }

        // Gets the currently active state of the finite state machine.
        public FiniteState CurrentState { get; private set; }

        // Gets the initial state of the finite state machine.
        public Type InitialStateType { get; private set; }

        // Aborts this finite state machine.
        public void Abort()
        {
            // Abort the current state.
            if (this.CurrentState != null)
            {
                this.CurrentState.End(true);
                this.CurrentState = null;
            }
        }

        // Clears the finite state machine.
        public void Clear()
        {
            Abort();
            this.states.Clear();
        }

        // Tries to obtain a registered state of specified type.
        public FiniteState FindState(Type stateType)
        {
            FiniteState state;
            if (this.states.TryGetValue(stateType, out state))
            {
                return state;
            }
            return null;
        }

        // Tries to obtain a registered state of specified type.
        public T GetState<T>() where T : FiniteState
        {
            // Returns the first assignable match in dictionary order, so with several subclasses
            // of T the result is unspecified.
            foreach (FiniteState state in this.states.Values)
            {
                if (state is T)
                {
                    return state as T;
                }
            }

            return null;
        }

        // Registers a state by specified type and instance. Finite state machines can work with only one state per instance type.
        public void RegisterState(FiniteState state)
        {
			// Keys by the runtime type, so GetState<T> and FindState(typeof(X)) need the exact
			// class for this lookup.
			this.RegisterState(state.GetType(), state);
        }

        // Registers an initial state by specified type and instance. Finite state machines can work with only one state per instance type.
        public void RegisterInitialState(FiniteState state)
        {
            this.RegisterInitialState(state.GetType(), state);
        }

        // Registers a state by specified type and instance. Finite state machines can work with only one state per instance type.
        public void RegisterState(Type type, FiniteState state)
        {
            Diagnostic.Assert(type != null, "Invalid null type parameter.");
            if (state == null)
            {
                // A null state unregisters the type, but a current state of that type stays
                // active.
                this.states.Remove(type); // remove the previous state registered
            }
            else
            {
                if (!this.states.ContainsKey(type))
                {
                    this.states.Add(type, state);
                }
                else
                {
                    Diagnostic.Error("The finite state machine already has a record for state of type '{0}'.", type);
                }
            }
        }

        // Registers an initial state by specified type and instance. Finite state machines can work with only one state per instance type.
        public void RegisterInitialState(Type type, FiniteState state)
        {
            Diagnostic.Assert(type != null, "Invalid null type parameter.");
            if (state == null)
            {
                this.RegisterState(type, state); // remove the previous state registered
            }
            else
            {
                // If the type is already registered, the call is ignored and no initial type is
                // set.
                if (!this.states.ContainsKey(type))
                {
                    this.RegisterState(type, state);
                    this.InitialStateType = type;
                }
            }
        }

        // Posts an state transition event to the given state type with specified parameters.
        // The transition’s action won't actually be invoked until we reach the next update.
        public void PostStateChange(Type type, params object[] parameters)
        {
            // The pending state will be changed in the next invocation of 'Update'.
            this.pendingStateType = type;
            this.pendingStateParameters = parameters;
        }

        // Heartbeat (every frame). Runs and transitions states as necessary.
        public void Update()
        {
            // Loops until nothing is pending, so a Begin or an event handler that posts another
            // change is carried out in the same Update.
            for (; ; )
            {
                if (this.CurrentState != null)
                {
                    if (this.pendingStateType != null)
                    {
                        // Give the state a chance to clean up.
                        this.OnStateChange(new FiniteStateChangeEventArgs(FiniteStateChangeAction.Ending, this.CurrentState));
                        this.CurrentState.End(false);
                        this.OnStateChange(new FiniteStateChangeEventArgs(FiniteStateChangeAction.Ended, this.CurrentState));
                        // Cleared before looking up the next state, so an unregistered target
                        // leaves the machine with no current state.
                        this.CurrentState = null;
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    if (this.pendingStateType != null)
                    {
                        Type type = this.pendingStateType;
                        object[] parameters = this.pendingStateParameters;
                        // Pending values are cleared before Begin, so Begin can post a new change
                        // without it being lost.
                        this.pendingStateType = null;
                        this.pendingStateParameters = null;
                        // Find the next state.
                        FiniteState state = null;
                        if (this.states.TryGetValue(type, out state))
                        {
                            this.CurrentState = state;
                            this.CurrentState.Begin(parameters);
                            this.OnStateChange(new FiniteStateChangeEventArgs(FiniteStateChangeAction.Begun, this.CurrentState));
                        }
                        else
                        {
                            Diagnostic.Error("Trying to change to unregistered state of type '{0}'", type);
                        }
                    }
                    else
                    {
                        // Run is skipped when there is no current state and nothing is pending.
                        return;
                    }
                }
            }

            // Run the currently active state.
            this.CurrentState.Run();
        }

        // Raises the 'StateChange' event.
        void OnStateChange(FiniteStateChangeEventArgs e)
        {
            // NOTE: The finite state machine passes the state that performs the action,
            // 'FiniteState.OnStateChanged', and then state machine's action 'StateChange'.

            // FiniteState.
            e.State.OnStateChange(e);

            // FiniteStateMachine.
            if (this._stateChange != null)
            {
                this._stateChange(this, e);
            }
        }
    }
}
