/*
 * Builds a modal message or question box from a prefab loaded by name, puts it under the UI
 * manager's dialog root and shows it through ShowModal with an Argument that pairs each button's
 * result with its label. OnShow lays the buttons out from that Argument, a click turns the
 * button's bound index into a result, and OnHide hands the result to the optional callback before
 * destroying the object. OnShow must run before any button click, since clicks read the stored
 * Argument.
 */
using System;
using UnityEngine;

// Message and question boxes: a fresh UiMessageBox (Resources "Dialog/UiMessageBox") shown as a modal dialog and
// destroyed when hidden. Buttons[0] gives the positive answer, Buttons[1] the negative one; the handle's ReturnValue
// is the QuestionResult (the back button and the X give the negative one).
public class UiMessageBox : UiDialog
{
    public enum QuestionType
    {
        YesNo,
        OkCancel,
        ContinueStop,
    }

    // Callers compare some results as numbers: Ok is 1, Yes is 4.
    public enum QuestionResult
    {
        Ok = 1,
        Cancel = 2,
        Yes = 4,
        No = 5,
        Continue = 6,
        Stop = 7,
    }

    /// <summary>
    /// Results and ButtonTexts match by index; Results needs at least one entry, because OnShow
    /// reads its last one, and its length decides how many buttons stay visible.
    /// </summary>
    public class Argument
    {
        public string Message;
        public string Caption;
        public QuestionResult[] Results;
        public string[] ButtonTexts;
        public Action<QuestionResult> Callback;
    }

    public UILabel CaptionLabel;
    public UILabel MessageLabel;
    public UIButton[] Buttons;

    private Argument _arg;
    private QuestionResult _result;

    /// <summary>
    /// One Ok button, so both the click and the back button answer Ok.
    /// </summary>
    public static UiDialogHandle ShowMessageBox(string message, string caption = null, Action<QuestionResult> callback = null)
    {
        return Show(new Argument
        {
            Message = message,
            Caption = caption,
            Results = new[] { QuestionResult.Ok },
            ButtonTexts = new[] { Core.Utility.Nls.Str("확인") },
            Callback = callback,
        });
    }

    public static UiDialogHandle ShowQuestionBox(string message, string caption, QuestionType type = QuestionType.YesNo,
        Action<QuestionResult> callback = null, params string[] buttonTexts)
    {
        QuestionResult[] results;
        string[] texts;
        switch (type)
        {
            case QuestionType.OkCancel:
                results = new[] { QuestionResult.Ok, QuestionResult.Cancel };
                texts = new[] { Core.Utility.Nls.Str("확인"), Core.Utility.Nls.Str("취소") };
                break;
            case QuestionType.ContinueStop:
                results = new[] { QuestionResult.Continue, QuestionResult.Stop };
                texts = new[] { Core.Utility.Nls.Str("계속"), Core.Utility.Nls.Str("중지") };
                break;
            // Any type other than OkCancel and ContinueStop, YesNo included, gets Yes and No.
            default:
                results = new[] { QuestionResult.Yes, QuestionResult.No };
                texts = new[] { Core.Utility.Nls.Str("예"), Core.Utility.Nls.Str("아니오") };
                break;
        }
        // Given texts name the buttons from the first (a single one names the positive button).
        for (var i = 0; buttonTexts != null && i < buttonTexts.Length && i < texts.Length; ++i)
        {
            // Texts past the box's button count are dropped; three texts for a YesNo box keep only
            // the first two.
            texts[i] = buttonTexts[i];
        }
        return Show(new Argument
        {
            Message = message,
            Caption = caption,
            Results = results,
            ButtonTexts = texts,
            Callback = callback,
        });
    }

    private static UiDialogHandle Show(Argument arg)
    {
        var manager = G.UiManager;
        // The resource path comes from the type's name, so renaming the class changes which prefab
        // loads.
        var prefab = Resources.Load<GameObject>("Dialog/" + typeof(UiMessageBox).Name);
        var go = Instantiate(prefab, manager.DialogRoot.transform);
        go.name = typeof(UiMessageBox).Name;
        var box = go.GetComponent<UiMessageBox>() ?? go.AddComponent<UiMessageBox>();
        return manager.ShowModal(box, arg, UiManager.ShowModalOption.BlackCurtain);
    }

    protected void Awake()
    {
        // With fewer than two buttons assigned, two new ones replace them, at x 120 and -120 and y
        // -100.
        if (Buttons == null || Buttons.Length < 2)
        {
            Buttons = new[] { AddButton("Button1", 120f), AddButton("Button2", -120f) };
        }
        for (var i = 0; i < Buttons.Length; ++i)
        {
            // Each button's index is bound as its click parameter, which OnButtonClick reads back.
            Utility.BindOnClick(Buttons[i], OnButtonClick, i);
        }
    }

    private UIButton AddButton(string name, float x)
    {
        var go = CommonUtil.AddChild(gameObject, name);
        go.AddComponent<UISprite>();
        var button = go.AddComponent<UIButton>();
        CommonUtil.AddChild(go, "Label").AddComponent<UILabel>();
        Utility.SetLocalPositionXY(go.transform, x, -100f);
        return button;
    }

    public override void OnShow(object param)
    {
        _arg = (Argument)param;
        // The last result is the default that the back button and the X report: Ok, Cancel, No or
        // Stop.
        _result = _arg.Results[_arg.Results.Length - 1];

        if (CaptionLabel != null)
        {
            CaptionLabel.text = _arg.Caption ?? string.Empty;
        }
        if (MessageLabel != null)
        {
            MessageLabel.text = _arg.Message ?? string.Empty;
        }

        var count = _arg.Results.Length;
        for (var i = 0; i < Buttons.Length; ++i)
        {
            var used = i < count;
            // Buttons past the result count are hidden; a message box's single result hides
            // Buttons[1].
            Buttons[i].gameObject.SetActive(used);
            if (!used)
            {
                continue;
            }
            var label = Buttons[i].GetComponentInChildren<UILabel>();
            // Without a matching text the label keeps the prefab's own text.
            if (label != null && _arg.ButtonTexts != null && i < _arg.ButtonTexts.Length)
            {
                label.text = _arg.ButtonTexts[i];
            }
            if (i == 0)
            {
                // Only the first button moves: to the centre when it is alone, otherwise back to x
                // 120.
                Utility.SetLocalPositionX(Buttons[i].transform, count == 1 ? 0f : 120f);
            }
        }
    }

    public void OnButtonClick(GameObject sender)
    {
        var index = sender.GetBoundParameter<int>();
        // The clamp maps an index past the results to the last one; index 3 with two results gives
        // Results[1].
        _result = _arg.Results[Mathf.Clamp(index, 0, _arg.Results.Length - 1)];
        Hide(_result);
    }

    public override void OnBackButtonClick()
    {
        Hide(_result);
    }

    // The dialog's X answers as the back button does.
    public new void OnDialogCloseButtonClick()
    {
        OnBackButtonClick();
    }

    /// <summary>
    /// The callback runs before the object is destroyed and gets the clicked result or the default.
    /// </summary>
    public override void OnHide()
    {
        if (_arg != null && _arg.Callback != null)
        {
            _arg.Callback(_result);
        }
        Destroy(gameObject);
    }
}
