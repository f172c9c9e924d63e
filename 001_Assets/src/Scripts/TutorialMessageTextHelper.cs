/*
 * Reveals label text one character per tick, where a tick passes once the accumulated real time
 * exceeds TextUpdateTime. Spaces, newlines and bracketed tags are appended together with the next
 * character, so they never cost a tick of their own. SkipArea is shown while the reveal runs, and
 * OnMessageSkip makes the next frame show the whole text.
 */
using System.Collections;
using System.Linq;

using UnityEngine;

public class TutorialMessageTextHelper : MonoBehaviour
{
    public GameObject SkipArea;
    public float TextUpdateTime;

    public void OnMessageSkip()
    {
        _skipTextSequence = true;
    }

    public IEnumerator TextSequentialShow(UILabel textLabel, string text)
    {
        SkipArea.SetActive(true);

        _skipTextSequence = false;
        _nextString = text;
        textLabel.text = string.Empty;
        float updateTime = 0f;
        int stringPosition = 0;
        // Progress is measured by the label's text length, so the label must hold only what this
        // loop appends.
        while (textLabel.text.Length < _nextString.Length)
        {
            if (_skipTextSequence)
            {
                // 強制表示
                textLabel.text = _nextString;
                break;
            }
            // Example: with TextUpdateTime 0.04 and frames of 1/60 s, the check first passes on
            // the fourth frame. Each pass resets the timer before that frame's delta is added, so
            // later characters arrive every third frame.
            if (updateTime > TextUpdateTime)
            {
                updateTime = 0f;
                bool checkCharacter = true;
                while (checkCharacter)
                {
                    checkCharacter = false;
                    // 무시할 문자라면 추가 후 체크를 횟수만큼 체크를 반복한다.
                    for (int i = stringPosition; i < _nextString.Length; ++i)
                    {
                        if (_skipChars.Any(skipChar => _nextString[stringPosition] == skipChar))
                        {
                            textLabel.text += _nextString[stringPosition++];
                            checkCharacter = true;
                        }
                    }
                    if (textLabel.text.Length >= _nextString.Length)
                    {
                        break;
                    }
                    // 이펙트 태그 체크 무시
                    if (_nextString[stringPosition] == '[')
                    {
                        // A tag is appended whole through its closing bracket, and the outer loop
                        // runs again to catch skip characters or another tag after it. A '['
                        // without a closing bracket is shown as an ordinary character.
                        for (int i = stringPosition + 1; i < _nextString.Length; ++i)
                        {
                            if (_nextString[i] == ']')
                            {
                                textLabel.text += _nextString.Substring(stringPosition, i - stringPosition + 1);
                                checkCharacter = true;
                                stringPosition = i + 1;
                                break;
                            }
                        }
                    }
                }
                if (textLabel.text.Length >= _nextString.Length)
                {
                    break;
                }
                // One visible character per tick, added after any skip characters and tags.
                textLabel.text += _nextString[stringPosition++];
            }
            updateTime += RealTime.deltaTime;
            yield return null;
        }

        SkipArea.SetActive(false);
    }

    private bool _skipTextSequence = false;
    private string _nextString;
    private readonly char[] _skipChars =
    {
        '\n',
        ' '
    };
}
