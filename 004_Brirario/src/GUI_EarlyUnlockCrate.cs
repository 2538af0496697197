/*
 * GUI_Base subclass with no members of its own.
 */
using UnityEngine;


public class GUI_EarlyUnlockCrate : GUI_Base {
}
