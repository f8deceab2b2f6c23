/*
 * Serializable holder for one clip: a mesh per frame, optional transform holders per frame, and
 * how long each frame lasts, exposed through read-only properties.
 */
using UnityEngine;

public class AnimMeshAsset : ScriptableObject 
{
	[SerializeField]
	public Mesh[] mMeshes;
	
	[SerializeField]
	public TransformHolder[] mNodeRefs;
	
	[SerializeField]
	public float mFrameDeltaTime;

	public AnimMeshAsset(Mesh[] meshes, TransformHolder[] nodeRefs, float frameDeltaTime)
	{
		mMeshes = meshes;
		mNodeRefs = nodeRefs;
		mFrameDeltaTime = frameDeltaTime;
	}
	
	public Mesh[] meshes
	{ get { return mMeshes; } }
	
	public TransformHolder[] nodeRefs
	{ get { return mNodeRefs; } }
	
	public float frameDeltaTime
	{ get { return mFrameDeltaTime; } }
}
