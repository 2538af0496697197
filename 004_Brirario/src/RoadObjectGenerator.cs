/*
 * Spawns, moves and recycles road objects (zombies, barrels, power-ups and the like) ahead of the
 * vehicle by walking cloned pattern prefabs and drawing objects from per-type pools. InitPool must
 * run first: it loads the pattern list for the current game mode and keys the pools by prefab
 * type. Init then filters the patterns, places the first one at z = 0 and generates its first
 * objects. Each SetDistanceTaken call shifts everything back along z through Teleport when the
 * vehicle has gone far enough, despawns passed objects, spawns pattern elements now within
 * GenerateDistance and chains a new pattern when the current one nears its end. Update spots and
 * ticks live objects every frame, while the death, revive, restart and scene handlers despawn
 * objects and reset the shared counters.
 */
using System.Collections.Generic;

using UnityEngine;

using ZennoNorClient;

/// <summary>
/// This object is the root of the road generation.
/// It generates the road objects using pools.
/// </summary>
public class RoadObjectGenerator : MonoBehaviour
{
    /// <summary>
    /// Inspector-assigned pools; InitPool keys each usable entry by the RoadObject type of its
    /// first prefab, so two entries with the same type make Dictionary.Add throw.
    /// </summary>
    public List<Pool> pools = new List<Pool>();
    /// <summary>
    /// Distance ahead of distanceTaken within which pattern elements are spawned and the next
    /// pattern is chained; Init raises it to 170 in turret mode.
    /// </summary>
    public float GenerateDistance = 100;
    /// <summary>
    /// How far an object's zPos may fall behind distanceTaken before DeactivateObjects returns it
    /// to its pool: with 20, an object at zPos 500 goes once distanceTaken passes 520.
    /// </summary>
    public float RemoveDistance = 20;

    /// <summary>
    /// Total z shifted back by Teleport so far; positions handled here are local, and local z plus
    /// teleport gives the distance along the run, as CreateMarkers computes.
    /// </summary>
    private float teleport = 0;

    /// <summary>
    /// Pools keyed by object type; SpawnRoadObject and every despawn path index it directly, so a
    /// type without a pool throws KeyNotFoundException.
    /// </summary>
    Dictionary<RoadObject.eRoadObjectType, Pool> r_pools = new Dictionary<RoadObject.eRoadObjectType, Pool>();
    /// <summary>
    /// Objects spawned through this generator; Update, explosions, deactivation and the queries all
    /// walk it, and removals walk backwards so unvisited indices stay valid.
    /// </summary>
    List<RoadObject> active_roadobjects = new List<RoadObject>();

    /// <summary>
    /// Assigned in InitPool, and only when road objects are enabled.
    /// </summary>
    public static RoadObjectGenerator Instance;
    Transform ChallengePatternList, EndurancePatternList, TurretPatternList, PatternList;
    public Transform patternsParent /* needed for patterns - so we can destroy it in arena */;

    /// <summary>
    /// Candidate patterns for the current level, built by Init; GeneratePattern draws from it by
    /// type and distance.
    /// </summary>
    RoadObjectPattern[] patterns = null;
    /// <summary>
    /// Vehicle distance in the shifted local frame, set by SetDistanceTaken and OnRevive; spawn,
    /// despawn and power-up spacing checks all compare against it.
    /// </summary>
    float distanceTaken = 0;

    /// <summary>
    /// The single live pattern; it is always a clone, so GenerateObjects can rewrite its elements
    /// without touching the source pattern, and it is destroyed when the next one is chained.
    /// </summary>
    RoadObjectPattern lastPattern = null;
    CatmullRomSpline spline = null;

    const float eNextTutorialDist = 50f;

    /// <summary>
    /// Local z where the live pattern ends, refreshed once the vehicle passes that end.
    /// </summary>
    float actualPatternLen = 0;
    /// <summary>
    /// Number of GeneratePattern calls this run, matched against LevelFix.fixedID to force a
    /// pattern at a set place in the sequence; OnRestartGame resets it.
    /// </summary>
    int patternCount = 0;
    /// <summary>
    /// Index of the next element of lastPattern to consider; GenerateObjects resumes from it on
    /// each call and it goes back to 0 whenever a new pattern is placed.
    /// </summary>
    int patternId = 0;

    /// <summary>
    /// Power-up spacing state for canGeneratePowerup: distance of the last grant, the last type
    /// granted, and the gap required before the next grant, which starts at 1500 and grows by 500
    /// per grant.
    /// </summary>
    float lastPowerupDistance = 0;
    RoadObject.eRoadObjectType lastPowerUp = RoadObject.eRoadObjectType.Unknown;
    List<RoadObject.eRoadObjectType> lastPowerupsGenerated = new List<RoadObject.eRoadObjectType>();
    float nextPowerup = 1500;

    /// <summary>
    /// Distance at which the next supply crate replaces a power-up element; Init seeds it and
    /// canGeneratePowerup pushes it forward after each crate.
    /// </summary>
    float crateDistance = 0f;

    /// <summary>
    /// Limits the PvP finish gate to one spawn per run; Init clears it.
    /// </summary>
    bool spawnedPVPEndGate = false;

    public CatmullRomSpline GetSpline()
    {
        return spline;
    }

    /// <summary>
    /// If the mode's fixed road list holds any of the listed road ids, loads the first prefab under
    /// the tier's Narrow folder, moves all of its child patterns under parent so Init finds them
    /// with the rest, then destroys the empty wrapper. The break makes this happen at most once,
    /// however many matching roads the list holds.
    /// </summary>
    void LoadAlleyPatterns(int tier, Transform parent)
    {
        foreach (Road.eID roadId in GameLogic.Instance.gameMode.FixRoadList)
        {
            if (roadId == Road.eID.forest2 || roadId == Road.eID.forest2_Fog || roadId == Road.eID.forest2_Night
                || roadId == Road.eID.urban_alley_in || roadId == Road.eID.urban_alley_loop)
            {
                string alleyPath = "Patterns/Tier_" + tier.ToString() + "/Narrow";
                Debug.Log(alleyPath);

                GameObject _o = UnityEngine.Object.Instantiate(Resources.LoadAll<GameObject>(alleyPath)[0]);

                // Reparenting takes the child out of _o's hierarchy, so reading index 0 until the
                // count reaches zero moves every child without skipping any.
                while (_o.transform.childCount > 0)
                {
                    _o.transform.GetChild(0).parent = parent;
                }

                GameObject.Destroy(_o);
                break;
            }
        }
    }

