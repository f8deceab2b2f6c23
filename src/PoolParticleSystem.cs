using UnityEngine;

/// <summary>
/// Pool of one hit or explosion particle effect.
/// </summary>
public class PoolParticleSystem : ObjectPooler<ParticleSystem>
{
}
