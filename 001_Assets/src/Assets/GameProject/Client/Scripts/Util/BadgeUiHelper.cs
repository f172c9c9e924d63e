/*
 * Turns a count into badge visibility and text; the badge is hidden for a count of zero or less,
 * or when showBadgeIfPossible is false.
 */
using UnityEngine;

public static class BadgeUiHelper
{
    public static void SetCount(GameObject badge, int count)
    {
        SetCount(badge, count, true);
    }

    public static void SetCount(GameObject badge, int count, bool showBadgeIfPossible)
    {
        if (count > 0 && showBadgeIfPossible)
        {
            badge.SetActive(true);
            // Counts of 100 or more show "99+"; the badge needs a child named "Label".
            badge.FindChildComponent<UILabel>("Label").text = count < 100 ? count.ToString() : "99+";
        }
        else
        {
            badge.SetActive(false);
        }
    }
}