    public void InitPool()
    {
        patternId = 0;

        // Removes the previous run's pattern lists, walking from the last child down.
        int childCount = patternsParent.childCount;
        for (int i = childCount - 1; i >= 0; i--)
        {
            Transform o = patternsParent.GetChild(i);
            GameObject.Destroy(o.gameObject);
        }

        GameMode gameMode = GameLogic.Instance.gameMode;

        string patternListPath = string.Empty;

        if (gameMode.LevelMode == eLevelMode.challenge)
        {
            // Challenge and turret modes load one pattern list per level id.
            patternListPath = "Patterns/Challenge/" + gameMode.levelID.ToString() + "";

            ChallengePatternList = (Transform)UnityEngine.Object.Instantiate(Resources.LoadAll<Transform>(patternListPath)[0], patternsParent);
        }
        else if (gameMode.LevelMode == eLevelMode.endurance)
        {
            // Endurance filters its own patterns from the mode's allowed zombie kinds and the
            // easy, medium and hard distance windows; this instance is created without a parent,
            // so the clearing loop over patternsParent does not reach it.
            EndurancePatterns endurance = (EndurancePatterns)UnityEngine.Object.Instantiate(Resources.Load<EndurancePatterns>("Patterns/Endurance/Endurance_All"));
            var gm = ((GMEndurance)gameMode);
            endurance.LoadPatterns(gm.IsStrikerAllowed, gm.IsCrusherAllowed, gm.IsJumperAllowed,
                                gm.EasyPatternMinDistance, gm.EasyPatternMaxDistance,
                                gm.MediumPatternMinDistance, gm.MediumPatternMaxDistnace,
                                gm.HardPatternMinDistance, gm.HardPatternMaxDistnace);
            EndurancePatternList = endurance.transform;
        }
        else if (gameMode.LevelMode == eLevelMode.turret)
        {
            TurretPatternList = (Transform)UnityEngine.Object.Instantiate(Resources.LoadAll<Transform>("Patterns/Turret/" + gameMode.levelID.ToString())[0], patternsParent);
        }
        else if (gameMode.LevelMode == eLevelMode.level)
        {
            eTier t = gameMode.tier;
            int lvl = gameMode.levelID;

            // From the vehicle tier onwards a mode may use another tier and level's patterns, but
            // only when both overrides are set.
            if (gameMode.tier >= eTier.vehicle && gameMode.roadPatternTierID != eTier.None && gameMode.roadPatternLevelID > 0)
            {
                t = gameMode.roadPatternTierID;
                lvl = gameMode.roadPatternLevelID;
            }

            string mapPath = "Patterns/Tier_" + ((int)t).ToString() + "/TierMap";
            TextAsset mapTxt = Resources.Load<TextAsset>(mapPath);
            string[] patterns = mapTxt.text.Split('\n');

            char[] split = { '_' };

            for (int i = 0; i < patterns.Length; ++i)
            {
                string pattern = patterns[i];

                string[] splitted = pattern.Split(split);

                // int.Parse accepts trailing whitespace, so a carriage return left by CRLF line
                // endings does not break the parse, but it stays in the path string.
                int from = int.Parse(splitted[0]);
                int to = from;

                if (splitted.Length > 1)
                {
                    to = int.Parse(splitted[1]);
                }

                if ((lvl >= from && lvl <= to) || i == patterns.Length - 1)
                {
                    patternListPath = "Patterns/Tier_" + ((int)t).ToString() + "/" + pattern;
                    break;
                }
            }

            // Strips every carriage return from the chosen path; the loop body is empty and all
            // the work is in the iterator clause, which removes one character and searches again
            // until IndexOf returns -1.
            for (int i = patternListPath.IndexOf('\r'); i >= 0 && i < patternListPath.Length; patternListPath = patternListPath.Remove(i, 1), i = patternListPath.IndexOf('\r')) ;


            PatternList = (Transform)UnityEngine.Object.Instantiate(Resources.LoadAll<Transform>(patternListPath)[0], patternsParent);
            // Narrow-road patterns join the same list, so Init's GetComponentsInChildren sees them
            // alongside the tier's own patterns.
            LoadAlleyPatterns((int)t, PatternList);
        }
        else if (gameMode.LevelMode == eLevelMode.pvp)
        {
            int t = (int)((GMPvP)gameMode).PatternTier;
            int lvl = ((GMPvP)gameMode).PatternLevelID;

            // Zero counts as unset for PvP, falling back to tier 2, level 1 before the same
            // TierMap lookup as the level branch.
            if (t == 0)
                t = 2;
            if (lvl == 0)
                lvl = 1;

            string mapPath = "Patterns/Tier_" + t + "/TierMap";
            Debug.Log(mapPath);
            TextAsset mapTxt = Resources.Load<TextAsset>(mapPath);
            string[] patterns = mapTxt.text.Split('\n');

            char[] split = { '_' };

            for (int i = 0; i < patterns.Length; ++i)
            {
                string pattern = patterns[i];

                string[] splitted = pattern.Split(split);

                int from = int.Parse(splitted[0]);
                int to = from;

                if (splitted.Length > 1)
                {
                    to = int.Parse(splitted[1]);
                }
                Debug.Log(gameMode.levelID);
                if ((lvl >= from && lvl <= to) || i == patterns.Length - 1)
                {
                    patternListPath = "Patterns/Tier_" + t + "/" + pattern;
                    Debug.Log(patternListPath);
                    break;
                }
            }

            for (int i = patternListPath.IndexOf('\r'); i >= 0 && i < patternListPath.Length; patternListPath = patternListPath.Remove(i, 1), i = patternListPath.IndexOf('\r')) ;


            PatternList = (Transform)UnityEngine.Object.Instantiate(Resources.LoadAll<Transform>(patternListPath)[0], patternsParent);
            // The narrow patterns here use the mode's own tier, not the resolved pattern tier t.
            LoadAlleyPatterns((int)gameMode.tier, PatternList);
        }

        // With road objects disabled, Instance and the pools are left as they were.
        if (DEBUG_Game.DisableRoadObjects)
        {
            return;
        }

        Instance = this;

        // Rebuilt on every call so the keys match the pools of the current run.
        r_pools.Clear();

        // Must come before p.Init below, since it changes the prewarm flag each pool is
        // initialised with.
        Optimalize();

        foreach (Pool p in pools)
        {
            if (p == null || p.prefab == null)
                continue;

            if (p.prefab[0] == null)
                continue;

            Logger.Log("pool - " + ((RoadObject)p.prefab[0]).type);
            r_pools.Add(((RoadObject)p.prefab[0]).type, p);
            p.Init(transform);
        }

        GameLogic.Instance.SetupZombieMarkersForMissions();
    }

    /// <summary>
    /// Clears prewarm on the jumper, fat and striker pools while the player's mission level in that
    /// kind's unlock tier is below its unlock level; all other pools keep their Inspector setting.
    /// Each prefab is expected to carry a RoadObject component.
    /// </summary>
    void Optimalize()
    {
        foreach (Pool p in pools)
        {
            if (p == null || p.prefab == null)
                continue;

            if (p.prefab[0] == null)
                continue;

            RoadObject ro = p.prefab[0].gameObject.GetComponent<RoadObject>();

            if (ro.type == RoadObject.eRoadObjectType.zombie_jumper)
            {
                if (User.Me.GetActualmissionLevel(GameDatas.JUMPER_ZOMBIE_1_UNLOCKLEVEL.tier) < GameDatas.JUMPER_ZOMBIE_1_UNLOCKLEVEL.levelID)
                {
                    p.prewarm = false;
                }
            }
            if (ro.type == RoadObject.eRoadObjectType.zombie_fat)
            {
                if (User.Me.GetActualmissionLevel(GameDatas.FAT_ZOMBIE_1_UNLOCKLEVEL.tier) < GameDatas.FAT_ZOMBIE_1_UNLOCKLEVEL.levelID)
                {
                    p.prewarm = false;
                }
            }
            if (ro.type == RoadObject.eRoadObjectType.zombie_striker)
            {
                if (User.Me.GetActualmissionLevel(GameDatas.STRIKER_ZOMBIE_1_UNLOCKLEVEL.tier) < GameDatas.STRIKER_ZOMBIE_1_UNLOCKLEVEL.levelID)
                {
                    p.prewarm = false;
                }
            }
        }
    }

