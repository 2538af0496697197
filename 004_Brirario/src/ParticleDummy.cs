/*
 * Scene marker holding a particle type and a list of integers named denyingParts.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleDummy : MonoBehaviour {
    public enum eParticleType {
        NitroFX,
        ShiftFX,
        Normal
    }


    public eParticleType type;
    public List<int> denyingParts = new List<int>();
}
