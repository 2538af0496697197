/*
 * Detaches a bone's limb from a skinned zombie and can undo it. Cut rewires the listed vertices to
 * new bone indices on a copy of the mesh, clones the joint's connected body without its children,
 * links the joint to the clone and reparents the bone under it. Revert restores the mesh, the
 * joint link, the parent and the local pose, then destroys the clone. isCut keeps either call from
 * running twice in a row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZombieCutter : MonoBehaviour
{
	public List<VertHelper> vertices;

	public SkinnedMeshRenderer smr;

	public Transform bone;

	private Mesh originalMesh;

	private bool isCut;

	private CharacterJoint cj;

	private Rigidbody connection;

	private Transform oParent;

	public GameObject go;

	private Vector3 lastPos;

	private Quaternion lastRot;

	private Vector3 lastScl;

	[ContextMenu("Cut")]
	public void Cut()
	{
		if (!isCut)
		{
			isCut = true;
			int num = 0;
			for (int i = 0; i < smr.bones.Length; i++)
			{
				if (smr.bones[i] == bone)
				{
					num = i;
				}
			}
			originalMesh = smr.sharedMesh;
			// boneWeights returns a copy of the array, so these edits leave the shared mesh
			// untouched until they are assigned to the instantiated mesh.
			BoneWeight[] boneWeights = smr.sharedMesh.boneWeights;
			foreach (VertHelper vertex in vertices)
			{
				boneWeights[vertex.vID].boneIndex0 = vertex.boneIndex0;
				boneWeights[vertex.vID].boneIndex1 = vertex.boneIndex1;
				boneWeights[vertex.vID].boneIndex2 = vertex.boneIndex2;
				boneWeights[vertex.vID].boneIndex3 = vertex.boneIndex3;
			}
			// Editing a clone keeps originalMesh unchanged, which is what Revert puts back.
			smr.sharedMesh = UnityEngine.Object.Instantiate(smr.sharedMesh);
			smr.sharedMesh.boneWeights = boneWeights;
			cj = bone.gameObject.GetComponent<CharacterJoint>();
			connection = cj.connectedBody;
			oParent = bone.transform.parent;
			go = UnityEngine.Object.Instantiate(connection.gameObject, connection.transform.parent);
			// Counting down keeps the indices valid even when DestroyImmediate removes children at
			// once outside play mode.
			for (int num2 = go.transform.childCount - 1; num2 >= 0; num2--)
			{
				if (Application.isPlaying)
				{
					UnityEngine.Object.Destroy(go.transform.GetChild(num2).gameObject);
				}
				else
				{
					UnityEngine.Object.DestroyImmediate(go.transform.GetChild(num2).gameObject);
				}
			}
			go.transform.position = connection.transform.position;
			go.transform.rotation = connection.transform.rotation;
			go.transform.localScale = connection.transform.localScale;
			go.GetComponent<Collider>().enabled = true;
			go.gameObject.SetActive(true);
			cj.connectedBody = go.GetComponent<Rigidbody>();
			// The local pose is saved before reparenting, because changing the parent keeps the
			// world pose but alters the local values.
			lastPos = bone.transform.localPosition;
			lastRot = bone.transform.localRotation;
			lastScl = bone.transform.localScale;
			bone.transform.parent = go.transform;
		}
	}

	[ContextMenu("Revert")]
	public void Revert()
	{
		if (isCut)
		{
			isCut = false;
			smr.sharedMesh = originalMesh;
			cj.connectedBody = connection;
			bone.transform.parent = oParent;
			bone.transform.localPosition = lastPos;
			bone.transform.localRotation = lastRot;
			bone.transform.localScale = lastScl;
			if (Application.isPlaying)
			{
				UnityEngine.Object.Destroy(go.gameObject);
			}
			else
			{
				UnityEngine.Object.DestroyImmediate(go.gameObject);
			}
		}
	}
}
