/*
 * Base for platform input translators that expose a current enum context together with screen
 * position, move delta and range delta. Subclasses set mContextCur in Evaluate. swipeVel defaults
 * to zero and ignores writes.
 */
using UnityEngine;

public abstract class InputContext<T> 
{

	public abstract Vector2 scrnPosCur{ get;}
	public abstract Vector2 deltaMove{ get;}
	public abstract float deltaRange{ get;}
	public virtual Vector2 swipeVel
	{
		get
		{
			return Vector2.zero;
		}
		set{}
	}


	protected T mContextCur = default(T);
	public T curContext{ get{ return mContextCur;}}

	public abstract void Evaluate();
	public abstract void Reset();

	public InputContext()
	{
		if(!typeof(T).IsEnum)
			Debug.LogError("T must be an enumerated type");
	}

	public virtual void OnGUIDebug()
	{
		// Drawn only during Repaint.
		if(Event.current.type != EventType.Repaint)
			return;

		GUI.Label(new Rect(0,0, 400,50), "INPUT CONTEXT:" + mContextCur.ToString());
	}


}
