/*
 * Base row of a shortage popup: each frame it checks whether its button was tapped and runs
 * OnGoThere. Subclasses extend OnGoThere with a destination reached after the popup closes.
 */
using System.Collections;
using UnityEngine;

public class GUI_NotEnoughPopupItem : MonoBehaviour
{
    public Transform btnGoThere;

    protected eItemID itemID = eItemID.none;
    
    private void Update()
    {
        if(GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btnGoThere)
        {
            // Started on the GUI_2D instance, so the coroutine outlives this row once the popup
            // closes.
            GUI_2D.Instance.StartCoroutine(OnGoThere());
        }
    }

    protected virtual IEnumerator OnGoThere()
    {
        var gui = GUI_2D.Instance.Get<GUI_NotEnoughPopup>();
        if (gui == null || !gui.inputEnabled)
            yield break;

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        yield return GUI_2D.Instance.Get<GUI_NotEnoughPopup>().OnCloseAction();

        GUI_2D.Instance.CloseImmediate<GUI_OutOfEnergy_Popup>();
    }
}
