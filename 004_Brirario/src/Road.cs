using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One road tile. Its ID says which tile it is: urban tiles are numbered below 101, tunnel tiles
/// from 101, desert tiles from 201 and forest tiles from 601. A tile spans length units of z from
/// its position, has its own fog and a drivable width (left and right x limits, changed by
/// RoadWidthTrigger).
/// </summary>
public class Road : PoolObject
{
    public enum eID
    {
        urban1 = 1,
        urban2 = 2,
        urban3 = 3,
        urban4 = 4,
        urban_alley_in = 5,
        urban_alley_loop = 6,
        urbanToTunnel = 7,

        tunnel1 = 101,
        tunnelToDesert = 102,
        tunnelToForest = 103,

        desert1 = 201,
        desertToUrban = 202,

        forest1 = 601,
        forest2 = 602,
        forest2_Fog = 603,
        forest2_Night = 604,
        forest3 = 605,
        forestToTunnel = 606,
    }

    public enum eType
    {
        urban,
        desert,
        forest,
        tunnel,
        MAX
    }

    /// <summary>
    /// The road order of a level with no road list of its own.
    /// </summary>
    public static List<eID> FixRoadList = new List<eID>()
    {
        eID.urban1, eID.urban2, eID.urban3, eID.urban4, eID.urbanToTunnel,
        eID.tunnel1, eID.tunnelToDesert, eID.desert1, eID.desertToUrban,
    };

    public eID ID = eID.urban1;
    public eType type = eType.urban;
    public float length = 200f;

    public Color fogColor = Color.gray;
    public float fogMin = 50f;
    public float fogMax = 300f;

    public float roadLeft = -9f;
    public float roadRight = 9f;

    public static eType GetTypeOf(eID id)
    {
        int i = (int)id;
        if (i < 101) return eType.urban;
        if (i < 201) return eType.tunnel;
        if (i < 601) return eType.desert;
        return eType.forest;
    }

    public static bool IsAlley(eID id)
    {
        return id == eID.urban_alley_in || id == eID.urban_alley_loop || id == eID.forest2 || id == eID.forest2_Fog || id == eID.forest2_Night;
    }

    public float StartZ { get { return transform.position.z; } }
    public float EndZ { get { return transform.position.z + length; } }

    public float GetFogMin()
    {
        return fogMin;
    }

    public float GetFogMax()
    {
        return fogMax;
    }

    /// <summary>
    /// x = left limit, y = right limit of the drivable road at z.
    /// </summary>
    public Vector2 GetRoadWidth(float z)
    {
        return new Vector2(roadLeft, roadRight);
    }

    public override void Activate()
    {
        base.Activate();
        gameObject.SetActive(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        gameObject.SetActive(false);
    }
}
