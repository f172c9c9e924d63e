/*
 * Plays a scripted two-sided dialogue, one line at a time, and reports back through a handle. A
 * caller gets a TalkBoxHandle from ShowTalkBox, or waits on one through ProcessTalkBox.
 * ProcessTalkSequence walks the talks in order. For each talk it loads the speaker's portrait,
 * cross-fades the speaking side in and the other side out, then waits for a Next or Skip click.
 * The click handlers and WaitForTouch share _inputType. When the sequence ends or is skipped, the
 * handle's Visible is cleared and the box destroys itself.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class TalkBox : MonoBehaviour
{
    public UILabel LeftText;
    public UILabel RightText;

    public CharacterPortrait LeftCharacter;
    public CharacterPortrait RightCharacter;

    public UISprite LeftNameFrame;
    public UISprite RightNameFrame;
    public UILabel LeftName;
    public UILabel RightName;

    public UISprite Arrow;

    public UIButton SkipButton;

    /// <summary>
    /// Written by OnNextClick and OnSkipClick, and polled by WaitForTouch; it stays None until the
    /// player clicks.
    /// </summary>
    private InputType _inputType;




    /// <summary>
    /// Runs the first table entry whose appear time matches and whose first parameter equals param,
    /// then waits until that box hides. Entries with null Parameters are passed over. If nothing
    /// matches, it ends at once.
    /// </summary>
    public static IEnumerator ProcessTalkBox(MonoBehaviour caller, TalkSequence.TalkSequenceAppearTime appearTime, int param)
    {
        var talk = TalkSequence.Table.Values.FirstOrDefault((t) => t.AppearTime == appearTime && t.Parameters != null && t.Parameters[0] == param);

        if (talk != null)
        {
            yield return caller.StartCoroutine(ShowTalkBox(talk.Id).WaitForHide());
        }
    }

    public static TalkBoxHandle ShowTalkBox(int talkSequenceId)
    {
        // The prefab is loaded by the resource path "TalkBox" on every call.
        var talkBoxPrefab = Resources.Load("TalkBox") as GameObject;
        return G.UiManager.ShowTalkBox(talkBoxPrefab, talkSequenceId);
    }




    void Awake()
    {
        _inputType = InputType.None;
    }

    public IEnumerator ProcessTalkSequence(TalkBoxHandle handle, int talkSequenceId)
    {
        // The indexer is used rather than a lookup, so talkSequenceId must exist in
        // TalkSequence.Table.
        var talkSequence = TalkSequence.Table[talkSequenceId];

        // 튜토??본에?? 스킵 버튼 사용X.
        if (talkSequence.AppearTime == TalkSequence.TalkSequenceAppearTime.Tutorial)
        {
            SkipButton.gameObject.SetActive(false);
        }
        else
        {
            SkipButton.gameObject.SetActive(true);
        }

        foreach (var talk in talkSequence.Talks)
        {
            UILabel focusedLabel;
            UILabel unfocusedLabel;

            CharacterPortrait focusedCharacter;
            CharacterPortrait unfocusedCharacter;

            UISprite focusedNameFrame;
            UISprite unfocusedNameFrame;
            UILabel focusedName;

            // A Position of 0 puts the speaker on the left; any other value puts the speaker on
            // the right.
            if ((int)talk.Position == 0)
            {
                focusedLabel = LeftText;
                unfocusedLabel = RightText;

                focusedCharacter = LeftCharacter;
                unfocusedCharacter = RightCharacter;

                focusedNameFrame = LeftNameFrame;
                unfocusedNameFrame = RightNameFrame;
                focusedName = LeftName;
            }
            else
            {
                focusedLabel = RightText;
                unfocusedLabel = LeftText;

                focusedCharacter = RightCharacter;
                unfocusedCharacter = LeftCharacter;

                focusedNameFrame = RightNameFrame;
                unfocusedNameFrame = LeftNameFrame;
                focusedName = RightName;
            }

            focusedLabel.text = talk.Text;
            focusedName.text = talk.CharacterName;

            var animationName = talk.Look.ToString();
            bool characterLoaded = false;

            focusedCharacter.transform.localScale = new Vector3(talk.Scale, talk.Scale);
            focusedCharacter.transform.SetLocalPositionY(talk.OffsetY);

            focusedCharacter.SetCharacterAsync(talk.CharacterId, (portrait) =>
            {
                portrait.PlayAnimation(animationName, false, true);
                characterLoaded = true;
            });
            focusedCharacter.Spine.ignoreTimeScale = true;
            // The arrow stays hidden while the portrait loads and fades, so it shows only once
            // input is awaited.
            Arrow.gameObject.SetActive(false);

            // The loop polls once per frame until the SetCharacterAsync callback sets the flag, so
            // the fade never starts on an unloaded portrait.
            while (!characterLoaded)
            {
                yield return null;
            }

            var alpha = new TweenObject<float>();

            // Over 0.2 s of real time the focused side's alpha goes to 1 and the other side tracks
            // 1 - value. At value 0.25, for example, the focused side is at 0.25 and the unfocused
            // side at 0.75.
            yield return StartCoroutine(alpha.TweenTo("Value", 1f, 0.2f, realTimeUpdate: true, onUpdate: () =>
            {
                focusedLabel.alpha = alpha.Value;
                unfocusedLabel.alpha = 1 - alpha.Value;

                focusedCharacter.Spine.alpha = alpha.Value;
                unfocusedCharacter.Spine.alpha = 1 - alpha.Value;

                focusedNameFrame.alpha = alpha.Value;
                unfocusedNameFrame.alpha = 1 - alpha.Value;
            }).WaitForCompletion());

            Arrow.gameObject.SetActive(true);

            yield return StartCoroutine(WaitForTouch());

            // Skip ends the loop early. The code after the loop still runs, so the handle is
            // hidden and the box is destroyed either way.
            if (_inputType == InputType.Skip) break;
        }

        handle.Visible = false;
        Destroy(gameObject);
    }

    private IEnumerator WaitForTouch()
    {
        // The input is reset first, so a click made before this point, such as during the fade, is
        // dropped and a fresh click is needed.
        _inputType = InputType.None;
        while (true)
        {
            if (_inputType == InputType.None) yield return null;
            else break;
        }
    }

    public void OnNextClick()
    {
        _inputType = InputType.Next;
    }

    public void OnSkipClick()
    {
        _inputType = InputType.Skip;
    }

    private enum InputType
    {
        None,
        Next,
        Skip
    }
}


public class TalkBoxHandle
{
    public TalkBox TalkBox;
    public bool Visible;

    /// <summary>
    /// Yields once per frame while Visible is true, and finishes as soon as ProcessTalkSequence
    /// clears it. If Visible is already false, it ends immediately.
    /// </summary>
    public IEnumerator WaitForHide()
    {
        while (Visible)
        {
            yield return null;
        }
    }
}
