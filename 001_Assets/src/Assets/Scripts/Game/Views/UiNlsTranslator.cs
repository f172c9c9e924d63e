/*
 * Translates the text of a sibling UILabel once, on Start or on an earlier Translate call; a label
 * that serves as a parent UIInput's label has that input's placeholder defaultText translated
 * instead.
 */
using Core;
using Core.Utility;
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[DisallowMultipleComponent]
public class UiNlsTranslator : MonoBehaviour
{
    private bool _translated;

    protected void Start()
    {
        Translate();
    }

    public void Translate()
    {
        if (_translated)
            return;

        var label = GetComponent<UILabel>();
        if (label != null)
        {
            var input = NGUITools.FindInParents<UIInput>(gameObject);
            if (input != null && input.label == label)
            {
                input.defaultText = TranslateString(input.defaultText);
            }
            else
            {
                label.text = TranslateString(label.text);
            }
        }

        _translated = true;
    }

    private string TranslateString(string str)
    {
        if (str.StartsWith("@"))
        {
            return Nls.Str(str);
        }

        // Other strings are looked up by the hash of their text with carriage returns removed;
        // text with no entry in the default table is returned unchanged.
        var hash = TranslationTable.GetKeyHash(str.Replace("\r", string.Empty));
        string translation;
        if (Nls.DefaultTranslationTable.Table.TryGetValue(hash, out translation))
        {
            return translation;
        }

        return str;
    }
}
