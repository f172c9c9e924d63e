/*
 * Fills a visited player's profile bar from the assigned UserVisitData: rank, name, comment, level
 * shown as "Lv.N", and the photo URL handed to WebTexture for loading.
 */
using GameCommon.Message;
using UnityEngine;

public class ProfileBar_Visit : MonoBehaviour
{
    public UILabel RankLabel;
    public UILabel UserNameLabel;
    public UILabel UserCommentLabel;
    public UILabel LevelLabel;
    public WebTexture ProfileTexture;

    public UserVisitData UserData
    {
        set
        {
            RankLabel.text = value.Rank.ToString();
            UserNameLabel.text = value.Name;
            UserCommentLabel.text = value.Comment;
            ProfileTexture.Url = value.PhotoUrl;
            LevelLabel.text = string.Format("Lv.{0}", value.Level);
        }
    }
}
