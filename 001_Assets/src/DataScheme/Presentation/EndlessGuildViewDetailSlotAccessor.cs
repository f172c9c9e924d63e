/*
 * Holds Inspector-assigned references for a member detail row: rank, name and record labels, a
 * profile sprite, and a contribution slider with its bonus sprite, bonus label and label.
 */
using UnityEngine;

public class EndlessGuildViewDetailSlotAccessor : MonoBehaviour
{
    public UILabel Rank;
    public UISprite Profile;
    public UILabel Name;
    public UILabel Record;
    public UISlider Contribution;
    public UISprite Contribution_Bonus;
    public UILabel Contribution_Bonus_Label;
    public UILabel Contribution_Label;
}
