using UnityEngine;

// Plays a sound (an Audio Toolkit audio ID) when its object is clicked or pressed, while enabled.
public class UIEventSound : MonoBehaviour
{
    public string ClickSound = "Click";
    public string PressSound;

    protected void OnClick()
    {
        Play(ClickSound);
    }

    protected void OnPress(bool pressed)
    {
        if (pressed)
        {
            Play(PressSound);
        }
    }

    private void Play(string audioId)
    {
        if (enabled && !string.IsNullOrEmpty(audioId))
        {
            AudioController.Play(audioId);
        }
    }
}
