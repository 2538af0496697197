/*
 * Declares an empty MonoBehaviour component with no fields, state or behaviour.
 */
using UnityEngine;


public class GUI_TopBar2 : MonoBehaviour
{

}
