/*
 * Shows a tutorial text box with a character portrait. Awake loads the portrait asynchronously and
 * starts its looping Idle animation, ignoring time scale, once the asset arrives. Show moves the
 * box and reveals the text through the inherited typewriter coroutine. Only after the reveal does
 * it set the button's visibility.
 */
using System.Collections;
using UnityEngine;


public class TutorialMessage : TutorialMessageTextHelper
{
    public UILabel TextLabel;
    public UIButton Button;
    public UISpine CharacterPortrait;

    public void Awake()
    {
        G.ResourceManager.LoadCharacterFrontModelAsync(10003431, asset =>
            {
                CharacterPortrait.SetData(asset);
                CharacterPortrait.skeleton.SetToSetupPose();
                CharacterPortrait.ignoreTimeScale = true;
                CharacterPortrait.state.SetAnimation(0, "Idle", true);
            });
    }

    public IEnumerator Show(Vector2 position, string text, bool buttonVisible)
    {
        transform.SetLocalPositionXY(position.x, position.y);

        yield return StartCoroutine(TextSequentialShow(TextLabel, text));

        Button.gameObject.SetActive(buttonVisible);
    }
}
