/*
 * Holds a pattern to edit and the parent transform for patterns.
 */
using UnityEngine;

public class RoadObject_PatternEditor : MonoBehaviour
{
    public Transform patternsParent;
    public RoadObjectPattern patternToEdit;
}
