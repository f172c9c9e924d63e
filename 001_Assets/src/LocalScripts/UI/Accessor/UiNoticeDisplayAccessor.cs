/*
 * Holds six references, with NoticeForm_ProductSlotPrefab stored as a GameObject rather than a
 * ProductSlot; there is no logic.
 */
using System;
using UnityEngine;

[Serializable]
public class UiNoticeDisplayAccessor : MonoBehaviour
{
    public GameObject NoticeForm;
    public UILabel NoticeForm_Description;
    public UISprite NoticeForm_Frame;
    public GameObject NoticeForm_ProductSlotPrefab;
    public UISprite NoticeForm_TypeIcon;
    public UILabel NoticeForm_TypeLabel;
}
