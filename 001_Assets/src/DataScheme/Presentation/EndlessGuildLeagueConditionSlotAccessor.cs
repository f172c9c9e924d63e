/*
 * Holds Inspector-assigned references to a league condition slot's contents label, league mark
 * sprite and title.
 */
using UnityEngine;

public class EndlessGuildLeagueConditionSlotAccessor : MonoBehaviour
{
    public UILabel Contents;
    public UISprite LeagueMark;
    public UILabel Title;
}
