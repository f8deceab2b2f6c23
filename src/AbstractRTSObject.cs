using UnityEngine;
using System;

/// <summary>
/// Base of every unit and structure in battle: its faction, hit points, selection and messages,
/// and the notices sent before and after it is destroyed.
/// </summary>
public abstract class AbstractRTSObject : MonoBehaviour, ISelectable, IDamageable, IEntity<RTS_ENTITY_MSG>
{
	[SerializeField]
	protected FACTION mFaction = FACTION.NEUTRAL;
	[SerializeField]
	protected float mHitPts = 100f;
	[SerializeField]
	protected float mHitPtsMax = 100f;

	protected Transform mTransform;
	private bool mIsDestroyed = false;

	public event Action<AbstractRTSObject> mOnDestroyPre;
	public event Action<AbstractRTSObject> mOnDestroyPost;

	public FACTION faction
	{
		get { return mFaction; }
		set { mFaction = value; }
	}

	public float hitPoints { get { return mHitPts; } }

	public bool isHpDepleted { get { return mHitPts <= 0f; } }

	public virtual Vector3 position
	{
		get { return mTransform.position; }
		set { mTransform.position = value; }
	}

	protected virtual void Awake()
	{
		mTransform = transform;
	}

	public virtual void OnSelectedIndividual()
	{
		OnSelected();
	}

	public virtual void OnSelected()
	{
	}

	public virtual void OnDeSelected()
	{
	}

	/// <summary>
	/// Hit points never drop below zero; the first hit that empties them calls OnHitPtsDepleted,
	/// later hits are ignored.
	/// </summary>
	public virtual void ApplyDamage(float dmg)
	{
		if(isHpDepleted)
		{
			return;
		}

		mHitPts = Mathf.Max(0f, mHitPts - dmg);
		OnHitPtsUpdate();

		if(isHpDepleted)
		{
			OnHitPtsDepleted();
		}
	}

	protected virtual void OnHitPtsDepleted()
	{
	}

	protected virtual void OnHitPtsUpdate()
	{
	}

	public virtual void BehaviourEnabled(bool enabled)
	{
	}

	public virtual void OnFactionPlayerSet(FACTION playerFaction)
	{
	}

	public virtual object ProcessMsg(RTS_ENTITY_MSG msg, object param)
	{
		return null;
	}

	/// <summary>
	/// Removes the object once: destroyNow true takes it away at once (clearing a layout), false at
	/// the end of the frame (death). The pre notice comes before, the post notice after.
	/// </summary>
	public void RTSObjDestroy(bool destroyNow)
	{
		if(mIsDestroyed)
		{
			return;
		}
		mIsDestroyed = true;

		if(mOnDestroyPre != null) mOnDestroyPre(this);

		if(destroyNow)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}

		if(mOnDestroyPost != null) mOnDestroyPost(this);
	}
}
