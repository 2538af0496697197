/*
 * Serializable enums for LUT split direction (none, horizontal, vertical) and single or dual mode.
 */
using UnityEngine;
using System;

[Serializable]
public enum LUTSplit {
	None = 0,
	Horizontal = 1,
	Vertical = 2
}

[Serializable]
public enum LUTMode {
	Single = 0,
	Dual = 1,
}
