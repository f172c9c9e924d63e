/*
 * Manages a scene's modal dialogs under one dialog root. Init must run first: it finds or creates
 * the root panel and its three overlays, each sized to the screen fit. Each shown dialog gets a
 * handle and a panel depth 10 above the highest open dialog. The black curtain follows the topmost
 * dialog that asked for it. The input blocker and calling icon stay up while their show count is
 * above zero. Talk boxes are instantiated per call and tracked until hidden or destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using UnityEngine;

// A scene's modal dialogs: the dialog root below the scene object (dialogs loaded from Resources "Dialog/<class>"
// live there), the stack of shown dialogs with their handles, the black curtain behind them, the input blocker
// and the calling icon (both counted), and the talk boxes.
public class UiManager
{
    /// <summary>
    /// Flags can be combined. Curtain-click closing only applies when the topmost dialog has the
    /// ClickCurtainToClose flag.
    /// </summary>
    [Flags]
    public enum ShowModalOption
    {
        None = 0,
        BlackCurtain = 1,
        ClickCurtainToClose = 2,
    }

    private static readonly ILog _logger = LogManager.GetLogger(typeof(UiManager));

    private const string DialogPath = "Dialog/";
    /// <summary>
    /// The root panel's depth and the floor for dialog depths. The first dialog shown gets 110 and
    /// the next gets 120.
    /// </summary>
    private const int DialogBaseDepth = 100;
    private const int DialogDepthStep = 10;

    public static UIFont LocalizationTextFont { get; set; }

    /// <summary>
    /// Shown dialogs in show order, so the last one is the topmost. Each handle has an entry in
    /// _modalOptions, and the two are added and removed together.
    /// </summary>
    private readonly List<UiDialogHandle> _modalHandles = new List<UiDialogHandle>();
    private readonly Dictionary<UiDialogHandle, ShowModalOption> _modalOptions = new Dictionary<UiDialogHandle, ShowModalOption>();
    private readonly List<TalkBoxHandle> _talkBoxHandles = new List<TalkBoxHandle>();
    private GameObject _blackCurtain;
    private GameObject _inputBlocker;
    private GameObject _callingIcon;
    /// <summary>
    /// Show and hide calls may nest. Each hide undoes one show, and the count never goes below
    /// zero.
    /// </summary>
    private int _inputBlockCount;
    private int _callingIconCount;

    public GameObject DialogRoot { get; private set; }
    public float Width { get; private set; }
    public float Height { get; private set; }

    public bool InputBlocked
    {
        get { return _inputBlockCount > 0; }
    }

    public bool BlackCurtainVisible
    {
        get { return _blackCurtain != null && _blackCurtain.activeSelf; }
    }

    public void Init()
    {
        // The overlays created below take this size once, at Init.
        var fit = UiUtility.GetUiFitInfo();
        Width = fit.AffectedWidth;
        Height = fit.AffectedHeight;

        var scene = G.ActiveSceneObject != null ? G.ActiveSceneObject.gameObject : null;
        var root = scene != null ? scene.transform.FindChild("DialogRoot") : null;
        // An existing "DialogRoot" child is reused, so dialogs already placed in the scene can be
        // found by name.
        DialogRoot = root != null ? root.gameObject : CommonUtil.AddChild(scene, "DialogRoot");
        if (DialogRoot.GetComponent<UIPanel>() == null)
        {
            DialogRoot.AddComponent<UIPanel>().depth = DialogBaseDepth;
        }

        // Half-transparent black. Its clicks go to OnBlackCurtainClick.
        _blackCurtain = AddOverlay("BlackCurtain", new Color(0f, 0f, 0f, 0.5f));
        Utility.BindOnClick(_blackCurtain, OnBlackCurtainClick);
        // Fully transparent. It exists to take input, not to be seen.
        _inputBlocker = AddOverlay("InputBlocker", new Color(0f, 0f, 0f, 0f));
        _callingIcon = AddOverlay("CallingIcon", Color.white);
    }

    private GameObject AddOverlay(string name, Color color)
    {
        var go = CommonUtil.AddChild(DialogRoot, name);
        var widget = go.AddComponent<UISprite>();
        widget.color = color;
        widget.width = Mathf.RoundToInt(Width);
        widget.height = Mathf.RoundToInt(Height);
        // Every overlay starts hidden. The methods below only activate or deactivate it.
        go.SetActive(false);
        return go;
    }

    // Dialogs

    public UiDialogHandle ShowModalRoot<T>(object param = null, ShowModalOption showOption = ShowModalOption.BlackCurtain) where T : UiDialog
    {
        // A dialog already under the root, named after its class, is reused. Otherwise its prefab
        // is loaded. A missing prefab returns null.
        var dialog = FindDialog<T>() ?? LoadDialog<T>();
        return dialog != null ? ShowModal(dialog, param, showOption) : null;
    }

    // Shows a dialog; null if it is already shown.
    public UiDialogHandle ShowModal<T>(T dialog, object param = null, ShowModalOption showOption = ShowModalOption.BlackCurtain) where T : UiDialog
    {
        // Showing a dialog that is already on the stack returns null and leaves it untouched.
        if (dialog == null || _modalHandles.Any(h => h.Dialog == dialog))
        {
            return null;
        }

        var handle = new UiDialogHandle { Dialog = dialog, Visible = true };
        var panel = dialog.GetComponent<UIPanel>() ?? dialog.gameObject.AddComponent<UIPanel>();
        // The depth is computed before the handle is added, so NextDepth sees only the dialogs
        // already open.
        panel.depth = NextDepth();
        _modalHandles.Add(handle);
        _modalOptions[handle] = showOption;

        dialog.gameObject.SetActive(true);
        UpdateBlackCurtain();
        // OnShow runs last, after the dialog is active, on the stack and the curtain is placed.
        dialog.OnShow(param);
        return handle;
    }

    public void HideModal(UiDialog dialog, object returnValue)
    {
        // When the same dialog has several handles, the topmost one is closed.
        var handle = _modalHandles.LastOrDefault(h => h.Dialog == dialog);
        if (handle == null)
        {
            // Not shown through the manager (made active directly): it just closes.
            dialog.gameObject.SetActive(false);
            return;
        }

        _modalHandles.Remove(handle);
        _modalOptions.Remove(handle);
        // The return value is stored before OnHide, so code run from OnHide can already read it.
        handle.ReturnValue = returnValue;
        dialog.OnHide();
        // Checked again after OnHide in case the Unity object was destroyed there.
        if (dialog != null)
        {
            dialog.gameObject.SetActive(false);
        }
        handle.Visible = false;
        UpdateBlackCurtain();

        // The callback runs after the stack and curtain are updated, so a dialog it shows is
        // stacked above what remains.
        if (handle.Hidden != null)
        {
            handle.Hidden(dialog, returnValue);
        }
    }

    public UiDialogHandle GetLastModalHandle()
    {
        return _modalHandles.LastOrDefault();
    }

    public UiDialogHandle GetModalHandle<T>() where T : UiDialog
    {
        return _modalHandles.LastOrDefault(h => h.Dialog is T);
    }

    public int GetModalCount()
    {
        return _modalHandles.Count;
    }

    public GameObject FindFromDialogRoot(string name)
    {
        // Transform.FindChild looks under the root by child name or path, not through the whole
        // hierarchy.
        var t = DialogRoot.transform.FindChild(name);
        return t != null ? t.gameObject : null;
    }

    private T FindDialog<T>() where T : UiDialog
    {
        var go = FindFromDialogRoot(typeof(T).Name);
        return go != null ? go.GetComponent<T>() : null;
    }

    private T LoadDialog<T>() where T : UiDialog
    {
        var prefab = Resources.Load<GameObject>(DialogPath + typeof(T).Name);
        if (prefab == null)
        {
            _logger.ErrorFormat("No dialog {0}", typeof(T).Name);
            return null;
        }

        var go = UnityEngine.Object.Instantiate(prefab, DialogRoot.transform);
        // The instance is renamed from "(Clone)" to the class name, so FindDialog finds it on the
        // next ShowModalRoot.
        go.name = typeof(T).Name;
        LocalizeUi(go);
        // A prefab without the component gets one added.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    private int NextDepth()
    {
        // The highest panel depth among open dialogs, or 100 when none is open. For example, open
        // dialogs at 110 and 120 give 130. Closing all of them brings the next depth back to 110.
        var top = _modalHandles.Where(h => h.Dialog != null).Select(h => h.Dialog.GetComponent<UIPanel>())
            .Where(p => p != null).Select(p => p.depth).DefaultIfEmpty(DialogBaseDepth).Max();
        return top + DialogDepthStep;
    }

    // The curtain stands just behind the topmost dialog shown with BlackCurtain.
    private void UpdateBlackCurtain()
    {
        // Every handle on the stack has options, so the dictionary lookup cannot miss.
        var handle = _modalHandles.LastOrDefault(h => (_modalOptions[h] & ShowModalOption.BlackCurtain) != 0);
        var panel = handle != null && handle.Dialog != null ? handle.Dialog.GetComponent<UIPanel>() : null;
        if (panel == null)
        {
            _blackCurtain.SetActive(false);
            return;
        }
        // The curtain sprite's depth is one below the dialog panel's depth, for example 119 under
        // a dialog at 120.
        _blackCurtain.GetComponent<UISprite>().depth = panel.depth - 1;
        _blackCurtain.SetActive(true);
    }

    private void OnBlackCurtainClick(GameObject sender)
    {
        var handle = GetLastModalHandle();
        // Only the topmost dialog is checked. If it lacks ClickCurtainToClose, the click does
        // nothing, even when a lower dialog has the flag.
        if (handle != null && (_modalOptions[handle] & ShowModalOption.ClickCurtainToClose) != 0)
        {
            handle.Dialog.Hide();
        }
    }

    // Input blocker and calling icon

    public void ShowInputBlocker()
    {
        ++_inputBlockCount;
        _inputBlocker.SetActive(true);
    }

    public void HideInputBlocker()
    {
        // An extra hide is ignored instead of pushing the count negative.
        _inputBlockCount = Math.Max(0, _inputBlockCount - 1);
        _inputBlocker.SetActive(_inputBlockCount > 0);
    }

    public void ShowCallingIcon()
    {
        ++_callingIconCount;
        _callingIcon.SetActive(true);
    }

    public void HideCallingIcon()
    {
        _callingIconCount = Math.Max(0, _callingIconCount - 1);
        _callingIcon.SetActive(_callingIconCount > 0);
    }

    // Talk boxes

    public TalkBoxHandle ShowTalkBox(GameObject talkBoxPrefab, int talkSequenceId)
    {
        // Each call makes a fresh copy of the prefab under the dialog root.
        var go = UnityEngine.Object.Instantiate(talkBoxPrefab, DialogRoot.transform);
        go.SetActive(true);
        var talkBox = go.GetComponent<TalkBox>() ?? go.AddComponent<TalkBox>();
        var handle = new TalkBoxHandle { TalkBox = talkBox, Visible = true };
        _talkBoxHandles.Add(handle);
        // The coroutine runs on the talk box itself, so it ends if the talk box is destroyed.
        talkBox.StartCoroutine(talkBox.ProcessTalkSequence(handle, talkSequenceId));
        return handle;
    }

    public bool IsShowTalkBox()
    {
        // Handles that are hidden, or whose talk box has been destroyed, are pruned before
        // counting.
        _talkBoxHandles.RemoveAll(h => !h.Visible || h.TalkBox == null);
        return _talkBoxHandles.Count > 0;
    }

    // Others

    // Translates the labels below go that carry a UiNlsTranslator (inactive ones too, e.g. templates).
    public void LocalizeUi(GameObject go)
    {
        foreach (var translator in go.GetComponentsInChildren<UiNlsTranslator>(true))
        {
            translator.Translate();
        }
    }

    // Where the button being clicked is, in the dialog root's space; null outside a click.
    public Vector3? GetUiCurrentButtonCenterPos()
    {
        var touch = UICamera.currentTouch;
        // Uses the object under the current touch, falling back to the button NGUI is currently
        // notifying.
        var go = touch != null && touch.current != null ? touch.current : (UIButton.current != null ? UIButton.current.gameObject : null);
        if (go == null)
        {
            return null;
        }
        // The world position is converted to the root's local space, so callers can place
        // dialog-root children there.
        return DialogRoot.transform.InverseTransformPoint(go.transform.position);
    }
}
