using UnityEngine;

/// <summary>
/// Zombie looks: ReInit picks one body variant at random; RandomHit swaps to one of the hit
/// (damaged) variants; SliceHorizontal shows the sliced variant (saw kill).
/// </summary>
public class ZombieRandomizer : MonoBehaviour
{
    public GameObject[] bodies;
    public GameObject[] hitBodies;
    public GameObject slicedBody;

    private int actual = -1;

    void Awake()
    {
        ReInit();
    }

    public void ReInit()
    {
        if (slicedBody != null) slicedBody.SetActive(false);
        actual = Show(bodies, -1);
        Show(hitBodies, -2);
    }

    public void RandomHit()
    {
        if (hitBodies == null || hitBodies.Length == 0)
            return;

        Show(bodies, -2);
        Show(hitBodies, -1);
    }

    public void SliceHorizontal()
    {
        if (slicedBody == null)
            return;

        Show(bodies, -2);
        Show(hitBodies, -2);
        slicedBody.SetActive(true);
    }

    /// <summary>
    /// Index -1 shows one at random, -2 hides all; returns the index shown.
    /// </summary>
    private int Show(GameObject[] list, int index)
    {
        if (list == null || list.Length == 0)
            return -1;

        if (index == -1)
            index = Random.Range(0, list.Length);

        for (int i = 0; i < list.Length; i++)
        {
            if (list[i] != null)
                list[i].SetActive(i == index);
        }
        return index;
    }
}