    /// <summary>
    /// Vehicle z read at the start of each Update pass.
    /// </summary>
    float vehicleZ;
    float timeUpdateObjects = 0;
    #region Mono

    // Update is called once per frame
    void Update()
    {
        if (DEBUG_Game.DisableRoadObjects)
        {
            return;
        }

        if (GameLogic.Instance != null)
        {
            if (GameLogic.Instance.vehicle != null)
            {
                vehicleZ = GameLogic.Instance.GetVehiclPosition().z;

                // The count is read once, so objects added while this loop runs wait for the next
                // frame.
                int n = active_roadobjects.Count;
                for (int i = 0; i < n; i++)
                {
                    RoadObject roadobject = active_roadobjects[i];
                    if (roadobject.isSpotted)
                    {
                        roadobject.UpdateObject();
                    }
                    else
                    {
                        // An object is spotted once the vehicle is within spotDistance of it along
                        // z, on either side: with spotDistance 60, a vehicle at z 940 spots an
                        // object at z 1000. After that only UpdateObject runs for it.
                        if (Mathf.Abs(vehicleZ - roadobject.transform.position.z) < roadobject.spotDistance)
                        {
                            roadobject.OnSpotted();
                        }
                    }
                }
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns the live dictionary, not a copy.
    /// </summary>
    public Dictionary<RoadObject.eRoadObjectType, Pool> GetPool()
    {
        return r_pools;
    }

    public void GenerateZombiesAroundCar()
    {
        // Nine zombies, one every 40 degrees from 0 to 320, each in its own coroutine so their
        // random delays run in parallel.
        for (int i = 0; i < 360; i += 40)
        {
            StartCoroutine(SpawnZombie(i));
        }
    }

    /// <summary>
    /// After a random 0 to 2 second wait, places a normal zombie 13 units from the vehicle in the
    /// XZ plane at angle i, measured from +z towards +x: i = 90 gives an offset of (13, 0, 0). The
    /// GameLogic check covers a scene torn down during the wait; a null spawn is skipped, and the
    /// cast expects the zombie_normal pool to yield RoadObject_ZombieNormal.
    /// </summary>
    private System.Collections.IEnumerator SpawnZombie(int i)
    {
        yield return new WaitForSeconds(Random.Range(0f, 2f));

        if (GameLogic.Instance != null)
        {
            RoadObject zombie = SpawnRoadObject(RoadObject.eRoadObjectType.zombie_normal,
            new Vector3(Mathf.Sin(Mathf.Deg2Rad * i) * 13, 0, Mathf.Cos(Mathf.Deg2Rad * i) * 13) + new Vector3(GameLogic.Instance.GetVehiclPosition().x, 0, GameLogic.Instance.GetVehiclPosition().z),
            Quaternion.identity, false);

            if (zombie != null)
                ((RoadObject_ZombieNormal)zombie).StartAttack();
        }
    }

    /// <summary>
    /// Initialize the scene
    /// </summary>
    public void Init()
    {
        // Requires InitPool to have created the pattern list for the current mode, except in guild
        // mode, whose single pattern comes from the cut-scene manager. Resets the teleport offset,
        // swaps the previous live pattern for a fresh General pattern at z = 0, and runs
        // SetDistanceTaken(0) so the first stretch of objects exists before play.
        teleport = 0;
        spawnedPVPEndGate = false;

        if (DEBUG_Game.DisableRoadObjects)
        {
            return;
        }

        if (lastPattern != null)
        {
            lastPattern.CleanUp();
            Destroy(lastPattern.gameObject);
            lastPattern = null;
        }

        RoadObjectPattern[] allPatterns = null;
        List<RoadObjectPattern> finalPatterns = new List<RoadObjectPattern>();

        GameMode gameMode = GameLogic.Instance.gameMode;

        if (gameMode.LevelMode == eLevelMode.challenge)
        {
            // Each list is activated because GetComponentsInChildren without includeInactive skips
            // inactive objects.
            ChallengePatternList.gameObject.SetActive(true);
            allPatterns = ChallengePatternList.GetComponentsInChildren<RoadObjectPattern>();
        }
        else if (gameMode.LevelMode == eLevelMode.endurance)
        {
            EndurancePatternList.gameObject.SetActive(true);
            allPatterns = EndurancePatternList.GetComponentsInChildren<RoadObjectPattern>();
            // Endurance patterns take the current level id, so the filter below keeps all of them.
            foreach (RoadObjectPattern p in allPatterns)
                p.GameModeLevelID = gameMode.levelID;
        }
        else if (gameMode.LevelMode == eLevelMode.turret)
        {
            TurretPatternList.gameObject.SetActive(true);
            allPatterns = TurretPatternList.GetComponentsInChildren<RoadObjectPattern>();
        }
        else if (gameMode.LevelMode == eLevelMode.guild)
        {
            allPatterns = new RoadObjectPattern[1];
            allPatterns[0] = GuildManager.cutSceneManager.roadObjectPattern;
        }
        else
        {
            PatternList.gameObject.SetActive(true);
            allPatterns = PatternList.GetComponentsInChildren<RoadObjectPattern>();
        }

        // Load only selecteg game mode patterns (or if id is setted to -1 for all)
        if (allPatterns != null)
        {
            for (int i = 0; i < allPatterns.Length; ++i)
            {
                // Keeps patterns tied to this level id, or marked -1 for every level.
                if (allPatterns[i].GameModeLevelID == gameMode.levelID || allPatterns[i].GameModeLevelID == -1)
                {
                    finalPatterns.Add(allPatterns[i]);
                }
            }
        }

        patterns = finalPatterns.ToArray();

        for (int i = 0; i < patterns.Length; i++)
        {
            patterns[i].Reset();
        }

        // patterns must hold a General pattern whose distance window includes 0, since
        // GeneratePattern returns null otherwise and there is nothing to clone.
        lastPattern = (RoadObjectPattern)Instantiate(GeneratePattern(0, RoadObjectPattern.ePattern.General), transform);
        lastPattern.transform.position = Vector3.zero;

        actualPatternLen = lastPattern.transform.position.z + lastPattern.GetLength();

        if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
        {
            GenerateDistance = 170;
        }

        // With distanceTaken 0 this spawns every element of the first pattern within
        // GenerateDistance of the start, and chains another pattern only if the first is shorter
        // than GenerateDistance.
        SetDistanceTaken(0);

        if (lastPattern.spline != null)
        {
            // Only the first pattern's spline is kept for GetSpline; chained patterns do not
            // replace it.
            spline = lastPattern.spline;
        }

        // With a CrateGenerateMaxDistance of 2000 the first crate falls between 1000 and 1600;
        // with 1000, the range 500 to 800 is raised to 700 to 800 by the floor.
        crateDistance = Random.Range((User.CrateGenerateMaxDistance * 0.5f), (User.CrateGenerateMaxDistance * 0.8f));
        crateDistance = Mathf.Max(crateDistance, 700);
    }

    public void Teleport(float distance)
    {
        // Shifts every active pooled object and the live pattern back by distance along z and adds
        // distance to teleport, so local coordinates stay small while teleport keeps the run
        // total. Attached jumpers are left in place; fat zombies also move their jump endpoints
        // and jump target by the same amount so those stay consistent with the body.
        teleport += distance;

        Vector3 move = new Vector3(0, 0, distance);

        foreach (Pool p in pools)
        {
            // Walks the pools rather than active_roadobjects, so every active object of these
            // pools moves, whether or not it is tracked in active_roadobjects.
            List<PoolObject> actObjs = p.actived_objects;

            foreach (PoolObject o in actObjs)
            {
                if (o is RoadObject_ZombieJumper)
                {
                    RoadObject_ZombieJumper zombie = (RoadObject_ZombieJumper)o;
                    if (zombie.isAttached)
                    {
                        continue;
                    }
                }

                if (o is RoadObject_ZombieFat)
                {
                    RoadObject_ZombieFat fatZombie = (RoadObject_ZombieFat)o;
                    fatZombie.toPos -= move;
                    fatZombie.fromPos -= move;
                    fatZombie.jumpTarget.transform.position -= move;
                }

                o.transform.position -= move;
            }
        }

        if (lastPattern != null)
        {
            lastPattern.transform.position -= move;
        }
    }

    /// <summary>
    /// Sets the minimal distance and the road objects will be generated.
    /// </summary>
    public void SetDistanceTaken(float d)
    {
        // d is the run's total distance. At most one shift of CGame.TELEPORT_DISTANCE happens per
        // call: with a teleport distance of 1000, teleport 0 and d 1050, everything moves back
        // 1000, teleport becomes 1000 and the local d is 50. DeadBodyPool is shifted by the same
        // amount to stay aligned.
        if (d - teleport > CGame.TELEPORT_DISTANCE)
        {
            Teleport(CGame.TELEPORT_DISTANCE);
            DeadBodyPool.Instance.Teleport(CGame.TELEPORT_DISTANCE);
        }
        d -= teleport;

        // A GenerateDistance of 0 turns off despawning, spawning and chaining, and also skips
        // DeadBodyPool.UpdatePool.
        if (GenerateDistance == 0)
        {
            return;
        }

        Road actRoad = GameLogic.Instance.roadGenerator.GetActualRoad();
        Vector2 roadWidth = actRoad.GetRoadWidth(GameLogic.Instance.GetVehiclPosition().z);

        distanceTaken = d;

        // Passed objects are despawned only while a run or a guild scene is playing; spawning
        // below happens in any state.
        if (GameLogic.Instance.State == GameLogic.eState.inprogress
            || GameLogic.Instance.State == GameLogic.eState.guildcinematic
            || GameLogic.Instance.State == GameLogic.eState.guildintro)
        {
            DeactivateObjects();
        }
        // Continues the current pattern from patternId before checking whether it has to be
        // replaced.
        GenerateObjects();

        if (lastPattern != null)
        {
            if (distanceTaken > actualPatternLen)
            {
                actualPatternLen = lastPattern.transform.position.z + lastPattern.GetLength();
            }
        }

        if (lastPattern != null)
        {
            int i = 0;
            // Chains patterns while the vehicle is within GenerateDistance of the live pattern's
            // end. With a pattern at z 0 of length 300 and GenerateDistance 100, once
            // distanceTaken passes 200 the next pattern is placed at z 300 and its elements are
            // generated from index 0; the loop repeats if the new end is also within reach.
            while (distanceTaken >
                lastPattern.transform.position.z + lastPattern.GetLength() - GenerateDistance)
            {
                float z = lastPattern.transform.position.z + lastPattern.GetLength();

                if (i == 0 && lastPattern != null)
                {
                    if (distanceTaken > lastPattern.transform.position.z + lastPattern.GetLength())
                    {
                        actualPatternLen = lastPattern.transform.position.z + lastPattern.GetLength();
                    }
                }

                // Spawned objects are parented to this generator, not to the pattern, so
                // destroying the pattern leaves them in play.
                lastPattern.CleanUp();

                if (lastPattern != null)
                {
                    Destroy(lastPattern.gameObject);
                }
                if (lastPattern != null)
                {
                    Destroy(lastPattern.gameObject);
                }

                // The road generator decides which pattern type belongs at z.
                RoadObjectPattern p = GeneratePattern(z, GameLogic.Instance.roadGenerator.GetPattern(z));

                if (p != null)
                {
                    lastPattern = (RoadObjectPattern)Instantiate(p, transform);
                }
                else
                {
                    // With no candidate pattern this stops here, which also skips
                    // DeadBodyPool.UpdatePool for this call.
                    return;
                }

                if (lastPattern != null)
                {
                    lastPattern.transform.position = new Vector3(0, 0, z);

                    patternId = 0;
                    GenerateObjects();
                }

                ++i;
            }
        }

        DeadBodyPool.Instance.UpdatePool(d);
    }

    /// <summary>
    /// Explode all objects in given radius
    /// </summary>
    public void ExplodeObjectsInRadius(Vector3 center, float radius, float intensity, bool isConstant = false, bool asShoot = false)
    {
        asShoot = false;

        // Only objects strictly inside the radius are affected; squared distances are compared so
        // no square root is needed.
        float r2 = radius * radius; //optimalizations
        float d;
        Vector3 dir; // nebo tady budu mit normalizovanej vektor smeru
        float dirNEnority;
        foreach (RoadObject ro in active_roadobjects)
        {
            if (ro.isActive)
            {
                dir = (ro.transform.position - center);
                d = dir.sqrMagnitude;

                if (d < r2)
                {
                    dir.Normalize();

                    if (isConstant)
                    {
                        ro.OnExploded(dir, intensity, asShoot);
                    }
                    else
                    {
                        //nesmi jit nikudy vic nez je vzdalen od centra
                        if (Mathf.Abs(dir.z) > Mathf.Abs(dir.x))
                        {
                            // Keeps |z| no larger than |x|, so the push is at most 45 degrees off
                            // the x axis: a direction of (0.6, 0, 0.8) becomes (0.6, 0, 0.6). The
                            // vector is not renormalised, and y is then fixed at 0.1.
                            dir.z = Mathf.Sign(dir.z) * Mathf.Abs(dir.x);
                        }

                        dir.y = 0.1f;

                        // Falloff uses the squared-distance ratio, so it is not linear in
                        // distance. Types up to 100 get (1 - d²/r²) × intensity, which is 0.75 ×
                        // intensity at half the radius. Other types clamp the ratio to at least
                        // 0.5, capping them at half intensity: 0.5 × intensity at half the radius,
                        // 0.36 × intensity at 0.8 of the radius.
                        if (ro.type >= RoadObject.eRoadObjectType.Unknown && (int)ro.type <= 100)
                        {
                            dirNEnority = (1f - Mathf.Clamp(d / r2, 0f, 1f)) * intensity;
                        }
                        else
                        {
                            dirNEnority = (1f - Mathf.Clamp(d / r2, 0.5f, 1f)) * intensity;
                        }

                        ro.OnExploded(dir, dirNEnority, asShoot);
                    }


                }
            }
        }
    }

    public List<RoadObject> GetActiveZombies()
    {
        List<RoadObject> activeZombies = new List<RoadObject>();

        for (int i = 0; i < active_roadobjects.Count; i++)
        {
            // Treats types whose value is above Unknown and below 100 as zombies; a new list is
            // built per call.
            if (active_roadobjects[i].type > RoadObject.eRoadObjectType.Unknown && (int)active_roadobjects[i].type < 100)
            {
                activeZombies.Add(active_roadobjects[i]);
            }
        }

        return activeZombies;
    }

    public List<RoadObject> GetActiveExplosives()
    {
        List<RoadObject> activeExplosives = new List<RoadObject>();

        for (int i = 0; i < active_roadobjects.Count; i++)
        {
            // Treats type values 202 to 299 as explosives.
            if ((int)active_roadobjects[i].type > 201 && (int)active_roadobjects[i].type < 300)
            {
                activeExplosives.Add(active_roadobjects[i]);
            }
        }

        return activeExplosives;
    }

    public List<RoadObject> GetActiveRoadObjects()
    {
        // Returns the live list itself, so callers that add or remove entries change what the
        // generator tracks.
        return active_roadobjects;
    }

    public List<RoadObject> GetAllRoadObjects()
    {
        List<RoadObject> roadObjects = new List<RoadObject>();

        // Also returns despawned objects still held by the pools, and only from pools registered
        // in r_pools.
        foreach (Pool p in r_pools.Values)
        {
            foreach (PoolObject po in p.actived_objects)
            {
                if (po is RoadObject)
                {
                    roadObjects.Add((RoadObject)po);
                }
            }

            foreach (PoolObject po in p.deactived_objects)
            {
                if (po is RoadObject)
                {
                    roadObjects.Add((RoadObject)po);
                }
            }
        }

        return roadObjects;
    }

    public List<RoadObject> GetAllRoadObjects(RoadObject.eRoadObjectType roType)
    {
        List<RoadObject> roadObjects = new List<RoadObject>();

        // Throws KeyNotFoundException when roType has no pool.
        foreach (PoolObject po in r_pools[roType].actived_objects)
        {
            if (po is RoadObject)
            {
                roadObjects.Add((RoadObject)po);
            }
        }

        foreach (PoolObject po in r_pools[roType].deactived_objects)
        {
            if (po is RoadObject)
            {
                roadObjects.Add((RoadObject)po);
            }
        }

        return roadObjects;
    }

    #endregion

    #region Pattern Generation

    RoadObjectPattern GeneratePattern(float dist, RoadObjectPattern.ePattern patternType = RoadObjectPattern.ePattern.General)
    {
        // Counted before any filtering, so a call that finds nothing still advances the sequence
        // LevelFix matches against.
        patternCount++;
        List<RoadObjectPattern> allPatternsOfType = new List<RoadObjectPattern>();

        foreach (RoadObjectPattern p in patterns)
        {
            if (p.patternType == patternType)
            {
                allPatternsOfType.Add(p);
            }
        }

        List<RoadObjectPattern> inDistPatterns = new List<RoadObjectPattern>();

        foreach (RoadObjectPattern p in allPatternsOfType)
        {
            // The distance window is inclusive at both ends: min 0 and max 500 accept dist 0 and
            // dist 500.
            if (p.minDistance <= dist && p.maxDistance >= dist)
            {
                inDistPatterns.Add(p);
            }
        }

        List<RoadObjectPattern> primaryPatterns = new List<RoadObjectPattern>();

        foreach (RoadObjectPattern p in allPatternsOfType)
        {
            foreach (LevelFix lv in p.levelFixes)
            {
                // A LevelFix forces its pattern as the patternCount-th pick for the last selected
                // level: fixedID 3 applies on the third call of the run. Forced patterns replace
                // the distance-filtered list entirely, so their own distance window is ignored,
                // and several matches are drawn between at random.
                if (lv.levelID == User.LastSelectedLevelId && patternCount == lv.fixedID)
                {
                    primaryPatterns.Add(p);
                }
            }
        }

        if (primaryPatterns.Count > 0)
        {
            inDistPatterns = primaryPatterns;
        }

        if (inDistPatterns.Count == 0)
        {
            Logger.LogError("Pattern not found! + " + allPatternsOfType + " " + CGame.ActualLevelId);
            return null;
        }

        // Random.Range with int arguments excludes the upper bound, so every drawn index is valid.
        return inDistPatterns[Random.Range(0, inDistPatterns.Count)];
    }

    RoadObject.eRoadObjectType canGeneratePowerup(RoadObject.eRoadObjectType type)
    {
        // Decides what a power-up element becomes, where Unknown means nothing is spawned. The
        // crate check runs first and applies in PvP as well.
        if (distanceTaken >= crateDistance)
        {
            // The int overload gives a next crate 1500 to 3499 further on.
            crateDistance = distanceTaken + Random.Range(1500, 3500);
            return RoadObject.eRoadObjectType.supply_crate;
        }

        if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.pvp)
        {
            return RoadObject.eRoadObjectType.Unknown;
        }

        //Faktor vzdalenosti
        RoadObject.eRoadObjectType finalType = RoadObject.eRoadObjectType.Unknown;

        // Gaps grow 1500, 2000, 2500 and so on: the first power-up needs distance 1500, and if it
        // came exactly there the second needs 3500. Power-up elements reached before the gap is
        // met are dropped.
        if (distanceTaken - lastPowerupDistance < nextPowerup)
        {
            return finalType;
        }

        lastPowerupDistance = distanceTaken;
        nextPowerup += 500;

        if (lastPowerUp == RoadObject.eRoadObjectType.Unknown)
        {
            // Two separate draws: fuel 40%, nitro 0.6 × 0.8 = 48%, repair kit 12%.
            if (Random.value <= 0.4)
            {
                finalType = RoadObject.eRoadObjectType.powerup_fuel;
            }
            else if (Random.value <= 0.8)
            {
                finalType = RoadObject.eRoadObjectType.powerup_nitro;
            }
            else
            {
                finalType = RoadObject.eRoadObjectType.powerup_repairkit;
            }
        }
        else if (lastPowerUp == RoadObject.eRoadObjectType.powerup_fuel)
        {
            // After fuel: nitro 70%, repair kit 30%. After nitro: fuel 70%, repair kit 30%. After
            // a repair kit or any other type: nitro or fuel evenly.
            finalType = (Random.value > 0.3f ? RoadObject.eRoadObjectType.powerup_nitro : RoadObject.eRoadObjectType.powerup_repairkit);
        }
        else if (lastPowerUp == RoadObject.eRoadObjectType.powerup_nitro)
        {
            finalType = (Random.value > 0.3f ? RoadObject.eRoadObjectType.powerup_fuel : RoadObject.eRoadObjectType.powerup_repairkit);
        }
        else
        {
            finalType = (Random.value > 0.5f ? RoadObject.eRoadObjectType.powerup_nitro : RoadObject.eRoadObjectType.powerup_fuel);
        }

        // Nitro is swapped for fuel or a repair kit, evenly, until the beast-mode unlock level is
        // reached in its tier.
        if (finalType == RoadObject.eRoadObjectType.powerup_nitro && User.Me.GetActualmissionLevel(GameDatas.BEASTMODE_UNLOCKLEVEL.tier) < GameDatas.BEASTMODE_UNLOCKLEVEL.levelID)
        {
            finalType = (Random.value > 0.5f ? RoadObject.eRoadObjectType.powerup_fuel : RoadObject.eRoadObjectType.powerup_repairkit);
        }

        // The type after any swap is stored, and it sets the odds of the next pick.
        lastPowerUp = finalType;

        return finalType;
    }

    void GenerateObjects()
    {
        // Walks lastPattern's elements from patternId and stops at the first element still more
        // than GenerateDistance ahead, so elements must be ordered by z or nearer ones wait behind
        // a farther one. Exits through return or the later breaks leave patternId on the current
        // element, which is retried on the next call.
        if (DEBUG_Game.DisableRoadObjects)
        {
            return;
        }

        float prob = 0;

        for (; patternId < lastPattern.elements.Length; ++patternId)
        {
            RoadObjectPatternElement element = lastPattern.elements[patternId];
            if (element != null)
            {
                prob = element.probability;

                // With GenerateDistance 100 and distanceTaken 250, elements below z 350 are
                // reached.
                if (distanceTaken > element.transform.position.z - GenerateDistance)
                {
                    // PvP rules: coins are never spawned, elements below z 100 halt generation,
                    // the first element reached once the vehicle nears 300000 is rewritten into
                    // the single finish gate at z 300000, and after that elements from 299870 on
                    // halt generation.
                    if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.pvp)
                    {
                        if (element.type == RoadObject.eRoadObjectType.powerup_coin)
                        {
                            continue;
                        }

                        if (element.transform.position.z < 100)
                        {
                            return;
                        }

                        if (distanceTaken > 300000 - GenerateDistance && !spawnedPVPEndGate)
                        {
                            spawnedPVPEndGate = true;

                            prob = 100;
                            element.probability = 100;
                            element.type = RoadObject.eRoadObjectType.challenge_finish;
                            element.transform.position = new Vector3(0, 0, 300000);
                            element.transform.eulerAngles = Vector3.zero;
                        }
                        else if (element.transform.position.z >= 299870)
                        {
                            return;
                        }
                    }

                    // Elements in an area the road generator marks as object-free for this type
                    // are passed over, and the cursor moves past them.
                    if (GameLogic.Instance.roadGenerator.IsInNoObjectArea(element.transform.position, element.type))
                    {
                        continue;
                    }

                    // Ungrouped elements (group -1) roll probability as a percentage, so 30 spawns
                    // about 30% of the time; grouped elements defer to the pattern's
                    // CanSpawnGroupID.
                    if ((element.group == -1 && Random.value * 100f <= prob) || (element.group >= 0 && lastPattern.CanSpawnGroupID(element.group)))
                    {
                        // In level and PvP modes every power-up-like element, fixed fuel, nitro,
                        // repair kit, ammo and crate elements included, goes through the spacing
                        // rules; other modes only resolve the powerup_in_pattern placeholder. The
                        // result is written into the cloned pattern's element.
                        if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.level || GameLogic.Instance.gameMode.LevelMode == eLevelMode.pvp)
                        {
                            if (element.type == RoadObject.eRoadObjectType.powerup_in_pattern || element.type == RoadObject.eRoadObjectType.powerup_fuel ||
                                    element.type == RoadObject.eRoadObjectType.powerup_nitro || element.type == RoadObject.eRoadObjectType.powerup_repairkit ||
                                    element.type == RoadObject.eRoadObjectType.powerup_ammo || element.type == RoadObject.eRoadObjectType.supply_crate)
                            {
                                element.type = canGeneratePowerup(element.type);
                            }
                        }
                        else
                        {
                            if (element.type == RoadObject.eRoadObjectType.powerup_in_pattern)
                            {
                                element.type = canGeneratePowerup(element.type);
                            }
                        }

                        if (element.type != RoadObject.eRoadObjectType.Unknown)
                        {
                            // Outside challenge mode a pattern ends early where the road generator
                            // expects a different pattern type: tmpLength becomes the distance
                            // from the pattern start to this element, and generation of this
                            // pattern stops.
                            if (GameLogic.Instance.gameMode.LevelMode != eLevelMode.challenge)
                            {
                                RoadObjectPattern.ePattern z = GameLogic.Instance.roadGenerator.GetPattern(element.transform.position.z);

                                if (z != lastPattern.patternType)
                                {
                                    lastPattern.tmpLength = element.transform.position.z - lastPattern.transform.position.z;
                                    break;
                                }
                            }

                            RoadObject r = SpawnRoadObject(element.type, element.transform.position, element.transform.rotation, element.isFixedRotation, element.loadTargetMarker);

                            if (r != null)
                            {
                                CreateMarkers(r);
                            }

                            // Spawner elements hand their spawnables list to the spawned object;
                            // the cast expects that type's pool to produce RoadObject_Spawner.
                            if (element is RoadObjectPatternElement_Spawner && r != null)
                            {
                                RoadObjectPatternElement_Spawner pr = (RoadObjectPatternElement_Spawner)element;
                                RoadObject_Spawner spawner = (RoadObject_Spawner)r;
                                spawner.spawnables = pr.spawnables;
                            }

                            if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.pvp && r != null && r.type == RoadObject.eRoadObjectType.challenge_finish)
                            {
                                break;
                            }

                            if (r == null)
                            {
                                continue;
                            }
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }

    void CreateMarkers(RoadObject ro)
    {
        // Marks objects for marker missions. relativeZ is the run distance (local z plus
        // teleport), and each mission check starts 220 units behind it. lastMarkedPos is shared by
        // every marker kind, so zombie, barrel and barrier markers all space one another out.
        float relativeZ = ro.transform.position.z + teleport;

        // An object preset with useZombieMarker 1 gets its marker only when its own markedMission
        // is active there.
        if (ro.useZombieMarker == 1)
        {
            if (MissionSystem.HasMissionType(ro.markedMission, relativeZ - 220f, ro.transform.position.z - 220f))
            {
                ro.useZombieMarker = 1;
                ro.CreateZombieMarker();
            }
        }

        if (MissionSystem.HasMissionType(Mission.eType.KillSomeMarkedZombies, relativeZ - 220f, -1f))
        {
            if (ro.type == RoadObject.eRoadObjectType.zombie_fat || ro.type == RoadObject.eRoadObjectType.zombie_jumper ||
                    ro.type == RoadObject.eRoadObjectType.zombie_normal || ro.type == RoadObject.eRoadObjectType.zombie_striker)
            {
                // Zombie markers need a gap of over 250: with the starting lastMarkedPos of 300,
                // the first needs relativeZ above 550.
                if (relativeZ - lastMarkedPos > 250f)
                {
                    ro.useZombieMarker = 2;
                    ro.CreateZombieMarker();
                    lastMarkedPos = relativeZ;
                }
            }
        }

        if (MissionSystem.HasMissionType(Mission.eType.KillMarkedZombies, relativeZ - 220f, -1f))
        {
            if (ro.type == RoadObject.eRoadObjectType.zombie_fat || ro.type == RoadObject.eRoadObjectType.zombie_jumper ||
                    ro.type == RoadObject.eRoadObjectType.zombie_normal || ro.type == RoadObject.eRoadObjectType.zombie_striker)
            {
                if (relativeZ - lastMarkedPos > 250f)
                {
                    ro.useZombieMarker = 2;
                    ro.CreateZombieMarker();
                    lastMarkedPos = relativeZ;
                }
            }
        }

        if (MissionSystem.HasMissionType(Mission.eType.DestroyMarkedBarrels, relativeZ - 220f, -1f))
        {
            // Barrel markers need a gap of over 400, and the method returns as soon as one is
            // placed.
            if (ro.type == RoadObject.eRoadObjectType.barrel && relativeZ - lastMarkedPos > 400f)
            {
                ro.useZombieMarker = 2;
                ro.CreateZombieMarker();
                lastMarkedPos = relativeZ;
                return;
            }
        }

        if (MissionSystem.HasMissionType(Mission.eType.DestroySomeMarkedBarrels, relativeZ - 220f, -1f))
        {
            if (ro.type == RoadObject.eRoadObjectType.barrel && relativeZ - lastMarkedPos > 400f)
            {
                ro.useZombieMarker = 2;
                ro.CreateZombieMarker();
                lastMarkedPos = relativeZ;
                return;
            }
        }

        if (MissionSystem.HasMissionType(Mission.eType.DestroyMarkedBarriers, relativeZ - 220f, -1f))
        {
            if (ro.type == RoadObject.eRoadObjectType.roadblock_brick && relativeZ - lastMarkedPos > 400f)
            {
                ro.useZombieMarker = 2;
                ro.CreateZombieMarker();
                lastMarkedPos = ro.transform.position.z;
            }
        }
    }

    /// <summary>
    /// Run distance of the last marked object; starts at 300 and OnRestartGame restores it.
    /// </summary>
    float lastMarkedPos = 300;

    public RoadObject SpawnRoadObject(RoadObject.eRoadObjectType type,
        Vector3 position, Quaternion rotation, bool isFixedRotation, bool loadTargetMarker = false)
    {
        // Returns null when the pool yields nothing, and then nothing is tracked. On success the
        // object is parented to this generator, set up, activated and added to active_roadobjects.
        RoadObject roadObject = (RoadObject)r_pools[type].Spawn(position, rotation, false);
        if (roadObject == null)
        {
            return null;
        }

        roadObject.transform.parent = transform;
        roadObject.isFixedRotation = isFixedRotation;

        if (loadTargetMarker)
        {
            // Outside a turret arena the activation distance passed is 0.
            roadObject.LoadTargetMarker((TurretArena.instance != null ? TurretArena.instance.GetTurretModeData().targetMarkerActivationDistance : 0));
        }

        if (roadObject.isFixedRotation)
        {
            roadObject.transform.localRotation = rotation;
        }

        roadObject.Activate();
        active_roadobjects.Add(roadObject);

        if (roadObject is RoadObject_Car)
        {
            RoadObject_Car car = roadObject as RoadObject_Car;

            if (car != null)
            {
                car.usedModel.shadow.Refresh();
            }
        }

        // Set after parenting and Activate, so this local position wins over any position set
        // during Spawn or Activate.
        roadObject.transform.localPosition = position;

        return roadObject;
    }

    RoadObject.eRoadObjectType ShouldGenerateZombie_NormalOrJumper()
    {
        // Chooses a jumper over a normal zombie. Level id 0 always gets a normal one. The base
        // chance is 0 under 3 plays, 1% under 10 and 2% after; it is 0 before max(10 − PlayCount,
        // 1) × 100 distance, which is 500 for 5 plays. It is then scaled by 1 + distance / 6000,
        // and by 2.5 while the player sits exactly at the jumper unlock level. With 12 plays at
        // distance 3000 the chance is 0.02 × 1.5 = 3%, and a hit still falls back to normal if
        // jumpers are locked.
        if (CGame.ActualLevelId == 0)
        {
            return RoadObject.eRoadObjectType.zombie_normal;
        }

        float chance = 0f;

        if (User.Me.PlayCount < 3)
        {
            chance = 0f;
        }
        else if (User.Me.PlayCount < 10)
        {
            chance = 0.01f;
        }
        else
        {
            chance = 0.02f;
        }

        if (distanceTaken < Mathf.Max((10 - User.Me.PlayCount), 1) * 100)
        {
            chance = 0f;
        }

        chance *= 1f + distanceTaken / 6000f;

        if (User.Me.GetActualmissionLevel(GameDatas.JUMPER_ZOMBIE_1_UNLOCKLEVEL.tier) == GameDatas.JUMPER_ZOMBIE_1_UNLOCKLEVEL.levelID)
        {
            chance *= 2.5f;
        }

        if (Random.value < chance)
        {
            return GetRandomJumperZombie();
        }
        else
        {
            return RoadObject.eRoadObjectType.zombie_normal;
        }
    }

    RoadObject.eRoadObjectType GetRandomFatZombie()
    {
        // Returns the fat zombie once its tier is available and the player's mission level there
        // has reached its unlock level, else a normal zombie; the uniform pick runs over a list
        // that here holds at most one entry.
        List<RoadObject.eRoadObjectType> availableZombies = new List<RoadObject.eRoadObjectType>();

        if (User.Me.IsTierAvalilable(GameDatas.FAT_ZOMBIE_1_UNLOCKLEVEL.tier)
            && User.Me.GetActualmissionLevel(GameDatas.FAT_ZOMBIE_1_UNLOCKLEVEL.tier) >= GameDatas.FAT_ZOMBIE_1_UNLOCKLEVEL.levelID)
        {
            availableZombies.Add(RoadObject.eRoadObjectType.zombie_fat);
        }

        if (availableZombies.Count > 0)
        {
            return availableZombies[Random.Range(0, availableZombies.Count)];
        }
        else
        {
            return RoadObject.eRoadObjectType.zombie_normal;
        }
    }

    RoadObject.eRoadObjectType GetRandomJumperZombie()
    {
        // Same rule as GetRandomFatZombie, applied to the jumper unlock level.
        List<RoadObject.eRoadObjectType> availableZombies = new List<RoadObject.eRoadObjectType>();

        if (User.Me.IsTierAvalilable(GameDatas.JUMPER_ZOMBIE_1_UNLOCKLEVEL.tier)
            && User.Me.GetActualmissionLevel(GameDatas.JUMPER_ZOMBIE_1_UNLOCKLEVEL.tier) >= GameDatas.JUMPER_ZOMBIE_1_UNLOCKLEVEL.levelID)
        {
            availableZombies.Add(RoadObject.eRoadObjectType.zombie_jumper);
        }

        if (availableZombies.Count > 0)
        {
            return availableZombies[Random.Range(0, availableZombies.Count)];
        }
        else
        {
            return RoadObject.eRoadObjectType.zombie_normal;
        }
    }

    RoadObject.eRoadObjectType GetRandomStrikerZombie()
    {
        // Same rule as GetRandomFatZombie, applied to the striker unlock level.
        List<RoadObject.eRoadObjectType> availableZombies = new List<RoadObject.eRoadObjectType>();

        if (User.Me.IsTierAvalilable(GameDatas.STRIKER_ZOMBIE_1_UNLOCKLEVEL.tier)
            && User.Me.GetActualmissionLevel(GameDatas.STRIKER_ZOMBIE_1_UNLOCKLEVEL.tier) >= GameDatas.STRIKER_ZOMBIE_1_UNLOCKLEVEL.levelID)
        {
            availableZombies.Add(RoadObject.eRoadObjectType.zombie_striker);
        }

        if (availableZombies.Count > 0)
        {
            return availableZombies[Random.Range(0, availableZombies.Count)];
        }
        else
        {
            return RoadObject.eRoadObjectType.zombie_normal;
        }
    }


    /// <summary>
    /// Generates a pattern just after play knock has appeared on editor.
    /// </summary>
    /// <param name="p">Active pattern</param>
    public void GenerateObjects(RoadObjectPattern p)
    {
        // Spawns every element of p with no probability, distance, power-up or object-free-area
        // checks, at the element's world position. Unlike SpawnRoadObject the position is not
        // reapplied as local position after activation, and normal zombies get TurnAnimMode.
        for (int i = 0; i < p.elements.Length; ++i)
        {
            RoadObjectPatternElement element = p.elements[i];
            RoadObject r = (RoadObject)r_pools[element.type].Spawn(element.transform.position, element.transform.rotation, false);
            if (r == null)
                continue;

            r.transform.parent = transform;
            r.isFixedRotation = element.isFixedRotation;
            r.Activate();

            active_roadobjects.Add(r);

            if (r is RoadObject_ZombieNormal)
                ((RoadObject_ZombieNormal)r).TurnAnimMode();
        }
    }

    /// <summary>
    /// Deactivates all objects which was passed.
    /// </summary>
    void DeactivateObjects()
    {
        DeactivateObjects(RemoveDistance);
    }

    /// <summary>
    /// Deactivates all objects no matter how distant
    /// </summary>
    public void DeactivateAllObjects()
    {
        // Walks backwards so each removal does not shift entries still to be visited.
        for (int i = active_roadobjects.Count - 1; i >= 0; i--)
        {
            RoadObject r = active_roadobjects[i];
            active_roadobjects.Remove(r);
            r_pools[r.type].DeSpawn(r);
        }
    }

    /// <summary>
    /// Deactivates the objects.
    /// </summary>
    /// <param name="rmDist">Rm dist.</param>
    void DeactivateObjects(float rmDist)
    {
        for (int i = active_roadobjects.Count - 1; i >= 0; i--)
        {
            RoadObject r = active_roadobjects[i];

            // Because && binds tighter than ||, an object below y -100 is despawned regardless of
            // distance. Otherwise it must be more than rmDist behind distanceTaken, and when
            // rmDist is 0 or less, types from Unknown to 100 are kept.
            if (distanceTaken > r.zPos + rmDist && (rmDist > 0 || !(r.type >= RoadObject.eRoadObjectType.Unknown && (int)r.type <= 100)) || r.transform.position.y < -100)
            {
                active_roadobjects.Remove(r);
                r_pools[r.type].DeSpawn(r);
            }
        }
    }

    System.Collections.IEnumerator DelayZombies()
    {
        // Polls every 0.2 seconds until the vehicle's speed is 0.2 or below, then surrounds it
        // with zombies.
        while (GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed > 0.2f)
        {
            yield return new WaitForSeconds(0.2f);
        }

        GenerateZombiesAroundCar();
    }

    public void OnDie()
    {
        // Only in level mode, and only when the vehicle is out of fuel.
        if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.level && GameLogic.Instance.vehicle.vehiclePhysics.isOutOfFuel)
        {
            StartCoroutine(DelayZombies());
        }
    }

    /// <summary>
    /// Objects less than 150 ahead of the vehicle at revive, and all objects behind it, are
    /// candidates for removal in OnRevive.
    /// </summary>
    const float eReviveRemoveDist = -150f;

    /// <summary>
    /// destroys all actived objects
    /// </summary>
    public void OnDestroyScene()
    {
        // Despawns everything and empties the list; counters and pattern state are left for
        // OnRestartGame and Init.
        for (int i = active_roadobjects.Count - 1; i >= 0; i--)
        {
            RoadObject r = active_roadobjects[i];
            r_pools[r.type].DeSpawn(r);
        }

        active_roadobjects.Clear();
    }

    public void OnRestartGame()
    {
        for (int i = active_roadobjects.Count - 1; i >= 0; i--)
        {
            RoadObject r = active_roadobjects[i];
            r_pools[r.type].DeSpawn(r);
        }

        active_roadobjects.Clear();

        // Resets the element cursor, marker spacing, power-up spacing and pattern counter; Init
        // reseeds the crate distance.
        patternId = 0;
        lastMarkedPos = 300;
        lastPowerupDistance = 0;
        nextPowerup = 1500;
        patternCount = 0;
    }

    public void OnRevive()
    {
        // distanceTaken is synced to the vehicle before any removal is decided.
        distanceTaken = GameLogic.Instance.GetVehiclPosition().z;
        for (int i = active_roadobjects.Count - 1; i >= 0; i--)
        {
            RoadObject r = active_roadobjects[i];
            // Strikers are removed wherever they are.
            if ((r.type == RoadObject.eRoadObjectType.zombie_striker))
            {
                active_roadobjects.RemoveAt(i);
                r_pools[r.type].DeSpawn(r);
            }
            else if (distanceTaken > r.zPos + eReviveRemoveDist)
            {
                // Removes objects whose zPos is below vehicle z + 150: with the vehicle at 1000,
                // an object at 1100 goes and one at 1200 stays. Types from Unknown to 100, types
                // 302 to 399 and ramps are kept even then.
                if ((r.type < RoadObject.eRoadObjectType.Unknown || (int)r.type > 100) && ((int)r.type <= 301 || (int)r.type >= 400) && r.type != RoadObject.eRoadObjectType.ramp)
                {
                    active_roadobjects.RemoveAt(i);
                    r_pools[r.type].DeSpawn(r);
                }
            }
        }
    }

    public void CheckActiveZombies()
    {
        RoadObject_ZombieNormal zombie = null;

        for (int i = 0; i < active_roadobjects.Count; i++)
        {
            if (active_roadobjects[i].type > RoadObject.eRoadObjectType.Unknown && (int)active_roadobjects[i].type < 100)
            {
                if (active_roadobjects[i] is RoadObject_ZombieNormal)
                {
                    zombie = active_roadobjects[i] as RoadObject_ZombieNormal;

                    // Resets a normal zombie's bip0 local position to zero when Util.IsValid
                    // rejects it, and logs an error; no other bone is checked.
                    if (zombie.bip0 != null && !Util.IsValid(zombie.bip0.localPosition))
                    {
                        zombie.bip0.localPosition = Vector3.zero;
                        Debug.LogError("NaN position");
                    }
                }
            }
        }
    }

    #endregion
}
