/*
 * Shows or hides a bottom bar by toggling its GameObject; the overload that takes text sets the
 * label before activating the bar.
 */
using UnityEngine;

public class BottomBar : MonoBehaviour
{
    public UISprite Background;
    public UILabel Label;

    public void Show()
    {
        this.gameObject.SetActive(true);
    }

    public void Show(string text)
    {
        this.Label.text = text;
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }
}
