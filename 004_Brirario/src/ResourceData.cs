/*
 * Serializable record of two integer IDs and a path, so Unity can store it.
 */
using UnityEngine;

[System.Serializable]
public class ResourceData
{
    public int ID;
    public int ID2;
    public string Path;

}
