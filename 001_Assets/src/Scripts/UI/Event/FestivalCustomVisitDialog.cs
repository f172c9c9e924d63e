/*
 * Displays the special attendance festival. Each daily reward gets a slot placed evenly around an
 * ellipse, and the final day sits enlarged at the center. Days before the user's progress get a
 * stamp, while the current day gets a highlighted frame and an animated stamp.
 * ShowCustomVisitDialog reads the festival and progress from the user context. When no festival is
 * given and G.Comm is null, OnShow builds a built-in seven-day set with progress 3. Awake must run
 * before OnShow, because CreateSlots reads the accessor it fetches.
 */
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using Holoville.HOTween;
using UnityEngine;

/// <summary>방문이벤트 UI</summary>
public class FestivalCustomVisitDialog : UiDialog
{
    /// <summary>
    /// Set in Awake; holds the slot container, the template and the title label used by
    /// CreateSlots.
    /// </summary>
    private FestivalCustomVisitDialogAccessor _accessor;

    private ActiveTimer _touchTimer;
    
    /// <summary>
    /// Receives the festival image URL after its language placeholder is filled in.
    /// </summary>
    public WebTexture InnerBackground;

    /// <summary>방문이벤트 UI를 표시합니다.</summary>
    public static UiDialogHandle ShowCustomVisitDialog()
    {
        var festival = FestivalManager.Instance.CustomVisitContext.GetFestival(G.Uc);
        return G.UiManager.ShowModalRoot<FestivalCustomVisitDialog>(new Argument
        {
            Festival = festival,
            Progress = G.Uc.User.FestivalCustomVisitProgress,
            Title = Core.Utility.Nls.Str("특별출석 이벤트"),
            Description = Core.Utility.Nls.Str("특별출석 이벤트 선물은\n우편함에서 확인하세요.")
        }, UiManager.ShowModalOption.BlackCurtain);
    }

    protected void Awake()
    {
        this._accessor = this.GetComponent<FestivalCustomVisitDialogAccessor>();
        this._touchTimer = new ActiveTimer(TimerUpdateType.Update);
    }

    public override void OnShow(object param)
    {
        var arg = (Argument)param;
        // When the festival is null and G.Comm exists, no slots are built and existing children
        // are not cleared.
        if (arg.Festival != null)
        {
            this.CreateSlots(arg);
        }
        else
        {
            if (G.Comm == null)
            {
                // The first day's reward is flagged ConvertToUserElement, so CreateSlots replaces
                // its goods with element-converted ones.
                FestivalCustomVisit data = new FestivalCustomVisit
                                           {
                                               DailyRewards = new FestivalCustomVisit.VisitReward[]
                                                              {
                                                                  new FestivalCustomVisit.VisitReward
                                                                  {
                                                                      Rewards = new Goods[]
                                                                                {
                                                                                    Goods.Character(10003621)
                                                                                },
                                                                        ConvertToUserElement = true
                                                                  },
                                                                  new FestivalCustomVisit.VisitReward
                                                                  {
                                                                      Rewards = new Goods[]
                                                                                {
                                                                                    Goods.Character(10010523),
                                                                                    Goods.Character(10010523),
                                                                                    Goods.Character(10010523)
                                                                                }
                                                                  },
                                                                  new FestivalCustomVisit.VisitReward
                                                                  {
                                                                      Rewards = new Goods[]
                                                                                {
                                                                                    Goods.Character(10010543),
                                                                                    Goods.Character(10010543),
                                                                                    Goods.Character(10010543)
                                                                                }
                                                                  },
                                                                  new FestivalCustomVisit.VisitReward
                                                                  {
                                                                      Rewards = new Goods[]
                                                                                {
                                                                                    Goods.Character(10010533),
                                                                                    Goods.Character(10010533),
                                                                                    Goods.Character(10010533)
                                                                                }
                                                                  },
                                                                  new FestivalCustomVisit.VisitReward
                                                                  {
                                                                      Rewards = new Goods[]
                                                                                {
                                                                                    Goods.Medal(30000)
                                                                                }
                                                                  },
                                                                  new FestivalCustomVisit.VisitReward
                                                                  {
                                                                      Rewards = new Goods[]
                                                                                {
                                                                                    Goods.Ruby(30)
                                                                                }
                                                                  },
                                                                  new FestivalCustomVisit.VisitReward
                                                                  {
                                                                      Rewards = new Goods[]
                                                                                {
                                                                                    Goods.CharacterPickTicket(320003)
                                                                                }
                                                                  }
                                                              }
                                           };

                // Progress 3 stamps days 1 and 2, animates day 3, and leaves days 4 to 7
                // unstamped.
                this.CreateSlots(new Argument
                                 {
                                     Festival = data,
                                     Progress = 3,
                                     Title = Core.Utility.Nls.Str("특별출석 이벤트"),
                                     Description = Core.Utility.Nls.Str("특별출석 이벤트 선물은\n우편함에서 확인하세요.")
                                 });
            }
        }
    }

