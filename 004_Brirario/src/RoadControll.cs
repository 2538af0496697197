using UnityEngine;

/// <summary>
/// The bend of the curved-road look: Direction drifts towards a new random target every few
/// seconds and is handed to the shaders as "_Bend"; bullets aim through the same bend.
/// ResetDirection straightens the road (menus, inventory).
/// </summary>
public class RoadControll : MonoBehaviour
{
    private static RoadControll instance;
    public static RoadControll Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("RoadControll").AddComponent<RoadControll>();
            }
            return instance;
        }
    }

    public Vector2 Direction = Vector2.zero;
    public Vector2 maxBend = new Vector2(0.002f, 0.001f);
    public float changeTime = 8f;
    public float speed = 0.0002f;

    private Vector2 target = Vector2.zero;
    private float nextChange;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (GameLogic.Instance == null || GameLogic.Instance.State != GameLogic.eState.inprogress)
            return;

        if (Time.time >= nextChange)
        {
            nextChange = Time.time + changeTime;
            target = new Vector2(Random.Range(-maxBend.x, maxBend.x), Random.Range(-maxBend.y, maxBend.y));
        }

        Direction = Vector2.MoveTowards(Direction, target, speed * Time.deltaTime);
        Shader.SetGlobalVector("_Bend", new Vector4(Direction.x, Direction.y, 0, 0));
    }

    public void ResetDirection()
    {
        Direction = Vector2.zero;
        target = Vector2.zero;
        nextChange = Time.time + changeTime;
        Shader.SetGlobalVector("_Bend", Vector4.zero);
    }
}
