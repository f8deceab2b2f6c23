/*
 * Base for placeable, destructible structures. It owns a floating HP bar, a selector and faction
 * materials, plus a surface checker that runs only while the structure is selected and switches
 * the renderers to an invalid material when the spot is rejected. AttrInit sets hit points from a
 * level and then calls the subclass hook. When hit points run out, it spawns destroy and debris
 * particles and disables its collider. Update then sinks and shakes the model for half the destroy
 * particle's duration before calling RTSObjDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(SurfaceChecker))]
public abstract class UnitStructure : AbstractRTSObject
{
	[SerializeField] 
	private STRUCTURES mType;
	
	[SerializeField] 
	private LayerMask mLayerTerrain = 0;
	[SerializeField] 
	private ParticleSystem mParticleOnDestroyedPrefab;      // particle that shows when we are dead;
	[SerializeField]
	private ParticleSystem mParticleDebris; 
	[SerializeField] 
	private GameObject mShadow;
	[SerializeField]
	private GameObject mSelector;
	
	[SerializeField]
	private SFX mSfxDestroyed = SFX.NONE;
	private bool mDestroyed = false;
    private float mElapsedTime = 0;
    private float mBuildingHeight = 0;
	
	[SerializeField] 
	protected tk2dUIProgressBar mBarHP;    // health bar

	[SerializeField]
	private Renderer[] mRenderers;
	[SerializeField]
	private Material mMatFactionBlu;
	[SerializeField]
	private Material mMatFactionRed;
	[SerializeField]
	protected Material mMatInvalid;

	/// <summary>
	/// Faction material chosen by OnFactionPlayerSet and restored by OnPlaceable when the spot
	/// becomes valid; it stays null until OnFactionPlayerSet runs.
	/// </summary>
	private Material mMatCur;

	// bar follow
	protected Tk2dUIFollowTransform mBarFollow;
	
	ParticleSystem mParticle;       // particle instance
	SurfaceChecker mSurface;
	BoxCollider mCollider;
	
	private bool mPlaceable = true;

	#region Properties

	public override Vector3 position
	{
		get
		{
			return base.position;
		}
		set
		{
			base.position = value;
			if ( mBarFollow != null )			
				mBarFollow.PosSet();
		}
	}
	
	public bool placeable { get { return mPlaceable; } }
	
	public STRUCTURES type
	{
		get
		{
			return mType;
		}
	}

	public Collider collider { get { return mCollider; } }
	
	#endregion
	
	#region MONOUpdate
	
	protected override void Awake()
	{
		base.Awake();
		
		mCollider = GetComponent<BoxCollider>();
        mBuildingHeight = mCollider.bounds.size.y;
		
		// bar
		mBarHP = (tk2dUIProgressBar) Instantiate(mBarHP);
		Util.GameObjectContainerAdd("BarHPs", mBarHP.transform, null);
		mBarFollow = mBarHP.GetComponent<Tk2dUIFollowTransform>();
		mBarFollow.FollowObjectSet(mTransform, mRenderers);
		
		mBarHP.gameObject.SetActive( false );

		mSurface = GetComponent<SurfaceChecker>();

		mSurface.mOnPlaceable += OnPlaceable;
		// The checker starts off; OnSelected and OnDeSelected switch it, so placement is judged
		// only for the selected structure.
		mSurface.enabled = false;
	}
	
	protected virtual void OnDestroy()
	{
		
	}
	
	#endregion
	
	#region AbstractRTSObject
	
	public override void OnSelectedIndividual()
	{
		OnSelected();	
	}
		
	public override void OnSelected()
	{
		mSelector.SetActive(true );
		mSurface.enabled = true;
	}

	public override void OnDeSelected()
	{
		mSelector.SetActive( false );
		mSurface.enabled = false;
	}

	protected override void OnHitPtsDepleted()
	{
		// spawn my particle;
        Vector3 pos = transform.position;
        pos.y += mCollider.bounds.extents.y;
		
		// Particles spawn at half the collider's height, rotated 270 degrees on X, and are
		// destroyed after their own duration.
		mParticle = (ParticleSystem)Instantiate( mParticleOnDestroyedPrefab, pos, Quaternion.Euler(270f, 0f, 0f));
		// destroy particle after SOME time
        Destroy(mParticle.gameObject, mParticle.duration);
		
		mParticleDebris = (ParticleSystem)Instantiate( mParticleDebris, pos, Quaternion.Euler(270f, 0f, 0f));
        Destroy(mParticleDebris.gameObject, mParticleDebris.duration);
		
		if ( mSfxDestroyed != SFX.NONE )
			AudioMgrOB2.Instance.Play( mSfxDestroyed );
		
		mCollider.enabled = false;
		// Setting this makes Update run DestroyedAnimShow every frame from now on.
		mDestroyed = true;
		gameObject.layer = 2; // ignore raycast
		
		if ( mBarHP != null )
		{
			Destroy( mBarHP.gameObject );
		}
	}
	
	protected override void OnHitPtsUpdate()
	{
		if ( mBarHP != null )
		{
			// The bar is shown only once damage first updates it.
			if ( !mBarHP.gameObject.activeSelf )
				mBarHP.gameObject.SetActive( true );
			mBarHP.Value = mHitPts / mHitPtsMax;
		}
	}

	public override void BehaviourEnabled(bool enabled)
	{
		Debug.LogWarning( name + " BehaviourEnabled not implemented");
	}

	public void AttrInit(CfgUnitInfo info, int attrLvl)
	{
		UnitAttr attr = info.AttrLvlGet( attrLvl );
		mHitPts = attr.mHP;
		mHitPtsMax = attr.mHP;
		OnAttrInit( info, attrLvl );
	}
	#endregion

	protected abstract void OnAttrInit(CfgUnitInfo info, int attrLvl);

	#region Update

	protected virtual void Update()
	{
		if ( mDestroyed )
		{
			DestroyedAnimShow();
		}
	}

    void DestroyedAnimShow()
    {
        // Half the destroy particle's duration, read from the prefab, sets the length. Height 10
        // and duration 4 give 2 seconds, so the model drops 5 units per second, about 0.083 per
        // frame at 60 frames per second.
        float destroyedDuration = mParticleOnDestroyedPrefab.duration * 0.5f;
        // destroy particle after SOME time
        if (mElapsedTime > destroyedDuration)
        {
            RTSObjDestroy( false );
            return;
        }
        
        // translate downwards
        float deltaAmt = -mBuildingHeight / destroyedDuration;
        float translateX = 2f;
        float translateY = deltaAmt * Time.deltaTime;
        // Each frame also jitters X and Z by up to 2 units, which gives the shake.
        mTransform.Translate(new Vector3(Random.Range(-translateX, translateX), translateY, Random.Range(-translateX, translateX)));
        
       	// translate modify position
        Vector3 center = mCollider.center;
        // Moving the collider center and the shadow up by the step the transform moved down keeps
        // them at their height while the model sinks.
        center.y -= translateY;
       	mCollider.center = center;
		
       	Transform shadow = mShadow.transform;
        Vector3 shadowLocPos = shadow.localPosition;
        shadowLocPos.y -= translateY;
        shadow.localPosition = shadowLocPos;
        mElapsedTime += Time.deltaTime;
    }

	#endregion
	
	protected virtual void OnPlaceable(bool curPlaceable)
	{
		mPlaceable = curPlaceable;

		// OnPlaceable and OnFactionPlayerSet both write sharedMaterial on every listed renderer,
		// so whichever ran last decides the look.
		Material curMat = mPlaceable ? mMatCur : mMatInvalid;

		for (int i = 0 ; i < mRenderers.Length ; i++)
		{
			mRenderers[i].sharedMaterial = curMat;
		}
	}

	public override void OnFactionPlayerSet(FACTION playerFaction)
	{
		// Blue when this structure's faction matches the player's, red otherwise.
		Material curMat = playerFaction == mFaction ? mMatFactionBlu : mMatFactionRed;
		mMatCur = curMat;

		for (int i = 0 ; i < mRenderers.Length ; i++)
		{
			mRenderers[i].sharedMaterial = curMat;
		}
	}
}
