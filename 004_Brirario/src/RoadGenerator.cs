using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the road tiles of a run in the order of the game mode's FixRoadList (starting over at the
/// end of the list), keeps them ahead of the car and drops the ones left behind. It answers which
/// tile lies at a given z, which object pattern kind fits there, and whether a spot is inside a
/// NoRoadObjectArea. Entering another kind of road reports the Reach/GetOutOf mission events.
/// </summary>
public class RoadGenerator : MonoBehaviour
{
    public float GenerateDistance = 600f;
    public float RemoveDistance = 300f;

    private readonly List<Road> roads = new List<Road>();
    private readonly Dictionary<Road.eID, Road> samples = new Dictionary<Road.eID, Road>();
    private List<Road.eID> roadList;
    private int nextIndex;
    private float nextZ;
    private Road actualRoad;
    private float teleport;

    public void Init(GameMode gameMode)
    {
        roadList = gameMode != null && gameMode.FixRoadList != null && gameMode.FixRoadList.Count > 0 ? gameMode.FixRoadList : Road.FixRoadList;
        if (DEBUG_Game.TestRoads.Count > 0)
        {
            roadList = DEBUG_Game.TestRoads;
        }
        OnRestartGame();
    }

    public void OnRestartGame()
    {
        foreach (Road r in roads)
        {
            if (r != null)
                Destroy(r.gameObject);
        }
        roads.Clear();
        nextIndex = 0;
        nextZ = 0;
        teleport = 0;
        actualRoad = null;
        UpdateRoads(0);
    }

    /// <summary>
    /// z is the car's position; tiles are added until GenerateDistance ahead is covered.
    /// </summary>
    public void UpdateRoads(float z)
    {
        if (roadList == null || roadList.Count == 0)
            return;

        while (nextZ < z + GenerateDistance)
        {
            Road r = CreateRoad(roadList[nextIndex % roadList.Count]);
            r.transform.position = new Vector3(0, 0, nextZ);
            r.Activate();
            roads.Add(r);
            nextZ += r.length;
            nextIndex++;
        }

        while (roads.Count > 1 && roads[0].EndZ < z - RemoveDistance)
        {
            Destroy(roads[0].gameObject);
            roads.RemoveAt(0);
        }

        Road now = GetRoad(z);
        if (now != actualRoad)
        {
            OnRoadChanged(actualRoad, now);
            actualRoad = now;
        }
    }

    /// <summary>
    /// Floating origin: the tiles move back with the rest of the world.
    /// </summary>
    public void Teleport(float distance)
    {
        teleport += distance;
        nextZ -= distance;
        foreach (Road r in roads)
        {
            r.transform.position -= new Vector3(0, 0, distance);
        }
    }

    private Road CreateRoad(Road.eID id)
    {
        Road sample;
        if (!samples.TryGetValue(id, out sample))
        {
            sample = Resources.Load<Road>("Roads/" + id);
            samples[id] = sample;
        }

        Road r;
        if (sample != null)
        {
            r = Instantiate(sample, transform);
        }
        else
        {
            // No tile prefab: a bare tile of the default length.
            r = new GameObject("Road_" + id).AddComponent<Road>();
            r.transform.parent = transform;
        }
        r.ID = id;
        r.type = Road.GetTypeOf(id);
        return r;
    }

    private void OnRoadChanged(Road from, Road to)
    {
        if (to == null)
            return;

        bool typeChanged = from == null || from.type != to.type;
        if (typeChanged)
        {
            if (from != null)
            {
                switch (from.type)
                {
                    case Road.eType.urban: MissionSystem.OnEvent(Mission.eType.GetOutOfCity, 1); break;
                    case Road.eType.tunnel: MissionSystem.OnEvent(Mission.eType.GetOutOfTunnel, 1); break;
                    case Road.eType.desert: MissionSystem.OnEvent(Mission.eType.GetOutOfDesert, 1); break;
                    case Road.eType.forest: MissionSystem.OnEvent(Mission.eType.GetOutOfForest, 1); break;
                }
            }
            switch (to.type)
            {
                case Road.eType.urban: MissionSystem.OnEvent(Mission.eType.ReachCity, 1); break;
                case Road.eType.tunnel: MissionSystem.OnEvent(Mission.eType.ReachTunnel, 1); break;
                case Road.eType.desert: MissionSystem.OnEvent(Mission.eType.ReachDesert, 1); break;
                case Road.eType.forest: MissionSystem.OnEvent(Mission.eType.ReachForest, 1); break;
            }
        }

        if (Road.IsAlley(to.ID) && (from == null || !Road.IsAlley(from.ID)))
        {
            MissionSystem.OnEvent(Mission.eType.ReachAlley, 1);
        }
    }

    /// <summary>
    /// The tile under z; before the first tile the first, past the last the last.
    /// </summary>
    public Road GetRoad(float z)
    {
        if (roads.Count == 0)
            return null;

        foreach (Road r in roads)
        {
            if (z >= r.StartZ && z < r.EndZ)
                return r;
        }
        return z < roads[0].StartZ ? roads[0] : roads[roads.Count - 1];
    }

    public Road GetActualRoad()
    {
        float z = GameLogic.Instance != null && GameLogic.Instance.vehicle != null ? GameLogic.Instance.GetVehiclPosition().z : 0;
        return GetRoad(z);
    }

    public RoadObjectPattern.ePattern GetPattern(float z)
    {
        Road r = GetRoad(z);
        return r != null && Road.IsAlley(r.ID) ? RoadObjectPattern.ePattern.Alley : RoadObjectPattern.ePattern.General;
    }

    /// <summary>
    /// True when position lies inside a NoRoadObjectArea of a tile (Width along x, Height along z,
    /// centred on the area) that lists this object type, or lists none.
    /// </summary>
    public bool IsInNoObjectArea(Vector3 position, RoadObject.eRoadObjectType type)
    {
        foreach (Road r in roads)
        {
            foreach (NoRoadObjectArea area in r.GetComponentsInChildren<NoRoadObjectArea>())
            {
                if (area.roadObjectType.Count > 0 && !area.roadObjectType.Contains(type))
                    continue;

                Vector3 c = area.transform.position;
                if (Mathf.Abs(position.x - c.x) <= area.Width / 2f && Mathf.Abs(position.z - c.z) <= area.Height / 2f)
                    return true;
            }
        }
        return false;
    }
}