    private void CreateSlots(Argument arg)
    {
        // Old slots are destroyed before the empty check, so a null or empty reward list leaves
        // the dialog without slots and with its title unchanged.
        Utility.DestroyChildAll(this._accessor.Slots);
        if (arg.Festival.DailyRewards == null || arg.Festival.DailyRewards.Length == 0)
        {
            return;
        }

        if (!string.IsNullOrEmpty(arg.Festival.ImageUrl))
        {
            // Every "%LANG%" in the URL is replaced with the current language key before loading.
            string url = arg.Festival.ImageUrl.Replace("%LANG%", LocalizationManager.GetLangKey());
            InnerBackground.Url = url;
        }

        int fullIndex = arg.Festival.DailyRewards.Length;
        // The day number i is 1-based and fullIndex is the last day. This lets GetSlotPosition and
        // the progress checks compare them directly.
        for (int i = 1; i <= fullIndex; ++i)
        {
            var rewards = arg.Festival.DailyRewards[i - 1];
            if (rewards.ConvertToUserElement)
            {
                // Goods flagged for conversion are passed through ConvertElementOrNot with the
                // element of the user's first given character.
                var userElement = G.Uc.GetFirstGivenCharacterElement();
                rewards.Rewards = rewards.Rewards.Select(g => g.ConvertElementOrNot(userElement)).ToArray();
            }

            GameObject slot = NGUITools.AddChild(this._accessor.Slots, this._accessor.SlotTemplate.gameObject);
            slot.transform.localPosition = GetSlotPosition(i, fullIndex);

            var accessor = slot.GetComponent<FestivalCustomVisitSlotAccessor>();
            accessor.DayLabel.text = Core.Utility.Nls.Format("{0}일차", i);
            // The stamp shows only for days strictly before Progress. A Progress of 0 or 1 shows
            // no earlier stamps.
            accessor.Stamp.gameObject.SetActive(i < arg.Progress);
            if (i == arg.Progress)
            {
                // The current day's stamp starts five times larger and transparent. It then eases
                // in cubically to normal scale and full alpha over a duration of 1.
                accessor.Stamp.transform.localScale = Vector3.one * 5;
                TweenUtility.TweenTo(accessor.Stamp.transform, "localScale", Vector3.one, 1,
                                     easeType: EaseType.EaseInCubic);
                accessor.Stamp.alpha = 0;
                TweenUtility.TweenTo(accessor.Stamp, "alpha", 1f, 1, easeType: EaseType.EaseInCubic);
                accessor.Stamp.gameObject.SetActive(true);
            }

            // Only the current day uses the second frame sprite.
            accessor.Frame.spriteName = i == arg.Progress ? "Event_Reward_Frame_02" : "Event_Reward_Frame_01";
            // The center slot (last day) gets a 180x204 frame with its product scaled to 1.4.
            // Every other day gets 140x154 with scale 0.8.
            if (i == fullIndex)
            {
                accessor.Frame.width = 180;
                accessor.Frame.height = 204;
                accessor.ProductSlot.transform.localScale = Vector3.one * 1.4f;
            }
            else
            {
                accessor.Frame.width = 140;
                accessor.Frame.height = 154;
                accessor.ProductSlot.transform.localScale = Vector3.one * 0.8f;
            }

            // A named icon takes priority over the goods. The icon is loaded from under "Event/"
            // and the product slot is hidden.
            if (!string.IsNullOrEmpty(rewards.IconName))
            {
                accessor.ProductSlot.gameObject.SetActive(false);
                accessor.IconImage.gameObject.SetActive(true);
                const string FestivalPath = "Event/";
                var path = FestivalPath + rewards.IconName;

                StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(accessor.IconImage, path, false));
            }
            else if (rewards.Rewards != null && rewards.Rewards.Length > 0)
            {
                accessor.ProductSlot.gameObject.SetActive(true);
                accessor.IconImage.gameObject.SetActive(false);
                // Only the first goods of a day is shown, even when the day grants several.
                accessor.ProductSlot.Goods = rewards.Rewards[0];
                accessor.ProductSlot.IconImage.MakePixelPerfect();
            }

            slot.SetActive(true);
        }

        this._accessor.TitleLabel.text = arg.Title;
    }

    /// <summary>
    /// Days 1 to totalDays-1 are spaced evenly around a full turn, starting at the top and moving
    /// clockwise. The ellipse is 240 wide and 200 tall in radius. With 7 days the step is 60
    /// degrees: day 1 sits at (0, 200) and day 2 at about (207.8, 100). The last day returns the
    /// origin before the division, so totalDays 1 never divides by zero.
    /// </summary>
    private static Vector2 GetSlotPosition(int day, int totalDays = 7)
    {
        if (day == totalDays)
        {
            return Vector2.zero;
        }

        float arc = Mathf.PI / (totalDays - 1) * (day - 1) * 2;
        const float distance = 200;
        return new Vector2(Mathf.Sin(arc) * distance * 1.2f, Mathf.Cos(arc) * distance);
    }

    /// <summary>이벤트창 닫기 버튼 핸들러.</summary>
    public void OnCloseButtonClick()
    {
        this.Hide(true);
    }

    public class Argument
    {
        public FestivalCustomVisit Festival;
        /// <summary>
        /// This is the current 1-based day, compared against each slot's day number.
        /// </summary>
        public byte Progress;
        public string Title;
        public string Description;
    }
}
