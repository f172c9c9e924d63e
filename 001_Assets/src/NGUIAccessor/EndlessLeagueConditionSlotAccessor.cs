/*
 * Holds the title, contents label and league mark sprite for one condition slot.
 */
using UnityEngine;

public class EndlessLeagueConditionSlotAccessor : MonoBehaviour
{
    public UILabel Contents;
    public UISprite LeagueMark;
    public UILabel Title;
}
