using UnityEngine;

public class UnitChinook : UnitAirHover 
{
	/****************************************************PRIVATE/PROTECTED**********************************************************/
	[SerializeField] private Transform			mRotorMain;
	[SerializeField] private Transform			mRotorTail;

	[SerializeField] private ParticleSystem 	mParticleOnDestroyed;
	[SerializeField] private ParticleSystem 	mParticleSmoke;
	
	/**********************************UNITY EVENTS/FUNCTIONS********************************************************/
	protected override void Awake()
	{
		base.Awake();
		// Has no weapon, so target search is switched off.
		mTargetRangeChk.enabled = false;
	}
	
	/// <summary>
	/// Nothing to configure because this unit does not shoot.
	/// </summary>
	protected override void OnUnitAttrInit(CfgUnitInfo info, int attrLvl)
	{
	}
	
	protected override void Update()
	{
		base.Update();
		
		//Spin the rotors
		mRotorMain.Rotate(Vector3.forward, 20f);
		mRotorTail.Rotate(Vector3.forward, 20f);
	}
	
	protected override void OnDeathEnter()
	{
		base.OnDeathEnter();
		
		Quaternion rotation = Quaternion.Euler(270f, 0f, 0f);
		ParticleSystem psDestroy = (ParticleSystem)Instantiate(mParticleOnDestroyed, transform.position, rotation);
		ParticleSystem psSmoke = (ParticleSystem)Instantiate(mParticleSmoke, transform.position, rotation);
		
		Destroy(psDestroy.gameObject, psDestroy.duration);
		Destroy(psSmoke.gameObject, psSmoke.duration + psSmoke.startLifetime);
		
		RTSObjDestroy(false);
	}
}
