/*
 * Runs keyed states, each with optional enter, update and exit callbacks, where a missing callback
 * becomes a no-op. SetState records the target, and the switch happens on the next Update.
 */
using System;
using System.Collections.Generic;

public class StateMachine<Type>
{
	private class State
	{
		public Action Enter { get; private set; }

		public Action Update { get; private set; }

		public Action Exit { get; private set; }

		public State()
		{
			Enter = EmptyAction;
			Update = EmptyAction;
			Exit = EmptyAction;
		}

		public State(Action enter, Action update, Action exit)
		{
			Enter = ((enter == null) ? EmptyAction : enter);
			Update = ((update == null) ? EmptyAction : update);
			Exit = ((exit == null) ? EmptyAction : exit);
		}

		private static void EmptyAction()
		{
		}
	}

	private Dictionary<Type, State> stateTable = new Dictionary<Type, State>();

	private State currentState;

	private State nextState;

	public Type nowKey { get; private set; }

	public StateMachine<Type> Add(Type key, Action enter = null, Action update = null, Action exit = null)
	{
		stateTable[key] = new State(enter, update, exit);
		return this;
	}

	public void SetState(Type key)
	{
		nextState = stateTable[key];
		nowKey = key;
	}

	/// <summary>
	/// SetState must come first, or currentState is null here. Setting the current key again does
	/// not re-run Enter.
	/// </summary>
	public void Update()
	{
		if (nextState != currentState)
		{
			if (currentState != null)
			{
				currentState.Exit();
			}
			currentState = nextState;
			currentState.Enter();
		}
		currentState.Update();
	}

	public bool IsStateEquals(Type state)
	{
		return nowKey.Equals(state);
	}

	public void Clear()
	{
		stateTable.Clear();
		currentState = null;
		nextState = null;
	}
}
