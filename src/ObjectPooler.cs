using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps clones of a prefab for reuse. An inactive clone is free: Claim activates one (making a new
/// clone when none is free) and Release deactivates it, so an item that switches itself off is
/// back in the pool too, and releasing twice does no harm.
/// </summary>
public class ObjectPooler<T> : MonoBehaviour where T : Component
{
	[SerializeField]
	private T mPrefab;
	[SerializeField]
	private int mCountInit = 10;

	private List<T> mItems = new List<T>();

	protected virtual void Awake()
	{
		for(int i = 0; i < mCountInit; i++)
		{
			Create();
		}
	}

	public T Claim()
	{
		for(int i = 0; i < mItems.Count; i++)
		{
			if(mItems[i] != null && !mItems[i].gameObject.activeSelf)
			{
				mItems[i].gameObject.SetActive(true);
				return mItems[i];
			}
		}

		T obj = Create();
		obj.gameObject.SetActive(true);
		return obj;
	}

	public void Release(T obj)
	{
		obj.gameObject.SetActive(false);
	}

	/// <summary>
	/// Releases after delay seconds, e.g. a particle once it has played.
	/// </summary>
	public void Release(T obj, float delay)
	{
		StartCoroutine(ReleaseDelayed(obj, delay));
	}

	private IEnumerator ReleaseDelayed(T obj, float delay)
	{
		yield return new WaitForSeconds(delay);
		Release(obj);
	}

	private T Create()
	{
		T obj = (T)Instantiate(mPrefab);
		obj.transform.parent = transform;
		obj.gameObject.SetActive(false);

		IPooledObject<T> pooled = obj as IPooledObject<T>;
		if(pooled != null)
		{
			pooled.pooler = this;
		}

		mItems.Add(obj);
		return obj;
	}
}
