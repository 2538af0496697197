/*
 * A context-menu tool that moves every vertex weight slot pointing at boneFrom over to boneTo,
 * writing the result into a fresh copy of the skinned mesh.
 */
using UnityEngine;

public class VertexTranslate : MonoBehaviour {
	public Transform boneFrom;
	public Transform boneTo;
	public SkinnedMeshRenderer skinnedMesh;
	private int boneID_From;
	private int boneID_To;

	/// <summary>
	/// The last match wins; a bone that is not found leaves its index at its previous value, which
	/// starts at 0.
	/// </summary>
	private void FindBoneIDs() {
		for(int i = 0; i < skinnedMesh.bones.Length; i++) {
			if(skinnedMesh.bones[i] == boneFrom) {
				boneID_From = i;
			}
			if(skinnedMesh.bones[i] == boneTo) {
				boneID_To = i;
			}
		}
	}

	[ContextMenu ("Translate")]
	public void Translate() {
		FindBoneIDs();

		BoneWeight[] boneWeights = skinnedMesh.sharedMesh.boneWeights;

		for(int i = 0; i < boneWeights.Length; i++) {
			if(boneWeights[i].boneIndex0 == boneID_From) boneWeights[i].boneIndex0 = boneID_To;
			if(boneWeights[i].boneIndex1 == boneID_From) boneWeights[i].boneIndex1 = boneID_To;
			if(boneWeights[i].boneIndex2 == boneID_From) boneWeights[i].boneIndex2 = boneID_To;
			if(boneWeights[i].boneIndex3 == boneID_From) boneWeights[i].boneIndex3 = boneID_To;
		}

		// Copying the mesh first leaves the original asset and other renderers sharing it
		// unchanged; weight values are kept and only the bone indices move.
		skinnedMesh.sharedMesh = Instantiate(skinnedMesh.sharedMesh);
		skinnedMesh.sharedMesh.boneWeights = boneWeights;
	}
}
