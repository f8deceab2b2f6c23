/*
 * Gives hovering air units a forward pitch that grows with speed, a vertical bob while idle or
 * holding on a target, and a particle burst on death. LateUpdate runs after the base class and
 * writes the tilted look direction into the orientation setup. The bob is driven only from the
 * idle and target-hold state updates. Death spawns both effect prefabs at the unit and then calls
 * RTSObjDestroy.
 */
using UnityEngine;

public abstract class UnitAirHover : UnitAir
{
	/****************************************************PRIVATE/PROTECTED**********************************************************/
	[SerializeField] 	private Transform	mBodyMain;
	[SerializeField] private ParticleSystem 	mParticleOnDestroyed;
	[SerializeField] private ParticleSystem 	mParticleSmoke;
	
	private Tween		mTween;

	/**********************************UNITY EVENTS/FUNCTIONS********************************************************/
	protected override void Awake()
	{
		base.Awake();
		mTween = new Tween(1f, true, Tween.TYPE.LINEAR_SIN, false);
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		float maxPitch = 0.4f;
		// The tilt vector's length grows linearly with speed: at half of speedMax it is 0.2, and
		// at full speed it is 0.4.
		Vector3 pitchRot = mTransform.TransformDirection(Vector3.down * maxPitch) * mAgentSteer.speedCur / mAgentSteer.speedMax;
		
		Vector3 lookDir = mAgentSteer.forward;
		lookDir.y = 0;
		
		Vector3 dirPlusRot = lookDir + pitchRot;
		// Clamping y to the range -0.4 to 0 keeps the nose level or tipped down, never up.
		dirPlusRot.y = Mathf.Clamp(dirPlusRot.y, -maxPitch, 0);
		
		mOrientationSetup.lookDir = dirPlusRot;
	}

	protected override void OnIdleUpdate()
    {
        base.OnIdleUpdate();

		Oscillate();
	}

	protected override void OnTargetSeekHoldUpdate()
	{
		base.OnTargetSeekHoldUpdate();

		Oscillate();
	}

	private void Oscillate()
	{
		mTween.Update(Time.deltaTime);
		
		Vector3 pos = mBodyMain.position;
        // A curRatio of 0 moves the body down 0.25, 0.5 leaves it where it is, and 1 moves it up
        // 0.25; the shift is added to the body's current position on each call.
        pos.y += (-1f + mTween.curRatio * 2f) * 0.25f;
		mBodyMain.position = pos;
	}
	
	protected override void OnDeathEnter()
	{
		base.OnDeathEnter();
		
		Quaternion rotation = Quaternion.Euler(270f, 0f, 0f);
		ParticleSystem psDestroy = (ParticleSystem)Instantiate(mParticleOnDestroyed, transform.position, rotation);
		ParticleSystem psSmoke = (ParticleSystem)Instantiate(mParticleSmoke, transform.position, rotation);
		
		Destroy(psDestroy.gameObject, psDestroy.duration);
		// The smoke object lives for duration plus startLifetime, so particles emitted near the
		// end can finish before the object is destroyed.
		Destroy(psSmoke.gameObject, psSmoke.duration + psSmoke.startLifetime);
		
		RTSObjDestroy(false);
	}
}
