/*
 * Holds NGUI references for one power-up bar: its labels, star sprites, stack progress and tier-up
 * group.
 */
using UnityEngine;

public class EndlessPowerUpBarAccessor : MonoBehaviour
{
    public UISprite Background;
    public UILabel PowerDesc;
    public UILabel PowerLabel;
    /// <summary>
    /// UIProgressBar value is a 0 to 1 fraction; the current and max stack counts are shown by the
    /// two separate labels.
    /// </summary>
    public UIProgressBar StackProgress;
    public UISprite StackProgress_Foreground;
    public UILabel StackProgress_StackLabelCurrent;
    public UILabel StackProgress_StackLabelMax;
    public UISprite StarEffect;
    public UISprite StarImage;
    public GameObject TierUp;
    public UILabel TierUp_Label;
    public UISprite TierUp_LightingStar;
}
