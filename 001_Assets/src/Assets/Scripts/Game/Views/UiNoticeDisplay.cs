/*
 * Plays queued notice popups one at a time. ShowNotice starts a coroutine that plays the list at
 * once, or, if a batch is already playing, adds it to a shared waiting list and polls every 0.5 s
 * until the display is free. ProcessShowNotice takes entries from the front, fills the form,
 * slides it in, holds, shrinks it away and resets it. The _showing flag is cleared once its list
 * is empty.
 */
using System.Collections;
using System.Collections.Generic;
using GameCommon;
using GameCommon.Data;
using Holoville.HOTween;
using UnityEngine;

public class UiNoticeDisplay : MonoBehaviour
{
    private UiNoticeDisplayAccessor _accessor;
    private bool _showing;
    private List<UiNoticeEntity> _waitingNotices;

    private ProductSlot SubTypeIconSlot
    {
        get 
        {
            var prefabInstnace = _accessor.NoticeForm_ProductSlotPrefab.GetComponent<PrefabInstance>();
            return prefabInstnace.GetInstance().GetComponent<ProductSlot>();
        }
    }

    protected void Awake()
    {
        _accessor = GetComponent<UiNoticeDisplayAccessor>();
        _waitingNotices = new List<UiNoticeEntity>();
    }

    public void ShowNotice(List<UiNoticeEntity> notices)
    {
        StartCoroutine(WaitAndShowNotice(notices));
    }

    /// <summary>
    /// Several waiters share _waitingNotices; the first to see _showing cleared drains it, so a
    /// later waiter finds it empty and shows nothing more.
    /// </summary>
    private IEnumerator WaitAndShowNotice(List<UiNoticeEntity> notices)
    {
        if (_showing)
        {
            _waitingNotices.AddRange(notices);
            while (_showing)
            {
                yield return new WaitForSeconds(0.5f);
            }
            if (_waitingNotices.Count > 0)
            {
                _showing = true;
                yield return StartCoroutine(ProcessShowNotice(_waitingNotices));
            }
        }
        else
        {
            _showing = true;
            yield return StartCoroutine(ProcessShowNotice(notices));
        }
    }

    private IEnumerator ProcessShowNotice(List<UiNoticeEntity> notices)
    {
        while (notices.Count > 0)
        {
            var noticeEntity = notices[0];
            // Entries are removed from the list passed in, so the caller's list, or the shared
            // waiting list, is emptied as notices play.
            notices.RemoveAt(0);

            _accessor.NoticeForm_Description.text = noticeEntity.Text;

            // 알림 아이콘 설정
            if (noticeEntity.Type == UiNoticeType.Mission || noticeEntity.Type == UiNoticeType.Reward)
            {
                // Only Mission and Reward have their own icon, named from the enum, e.g.
                // Notice_Icon_Reward; every other type uses the mission icon.
                _accessor.NoticeForm_TypeIcon.spriteName = string.Format("Notice_Icon_{0}", noticeEntity.Type);
            }
            else
            {
                _accessor.NoticeForm_TypeIcon.spriteName = string.Format("Notice_Icon_Mission");
            }

            // 알림 타입 설정
            switch (noticeEntity.Type)
            {
                // Types outside these four leave the label text from the previous notice.
                case UiNoticeType.Mission:
                    _accessor.NoticeForm_TypeLabel.text = Core.Utility.Nls.Str("미션");
                    break;
                case UiNoticeType.Reward:
                    _accessor.NoticeForm_TypeLabel.text = Core.Utility.Nls.Str("자원 획득");
                    break;
                case UiNoticeType.Post:
                    _accessor.NoticeForm_TypeLabel.text = Core.Utility.Nls.Str("우편");
                    break;
                case UiNoticeType.Friend:
                    _accessor.NoticeForm_TypeLabel.text = Core.Utility.Nls.Str("친구");
                    break;
            }

            float descriptionBaseX = -150;
            // For rewards, the goods icon is drawn above the frame and the description is shifted
            // right by 60% of the icon width; e.g. a 50-wide icon moves it from -150 to -120.
            if (noticeEntity.Type == UiNoticeType.Reward)
            {
                var goodsType = (GoodsType)noticeEntity.SubType;

                SubTypeIconSlot.IconImage.depth = _accessor.NoticeForm_Frame.depth + 1;
                SubTypeIconSlot.gameObject.SetActive(true);
                SubTypeIconSlot.Goods = new Goods(goodsType, 0, 0);
                SubTypeIconSlot.CountLabel.gameObject.SetActive(false);

                float subIconSize = SubTypeIconSlot.IconImage.width * 0.6f;
                _accessor.NoticeForm_Description.transform.SetLocalPositionX(descriptionBaseX + subIconSize);
            }
            else
            {
                SubTypeIconSlot.gameObject.SetActive(false);
                _accessor.NoticeForm_Description.transform.SetLocalPositionX(descriptionBaseX);
            }

            _accessor.NoticeForm.SetActive(true);
            // Slide in to y -125 over 0.3 s, then hold until 1.5 s have passed in total before
            // shrinking to zero scale over 0.3 s.
            _accessor.NoticeForm.transform.TweenTo("localPosition", new Vector3(0, -125, 0), 0.3f, true, 0, 1, LoopType.Restart, true, EaseType.EaseOutExpo);

            yield return new WaitForSeconds(1.5f);

            _accessor.NoticeForm.transform.TweenTo("localScale", new Vector3(0, 0, 0), 0.3f, false, 0, 1, LoopType.Restart, true, EaseType.EaseInExpo);

            yield return new WaitForSeconds(0.5f);

            // Restore scale and position and hide the form so the next notice starts from the same
            // layout.
            _accessor.NoticeForm.transform.localScale = new Vector3(1, 1, 1);
            _accessor.NoticeForm.transform.SetLocalPositionY(0);
            _accessor.NoticeForm.SetActive(false);
        }

        _showing = false;
    }
}
