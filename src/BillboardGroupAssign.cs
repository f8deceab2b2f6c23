/*
 * At Awake, gives every child renderer a billboard instance at its origin and a two-level LODGroup
 * that swaps the full model for that billboard.
 */
using UnityEngine;

public class BillboardGroupAssign : MonoBehaviour {
	[SerializeField]
	private GameObject mBillboardPrefab;

	private void Awake( ) {
		Renderer[] lRenderers = GetComponentsInChildren<Renderer>( );
		for( int i = 0; i < lRenderers.Length; ++i ) {
			Renderer lRenderer = lRenderers[ i ];

			GameObject lGo = Instantiate( mBillboardPrefab ) as GameObject;
			Transform lTrans = lGo.transform;
			lTrans.parent = lRenderers[ i ].transform;
			lTrans.localPosition = Vector3.zero;

			Billboard lBill = lGo.GetComponent<Billboard>( );
			// Set right after instantiation, before the billboard's Start reads these bounds to
			// size its quad.
			lBill.rendererRef = lRenderer;

			// The model draws down to 25 percent screen height, then the billboard down to 1
			// percent.
			LOD lOriLod = new LOD( 0.25f, new Renderer[] { lRenderer } );
			LOD lSmallLod = new LOD( 0.01f, new Renderer[] { lBill.renderer } );

			LODGroup lLod = lRenderer.gameObject.AddComponent<LODGroup>( );
			lLod.SetLODS( new LOD[] { lOriLod, lSmallLod } );
			lLod.RecalculateBounds( );
		}
	}
}
