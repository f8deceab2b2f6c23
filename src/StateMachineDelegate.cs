/*
 * Delegate-driven state machine indexed by enum value. StatePush registers enter, update and exit
 * delegates for each state, and nextState requests a change. Each Update applies a pending change
 * as exit then enter, then runs the current state's update. Everything starts at -1, so nothing
 * runs until nextState is set.
 */
using UnityEngine;

public class StateMachineDelegate<T>
{
	public const int STATE_INVALID = -1;
	
	private State[] 		mStateList;
	private int				mCurState = STATE_INVALID;
	private int				mNextState = STATE_INVALID;
	private int				mPrevState = STATE_INVALID;
	
	public StateMachineDelegate(int maxState)
	{
		if(!typeof(T).IsEnum)
		{
			Debug.LogError("T must be an enumerated type");
		}

		// Each enum value's integer must lie in 0..maxState-1 to index this array.
		mStateList = new State[maxState];
	}

	public T curState
	{
		get { return (T)(object)mCurState; }
	}

	public T nextState
	{
		get { return (T)(object)mNextState; }
		set
		{
			// The boxed enum is unboxed to int, which needs an int-backed enum.
			int intVal = (int)(object)value;
			if(intVal < 0 || intVal >= mStateList.Length)
			{
				Debug.LogError("INVALID STATE IDX!!");
			}
			
			mNextState = intVal;
		}
	}

	public T prevState
	{
		get { return (T)(object)mPrevState; }
	}

	public void StatePush(T curState, StateDelegate onEnter, StateDelegate onUpdate, StateDelegate onExit)
	{
		int intVal = (int)(object)curState;
		if(intVal < 0 || intVal >= mStateList.Length)
		{
			Debug.LogError("INVALID STATE IDX!!");
		}
		
		mStateList[intVal] = new State(onEnter, onUpdate, onExit);
	}

	public void Update()
	{
		if(mNextState != mCurState)
		{
			// Exit is skipped on the first change; after nextState = 2, the next Update runs state
			// 2's enter and then its update in the same call.
			if(mCurState != STATE_INVALID)
			{
				mStateList[mCurState].OnExit();
			}
			
			mPrevState = mCurState;
			mCurState = mNextState;

			mStateList[mCurState].OnEnter();
		}
		
		if(mCurState != STATE_INVALID)
		{
			mStateList[mCurState].OnUpdate();
		}
	}
}

/// <summary>
/// Calls its delegates without null checks, so each pushed state needs all three.
/// </summary>
class State
{
	private StateDelegate	mOnEnter;
	private StateDelegate	mOnUpdate;
	private StateDelegate	mOnExit;
	
	public State(StateDelegate onEnterCb, StateDelegate onEvolveCb, StateDelegate onExitCb)
	{
		mOnEnter = onEnterCb;
		mOnUpdate = onEvolveCb;
		mOnExit = onExitCb;
	}
	
	public void OnEnter()
	{
		mOnEnter();
	}
	
	public void OnUpdate()
	{
		mOnUpdate();
	}
	
	public void OnExit()
	{
		mOnExit();
	}
}
