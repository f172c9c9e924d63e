/*
 * Plays a Spine animation named Great at a given local position; the name is cleared before it is
 * set, so the assignment never repeats the current value.
 */
using UnityEngine;

public class TutorialCompliment : MonoBehaviour
{
    public UISpine Great;

    public void Play(Vector2 position)
    {
        transform.SetLocalPositionX(position.x);
        transform.SetLocalPositionY(position.y);
        Great.animationName = null;
        Great.animationName = "Great";
    }

    protected void Awake()
    {
        Great.Initialize();
    }
}
