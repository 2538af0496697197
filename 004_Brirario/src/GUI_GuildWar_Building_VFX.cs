/*
 * Maps a building's health to a damage level and supplies the particle prefabs and per-building
 * spawn points for that level. On first use the inspector arrays are gathered into ordered lists,
 * one entry per level from 1 to 5 and then destroyed: one list of particles, plus one list of
 * points for each building kind. Callers get the level from GetDamageVFXLevel, then fetch the
 * matching particles and positions, which they pair by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI_GuildWar_Building_VFX : MonoBehaviour
{
    [Header("Particles")]
    public GameObject[] level1Particles;
    public GameObject[] level2Particles;
    public GameObject[] level3Particles;
    public GameObject[] level4Particles;
    public GameObject[] level5Particles;
    public GameObject[] destroyedParticles;
    [Header("Park")]
    public Transform[] ParkLevel1;
    public Transform[] ParkLevel2;
    public Transform[] ParkLevel3;
    public Transform[] ParkLevel4;
    public Transform[] ParkLevel5;
    public Transform[] ParkDestroyed;
    [Header("Bus")]
    public Transform[] BusLevel1;
    public Transform[] BusLevel2;
    public Transform[] BusLevel3;
    public Transform[] BusLevel4;
    public Transform[] BusLevel5;
    public Transform[] BusDestroyed;
    [Header("Barn")]
    public Transform[] BarnLevel1;
    public Transform[] BarnLevel2;
    public Transform[] BarnLevel3;
    public Transform[] BarnLevel4;
    public Transform[] BarnLevel5;
    public Transform[] BarnDestroyed;
    [Header("Diner")]
    public Transform[] DinerLevel1;
    public Transform[] DinerLevel2;
    public Transform[] DinerLevel3;
    public Transform[] DinerLevel4;
    public Transform[] DinerLevel5;
    public Transform[] DinerDestroyed;
    [Header("Church")]
    public Transform[] ChurchLevel1;
    public Transform[] ChurchLevel2;
    public Transform[] ChurchLevel3;
    public Transform[] ChurchLevel4;
    public Transform[] ChurchLevel5;
    public Transform[] ChurchDestroyed;
    [Header("Windmill")]
    public Transform[] WindmillLevel1;
    public Transform[] WindmillLevel2;
    public Transform[] WindmillLevel3;
    public Transform[] WindmillLevel4;
    public Transform[] WindmillLevel5;
    public Transform[] WindmillDestroyed;
    [Header("TrainWreck")]
    public Transform[] TrainWreckLevel1;
    public Transform[] TrainWreckLevel2;
    public Transform[] TrainWreckLevel3;
    public Transform[] TrainWreckLevel4;
    public Transform[] TrainWreckLevel5;
    public Transform[] TrainWreckDestroyed;
    

    /// <summary>
    /// Each list is indexed by damage level minus one and is built by Init.
    /// </summary>
    private List<GameObject[]> particles;
    private List<Transform[]> park;
    private List<Transform[]> bus;
    private List<Transform[]> barn;
    private List<Transform[]> diner;
    private List<Transform[]> church;
    private List<Transform[]> windmill;
    private List<Transform[]> trainWreck;


    /// <summary>
    /// This flag belongs to each instance, so every instance fills its own lists the first time
    /// it calls Init.
    /// </summary>
    private bool inited = false;

    /// <summary>
    /// Runs once per instance; each public method calls it first, so callers need no set call
    /// order.
    /// </summary>
    private void Init()
    {
        if (inited)
        {
            return;
        }

        particles = new List<GameObject[]>();
        Add<GameObject>(particles, level1Particles);
        Add<GameObject>(particles, level2Particles);
        Add<GameObject>(particles, level3Particles);
        Add<GameObject>(particles, level4Particles);
        Add<GameObject>(particles, level5Particles);
        Add<GameObject>(particles, destroyedParticles);

        park = new List<Transform[]>();
        Add<Transform>(park, ParkLevel1);
        Add<Transform>(park, ParkLevel2);
        Add<Transform>(park, ParkLevel3);
        Add<Transform>(park, ParkLevel4);
        Add<Transform>(park, ParkLevel5);
        Add<Transform>(park, ParkDestroyed);

        bus = new List<Transform[]>();
        Add<Transform>(bus, BusLevel1);
        Add<Transform>(bus, BusLevel2);
        Add<Transform>(bus, BusLevel3);
        Add<Transform>(bus, BusLevel4);
        Add<Transform>(bus, BusLevel5);
        Add<Transform>(bus, BusDestroyed);

        barn = new List<Transform[]>();
        Add<Transform>(barn, BarnLevel1);
        Add<Transform>(barn, BarnLevel2);
        Add<Transform>(barn, BarnLevel3);
        Add<Transform>(barn, BarnLevel4);
        Add<Transform>(barn, BarnLevel5);
        Add<Transform>(barn, BarnDestroyed);

        diner = new List<Transform[]>();
        Add<Transform>(diner, DinerLevel1);
        Add<Transform>(diner, DinerLevel2);
        Add<Transform>(diner, DinerLevel3);
        Add<Transform>(diner, DinerLevel4);
        Add<Transform>(diner, DinerLevel5);
        Add<Transform>(diner, DinerDestroyed);

        church = new List<Transform[]>();
        Add<Transform>(church, ChurchLevel1);
        Add<Transform>(church, ChurchLevel2);
        Add<Transform>(church, ChurchLevel3);
        Add<Transform>(church, ChurchLevel4);
        Add<Transform>(church, ChurchLevel5);
        Add<Transform>(church, ChurchDestroyed);

        windmill = new List<Transform[]>();
        Add<Transform>(windmill, WindmillLevel1);
        Add<Transform>(windmill, WindmillLevel2);
        Add<Transform>(windmill, WindmillLevel3);
        Add<Transform>(windmill, WindmillLevel4);
        Add<Transform>(windmill, WindmillLevel5);
        Add<Transform>(windmill, WindmillDestroyed);

        trainWreck = new List<Transform[]>();
        Add<Transform>(trainWreck, TrainWreckLevel1);
        Add<Transform>(trainWreck, TrainWreckLevel2);
        Add<Transform>(trainWreck, TrainWreckLevel3);
        Add<Transform>(trainWreck, TrainWreckLevel4);
        Add<Transform>(trainWreck, TrainWreckLevel5);
        Add<Transform>(trainWreck, TrainWreckDestroyed);

        inited = true;
    }

    /// <summary>
    /// Null or empty arrays are left out, so a missing level shifts every later level down one
    /// index and shortens the list; GetDamageVFXLevel relies on the particle list having six
    /// entries.
    /// </summary>
    private void Add<T>(List<T[]> array, T[] element) where T : UnityEngine.Object
    {
        if (element != null && element.Length > 0)
        {
            array.Add(element);
        }
    }

    public int GetDamageVFXLevel(GuildWar_BuildingInfo bInfo)
    {
        if (!inited)
        {
            Init();
        }

        // Unless all six particle arrays are filled, every building reports level 0 and so gets no
        // particles.
        if (particles != null && particles.Count >= 6)
        {
            // Health percentage maps to a level: above 90 is 0, above 72 is 1, above 54 is 2,
            // above 36 is 3, above 18 is 4, above 0 is 5, and 0 or less is 6. For example, exactly
            // 90 gives 1 and exactly 18 gives 5.
            int hp = bInfo.GetHealthPercentage();
            if (hp > 90)
            {
                return 0;
            }
            else if (hp > 72)
            {
                return 1;
            }
            else if (hp > 54)
            {
                return 2;
            }
            else if (hp > 36)
            {
                return 3;
            }
            else if (hp > 18)
            {
                return 4;
            }
            else if (hp >0)
            {
                return 5;
            }
            else
            {
                return 6;
            }
        }

        return 0;
    }

    public GameObject[] GetDamageParticles(GuildWar_BuildingInfo bInfo)
    {
        if (!inited)
        {
            Init();
        }

        if (particles != null)
        {
            // Level 0 becomes -1 and returns null, so an undamaged building gets no particles;
            // level 6 reads index 5, the destroyed set.
            int level = GetDamageVFXLevel(bInfo) - 1;
            if (level >= 0 && level < particles.Count)
            {
                return particles[level];
            }
        }

        return null;
    }

    public Transform[] GetDamageParticlePositions(GuildWar_BuildingInfo bInfo)
    {
        if (!inited)
        {
            Init();
        }

        if (particles != null)
        {
            // Uses the same level minus one as GetDamageParticles, so positions line up with
            // particles of that level only when none of the chosen building's arrays was left out
            // in Init.
            int level = GetDamageVFXLevel(bInfo) - 1;
            List<Transform[]> transforms = null;
            // BuildingID picks the spawn-point set; IDs outside 0 to 6 give null, and so no
            // particles are placed.
            switch (bInfo.BuildingID)
            {
                case 0:
                    transforms = bus;
                    break;
                case 1:
                    transforms = park;
                    break;
                case 2:
                    transforms = barn;
                    break;
                case 3:
                    transforms = diner;
                    break;
                case 4:
                    transforms = church;
                    break;
                case 5:
                    transforms = windmill;
                    break;
                case 6:
                    transforms = trainWreck;
                    break;
                default:
                    break;
            }

            // A set shortened by missing levels returns null for any level past its end.
            if (transforms != null && level >= 0 && level < transforms.Count)
            {
                return transforms[level];
            }
        }

        return null;
    }
}
