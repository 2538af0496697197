using UnityEngine;
using System.Collections.Generic;

public class ParticleDummy : MonoBehaviour {
    public enum eParticleType {
        NitroFX,
        ShiftFX
    }


    public eParticleType type;
    public List<int> denyingParts = new List<int>();
}
