/*
 * Coroutine-driven state machine over an enum. Each state is a coroutine on the owning
 * MonoBehaviour whose name is exactly the enum value's name, and the loop runs it to completion.
 * Whatever nextState holds at that point runs next, and prevState records the state that just
 * finished.
 */
using System.Collections;
using UnityEngine;

public class StateMachine<T> 
{
	private T					mCurState;
	private T					mNextState;
	private T					mPrevState;
	private MonoBehaviour		mMono;
	
	public StateMachine(MonoBehaviour mono, T invalidState = default(T))
	{
		if(!typeof(T).IsEnum)
		{
			Debug.LogError("T must be an enumerated type");
		}
		
		mCurState = invalidState;
		mNextState = invalidState;
		mPrevState = invalidState;
		mMono = mono;
	}

	public T nextState
	{
		get { return mNextState; }
		set { mNextState = value; }
	}

	public T prevState
	{
		get { return mPrevState; }
	}
	
	public T curState
	{
		get { return mCurState; }
	}

	public bool isUpdating
	{
		get	{ return mNextState.Equals(mCurState); }
	}

	public void Start(T state)
	{
		mNextState = state; 
		mCurState = mNextState;
		mMono.StartCoroutine(FSM());
	}

	public void OnEnable()
	{
		// Restarts the loop after re-enable unless the current state equals the enum's default
		// value.
		if(!mCurState.Equals(default(T)))
		{
			Start(mCurState);
		}
	}

	private IEnumerator FSM()
	{
		while(true)
		{
			// Starting the coroutine by name means a state with no matching method name fails
			// here.
			yield return mMono.StartCoroutine(mCurState.ToString());
			
			mPrevState = mCurState;
			mCurState = mNextState;
		}
	}
};
