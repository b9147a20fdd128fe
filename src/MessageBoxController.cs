/*
 * Drives the message-box panel. Each Show method chooses which of the four buttons are visible,
 * sets the localized title and body through Show, and then stores the callback. Both button
 * handlers close the toolbar's top dialog before reporting true or false.
 */
using UnityEngine;
using System;

/// <summary>
/// Shared yes/no/ok box. It holds one pending callback, which is replaced by each Show call and
/// cleared before it is called.
/// </summary>
[AddComponentMenu("Game/UI/Message Box Container")]
public class MessageBoxController : MonoBehaviour
{
    public GameObject mainToolBar;
    private MainToolbarController _mainToolBar;
    public UILabel title;
    public UILabel body;
    public GameObject okButton;
    public GameObject noButton;
    public GameObject okButtonMiddle;
    public GameObject cancelButtonMiddle;
    private Action<bool> callback;

    void Awake()
    {
        if (mainToolBar != null)
        {
            _mainToolBar = mainToolBar.GetComponent<MainToolbarController>();
        }

        if (okButton != null)
        {
            // The paired and the middle buttons share the same two handlers, so layouts differ
            // only in which buttons are visible.
            UIEventListener.Get(okButton).onClick = OnButtonYes;
        }

        if (noButton != null)
        {
            UIEventListener.Get(noButton).onClick = OnButtonNo;
        }

        if (okButtonMiddle != null)
        {
            UIEventListener.Get(okButtonMiddle).onClick = OnButtonYes;
        }

        if (cancelButtonMiddle != null)
        {
            UIEventListener.Get(cancelButtonMiddle).onClick = OnButtonNo;
        }
    }

    // functions
    public void ShowInfoDialog(string p_strToLocalize, Action<bool> p_callback)
    {
        // Info and alert show only the middle OK button, question shows the yes/no pair, and
        // in-progress shows only the middle cancel button.
        Show("dialog.title.info", p_strToLocalize, false, false, true, false);
        // The callback is stored after Show; Show itself never calls the callback.
        callback = p_callback;
    }

    public void ShowAlertDialog(string p_strToLocalize, Action<bool> p_callback)
    {
        Show("dialog.title.alert", p_strToLocalize, false, false, true, false);
        callback = p_callback;
    }

    public void ShowQuestionDialog(string p_strToLocalize, Action<bool> p_callback)
    {
        Show("dialog.title.question", p_strToLocalize, true, true, false, false);
        callback = p_callback;
    }

    public void ShowInProgressDialog(string p_strToLocalize, Action<bool> p_callback)
    {
        Show("dialog.title.inprogress", p_strToLocalize, false, false, false, true);
        callback = p_callback;
    }

    private void OnButtonYes(GameObject go)
    {
        // Closing first pops the message box off the toolbar's stack, so a dialog the callback
        // opens ends up on top rather than being closed here.
        _mainToolBar.CloseTopDialog();
        UICamera.selectedObject = null;

        if (callback != null)
        {
            // The callback is cleared before it runs, so a second click cannot call it again and
            // a dialog it opens keeps its own callback.
            Action<bool> l_callback = callback;
            callback = null;
            l_callback(true);
        }
    }

    private void OnButtonNo(GameObject go)
    {
        // Mirrors OnButtonYes but reports false; for question boxes this is the no answer.
        _mainToolBar.CloseTopDialog();
        UICamera.selectedObject = null;

        if (callback != null)
        {
            Action<bool> l_callback = callback;
            callback = null;
            l_callback(false);
        }
    }

    public void Show(string titleText, string bodyText, bool isShowOk, bool isShowNo, bool isShowOkMiddle, bool isShowCancelMiddle)
    {
        // Buttons are toggled on every Show, so a button left visible by an earlier box is hidden
        // when the new box does not use it.
        NGUITools.SetActive(noButton, isShowNo);
        NGUITools.SetActive(okButton, isShowOk);
        NGUITools.SetActive(okButtonMiddle, isShowOkMiddle);
        NGUITools.SetActive(cancelButtonMiddle, isShowCancelMiddle);

        title.text = Localization.Get(titleText, true);
        body.text = Localization.Get(bodyText, true);

        // Clears any widget left selected from the previous box.
        UICamera.selectedObject = null;
    }
}
