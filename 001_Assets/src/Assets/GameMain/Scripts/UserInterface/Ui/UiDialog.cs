/*
 * The close and back buttons both go through Hide, which passes the dialog and an optional return
 * value to G.UiManager.HideModal. UiDialogHandle holds a shown dialog's state.
 */
using System;
using System.Collections;
using UnityEngine;

public class UiDialog : MonoBehaviour
{
    public virtual void OnShow(object param)
    {
    }

    public virtual void OnHide()
    {
    }

    public void Hide(object returnValue = null)
    {
        G.UiManager.HideModal(this, returnValue);
    }

    public void OnDialogCloseButtonClick()
    {
        Hide();
    }

    public virtual void OnBackButtonClick()
    {
        Hide();
    }
}

public class UiDialogHandle
{
    public UiDialog Dialog;
    public Action<UiDialog, object> Hidden;
    public bool Visible;
    public object ReturnValue;

    public IEnumerator WaitForHide()
    {
        // This yields one frame at a time until something sets Visible to false.
        while (Visible)
        {
            yield return null;
        }
    }
}
