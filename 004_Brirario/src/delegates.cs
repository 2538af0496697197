/*
 * Delegates returning IEnumerator: one takes no arguments, one takes an item and slot.
 */
using System.Collections;

public delegate IEnumerator dOnIEnumerator();

public delegate IEnumerator dUseItem(DItem item, int slot);
