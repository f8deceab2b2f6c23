/*
 * Gives game states one entry point to the unit and structure managers. Awake finds the collection
 * managers among its children and the offense, defense and placement managers in the scene. Most
 * public events forward add and remove directly to those managers' delegates, so subscribing is
 * only possible after Awake. The facade captures the HQ when it is created and re-raises its
 * hit-point-depleted and destroyed events as its own. It routes input to the offense or defense
 * managers, keeps defense unit and structure selections exclusive of each other, and raycasts the
 * mouse position onto land or sea.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RtsUnitFacade : MonoBehaviour 
{
	// serialized members
	[SerializeField]
	private FACTION mFactionPlayer = FACTION.DEFENSE;
	
	// private members
	// for both faction
	private UnitMgrCollection mUnitMgrCollection;
	private StructureMgrCollection mStructureCollection;
	
	// for offense
	private UnitMgrOffense mUnitMgrOffense;
	
	// for defense
	private UnitMgrDefense mUnitMgrDefense;
	private StructureMgrPlacement mStructMgrPlacement;
	
	
	// cursors
	private CursorOB2 mCursor;
	
	/// <summary>
	/// Null until a structure of type HQ is created through the structure collection.
	/// </summary>
	private UnitHQ mStructureHQ;
	
	// public events
	// for both faction
	public event Action<UnitBase> OnUnitCreated
	{
		// There is no backing field here: the handler lives on the collection manager, which is
		// found in Awake.
		add{ mUnitMgrCollection.mOnUnitCreated += value; }
		remove { mUnitMgrCollection.mOnUnitCreated -= value; }
	}
	
	public event Action<UnitBase> OnUnitDestroyed
	{
		add{ mUnitMgrCollection.mOnUnitDestroyed += value; }
		remove { mUnitMgrCollection.mOnUnitDestroyed -= value; }
	}
	
	// for offense
	public event Action OnPathDrawn
	{
		add { 
			// With no offense manager in the scene, add and remove do nothing, so such
			// subscriptions are dropped without an error.
			if(mUnitMgrOffense != null) 
				mUnitMgrOffense.mOnPathDrawn += value; 
		}
		remove { 
			if(mUnitMgrOffense != null)  
				mUnitMgrOffense.mOnPathDrawn -= value; 
		}
	}
	
	public event Action<int> OnOffenseMultiSelect
	{
		add { 
			if(mUnitMgrOffense != null) 
				mUnitMgrOffense.mOnSelectMulti += value; 
		}
		remove { 
			if(mUnitMgrOffense != null)  
				mUnitMgrOffense.mOnSelectMulti -= value; 
		}
	}
	
	public event Action<UnitBase> OnUnitDrawPath
	{
		add { 
			if(mUnitMgrOffense != null) 
				mUnitMgrOffense.mOnUnitDrawpath += value; 
		}
		remove { 
			if(mUnitMgrOffense != null)  
				mUnitMgrOffense.mOnUnitDrawpath -= value; 
		}
	}
	
	// for defense
	public event Action mOnHQDestroyed;
	public event Action mOnHQHitPtsDepleted;
	
	public event Action<UnitStructure> OnStructureCreated
	{
		add{ mStructureCollection.mOnStructureCreate += value; }
		remove { mStructureCollection.mOnStructureCreate -= value; }
	}
	
	public event Action<UnitStructure> OnStructureDestroyed
	{
		add{ mStructureCollection.mOnStructureDestroy += value; }
		remove { mStructureCollection.mOnStructureDestroy -= value; }
	}
	
	
	
	public event Action<UnitBase> OnUnitDefenseSelected
	{
		// Unlike the offense events, defense events do not check for a missing manager.
		add{ mUnitMgrDefense.mOnUnitSelected += value; }
		remove { mUnitMgrDefense.mOnUnitSelected -= value; }
	}
	
	public event Func<Vector3, bool> OnUnitDefenseDragEval
	{
		add{ mUnitMgrDefense.mOnUnitDragEval += value; }
		remove { mUnitMgrDefense.mOnUnitDragEval -= value; }
	}
	
	public event Action<UnitStructure> OnStructureSelected
	{
		add{ mStructMgrPlacement.mOnStructureSelected += value; }
		remove { mStructMgrPlacement.mOnStructureSelected -= value; }
	}
	
	public event Action<UnitStructure> OnStructurePlaced
	{
		add{ mStructMgrPlacement.mOnStructurePlaced += value; }
		remove { mStructMgrPlacement.mOnStructurePlaced -= value; }
	}
	
	// public properties
	// for both faction
	public FACTION playerFaction
	{
		get 
		{ 
			return mFactionPlayer; 
		}
		
		set 
		{
			// Setting the faction pushes it to every AbstractRTSObject that FindObjectsOfType
			// returns and deselects each one.
			mFactionPlayer = value;
			
			// setup each unit faction
			AbstractRTSObject[] rtsObjects = 
				(AbstractRTSObject[])FindObjectsOfType(typeof(AbstractRTSObject));
			
			for(int i=0; i < rtsObjects.Length; i++)
			{
				rtsObjects[i].OnFactionPlayerSet(mFactionPlayer);
				rtsObjects[i].OnDeSelected();
			}
		}
	}
	
	public UnitHQ structureHQ
	{
		get { return mStructureHQ; }
	}
	
	public bool isPlayerOffense
	{
		get { return mFactionPlayer == FACTION.OFFENSE; }
	}
	
	public List<UnitBase> unitsAll
	{
		get { return mUnitMgrCollection.unitsAll; }
	}
	
	public List<UnitStructure> structuresAll
	{
		get { return mStructureCollection.structuresAll; }
	}
	
	// for offense
	// for defense
	public LayerMask layerUnitDefense
	{
		// Combines the bit masks of the defense and building layers; for example, masks 256 and
		// 512 give 768.
		get { return (LayerMask) ((int)mUnitMgrCollection.layerDef | (int)mUnitMgrCollection.layerBuilding); }
	}
	
	// air strike
	public UnitAirStrike airStrikeF15
	{
		get { return mUnitMgrCollection.unitAirStrikeF15; }
	}
	
	public UnitAirStrike airStrikeF16
	{
		get { return mUnitMgrCollection.unitAirStrikeF16; }
	}
	
	
	void Awake()
	{
		// setup 
		mUnitMgrCollection 			= GetComponentInChildren<UnitMgrCollection>();
		mStructureCollection		= GetComponentInChildren<StructureMgrCollection>();
		
		// The facade's own subscription lets it capture the HQ as soon as the HQ is created.
		mStructureCollection.mOnStructureCreate += OnStructureCreate;
				 
		mCursor						= GetComponent<CursorOB2>();
						
		mUnitMgrOffense = FindObjectOfType<UnitMgrOffense>();
		// Offense-side wiring only happens when a UnitMgrOffense exists in the scene.
		if(mUnitMgrOffense) 
			mUnitMgrOffense.mOnDragTargetEval += OnDragTargetEval;
		
		mUnitMgrDefense = FindObjectOfType<UnitMgrDefense>();
		
		if(mUnitMgrDefense) 
			mUnitMgrDefense.mOnUnitSelected += OnUnitDefenseSelectedCb;	
		
		mStructMgrPlacement = FindObjectOfType<StructureMgrPlacement>();	
			
		if(mStructMgrPlacement)
		{
			mStructMgrPlacement.mOnStructureSelected += OnStructureSelectedCb;			
		}
	}
	
	void Start()
	{
		// Applying the serialized faction through the setter makes objects present at Start get
		// the player faction and start deselected.
		playerFaction = mFactionPlayer;
	}
	
	void OnStructureCreate(UnitStructure curStruct)
	{
		if(curStruct.type == STRUCTURES.HQ)
		{
			// The cast assumes any HQ-typed structure is a UnitHQ; any other type throws
			// InvalidCastException.
			mStructureHQ = (UnitHQ)curStruct;
			
			mStructureHQ.mOnDestroyPost += OnHQDestroyed;
			mStructureHQ.mOnHitPtsDepleted += OnHQHitPtsDepleted;
			
			// The HQ health display is shown only when the player is the offense.
			mStructureHQ.showHP = mFactionPlayer == FACTION.OFFENSE;
		}
	}
	
	/// <summary>
	/// Never subscribed, so HQ handlers are not removed here.
	/// </summary>
	void OnStructureDestroy(UnitStructure curStruct)
	{
		if(curStruct == mStructureHQ)
		{
			mStructureHQ.mOnDestroyPost -= OnHQDestroyed;
			mStructureHQ.mOnHitPtsDepleted -= OnHQHitPtsDepleted;
		}
	}
	
	void OnHQHitPtsDepleted()
	{
		if(mOnHQHitPtsDepleted != null)
			mOnHQHitPtsDepleted();
	}
	
	void OnHQDestroyed(AbstractRTSObject rtsObj)
	{
		if(mOnHQDestroyed != null)
			mOnHQDestroyed();
	}
	
	// public functions
	// for both faction
	public void InputContextProcessOffense(InputContext<RTSInputContext> inputContext)
	{
		// With no offense manager, all offense input is ignored.
		if(mUnitMgrOffense == null)
			return;
		
		switch(inputContext.curContext)
		{
		case RTSInputContext.DROP:
			// A drop resets the cursor before the manager handles the input.
			mCursor.ImgSet(CursorOB2.CURSOR.NONE);
			break;
		}
		
		mUnitMgrOffense.InputContextProcess(inputContext);
	}
	
	void OnDragTargetEval(Vector2 scrnPos, bool isTarget)
	{
		if(isTarget)
		{
			mCursor.ImgSet(CursorOB2.CURSOR.TARGET);			
		}
		else
		{
			mCursor.ImgSet(CursorOB2.CURSOR.NONE);			
		}
	}
	
	public UnitBase UnitCreate(UNITS unit, int unitLvl, FACTION unitFaction, Vector3 startPos)
	{
		// The player faction is passed along so the new unit can set up its view for the player.
		return mUnitMgrCollection.UnitCreate(unit, unitLvl, unitFaction, startPos, mFactionPlayer);
	}
	
	// for defense
	public void InputContextProcessDefense(InputContext<RTSInputContext> inputContext)
	{
		// Defense input goes to the unit manager first, then to the placement manager.
		mUnitMgrDefense.InputContextProcess(inputContext);
		mStructMgrPlacement.InputContextProcess(inputContext);
	}
	
	void OnUnitDefenseSelectedCb(UnitBase unitDef)
	{
		// Selecting a defense unit clears the structure selection; a null selection leaves it
		// unchanged.
		if(unitDef != null)
		{
			mStructMgrPlacement.StructureSelectClear();
		}
	}
	
	void OnStructureSelectedCb(UnitStructure curStruct)
	{
		// The mirror of OnUnitDefenseSelectedCb: selecting a structure clears the defense unit
		// selection.
		if(curStruct != null)
		{
			mUnitMgrDefense.UnitSelectClear();
		}
	}
	
	public UnitStructure StructureCreate(STRUCTURES type, int lvl, Vector3 pos, Vector3 rot)
	{
		// Structures created here are always in the DEFENSE faction.
		return mStructureCollection.StructureCreate(type, lvl, FACTION.DEFENSE, pos, rot, mFactionPlayer);
	}
	
	public void StructureHQSetup(int lvl)
	{
		// Does nothing until an HQ has been created.
		if(mStructureHQ != null)
		{
			mStructureCollection.StructureSetup(mStructureHQ, lvl);
		}
	}
	
	public void UnitRotate(float deltaAng)
	{
		mUnitMgrDefense.UnitRotate(deltaAng);
		mStructMgrPlacement.StructureRotate(deltaAng);
	}
	
	public void UnitsBehaviourDisable()
	{
		foreach(UnitBase unit in mUnitMgrCollection.unitsAll)
		{
			unit.BehaviourEnabled(false);
		}
	}
	
	public void ClearSelectedUnits()
	{
		if(mUnitMgrOffense) 
			mUnitMgrOffense.UnitSelectClear();
		
		if(mUnitMgrDefense) 
			mUnitMgrDefense.UnitSelectClear();
				
		if(mStructMgrPlacement)
			mStructMgrPlacement.StructureSelectClear();
	}
	
	public void UnitsClearAll(FACTION factionToClear)
	{
		// Clearing the defense side also removes every structure; clearing the offense side
		// removes only units.
		if(factionToClear == FACTION.DEFENSE)
		{
			mStructureCollection.StructureClearAll();
		}
		
		mUnitMgrCollection.UnitClearAll(factionToClear);
	}
	
	public void UnitsClearAll()
	{
		mUnitMgrCollection.UnitClearAll();
		mStructureCollection.StructureClearAll();
		
		// Selections are cleared after the objects themselves are removed.
		ClearSelectedUnits();
	}
	
	public Vector3 TerrainScreenToWorldPosGet()
	{
		Ray screenRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		
		GlobalDataGame dataGame = GlobalDataGame.Instance;
		
		// Only land and sea layers are hit. A miss returns Vector3.zero, which callers cannot tell
		// apart from a real hit at the origin.
		if(Physics.Raycast(screenRay, out hit, Mathf.Infinity, (int)dataGame.layerLand | (int)dataGame.layerSea))
		{
			return hit.point;
		}
		
		return Vector3.zero;
	}
	
	public void CursorSet(CursorOB2.CURSOR cursorType)
	{
		mCursor.ImgSet(cursorType);
	}
}
