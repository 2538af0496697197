/*
 * Activates its own game object when the reference is non-null, then runs the base Show coroutine.
 */
using System.Collections;
using UnityEngine;

public class GUI_SyncInProgress : GUI_Base
{
    public override IEnumerator Show(params object[] values)
    {
        if (gameObject != null)
        {
            gameObject.SetActive(true);
        }
        yield return base.Show();
    }
}
