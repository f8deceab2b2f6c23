using System;
using UnityEngine;

/// <summary>
/// An island on the overworld map: a tap reports it to the map, which acts by its type. A player
/// island holds the opponent a scan placed on it (the default value when it is empty).
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
[RequireComponent(typeof(BoxCollider))]
public class BtnIslandInfo : MonoBehaviour
{
	public enum TYPE
	{
		BASE_MY,
		BASE_PLAYER,
		CAMPAIGN,
		TUTORIAL,
		SANDBOX,
	}

	[SerializeField] TYPE mType;

	public event Action<BtnIslandInfo> mOnClicked;

	public TYPE type { get { return mType; } }

	public PlayerGameInfo oppInfo { get; set; }

	void Awake()
	{
		GetComponent<tk2dUIItem>().OnClick += OnClick;
	}

	void OnClick()
	{
		if (mOnClicked != null) mOnClicked(this);
	}
}
