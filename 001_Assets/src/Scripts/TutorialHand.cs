/*
 * Shows a pointing hand at a local position and, while active, flips between two hand frames every
 * 0.2 seconds of real time.
 */
using UnityEngine;

public class TutorialHand : MonoBehaviour
{
    public GameObject Hand1;
    public GameObject Hand2;

    public void Show(Vector2 position)
    {
        gameObject.SetActive(true);
        transform.SetLocalPositionXY(position.x, position.y);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    protected void Update()
    {
        if (gameObject.activeSelf)
        {
            _updateTime += RealTime.deltaTime;
            if (_updateTime >= 0.2f)
            {
                Hand1.SetActive(!Hand1.activeSelf);
                // Reads Hand1 after it was toggled, so Hand2 always takes the opposite state and
                // only one of the two is visible at a time.
                Hand2.SetActive(!Hand1.activeSelf);
                _updateTime = 0f;
            }
        }
    }

    private float _updateTime = 0f;
}
