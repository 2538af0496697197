/*
 * Marks a vehicle-model attachment point; Part.Init parents parts of matching placement here.
 */
using UnityEngine;

public class PartDummy : MonoBehaviour {
    public ePartPlacement placement;
    public Vector4 camPos;
    public Vector3 childCamRot;
}
