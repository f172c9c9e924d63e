/*
 * Holds Inspector-assigned references to the count and name labels of a card book category entry.
 */
using UnityEngine;

public class CardBookCategoryTemplateAccessor : MonoBehaviour
{
    public UILabel CountLabel;
    public UILabel NameLabel;
}
