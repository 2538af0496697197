/*
 * Holds a rectangular area, drawn in the editor as a flat wire box, together with a list of road
 * object types.
 */
using System.Collections.Generic;
using UnityEngine;

public class NoRoadObjectArea : MonoBehaviour
{
	public float Width = 100;
	public float Height = 100;

    /// <summary>
    /// Road object types listed for this area; nothing here reads them.
    /// </summary>
    public List<RoadObject.eRoadObjectType> roadObjectType = new List<RoadObject.eRoadObjectType>();

	public void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(transform.position, new Vector3(Width, 5, Height));
	}
}
