/*
 * Provides the pieces that tutorial sequences chain together as coroutines: a veil that darkens
 * the screen with one or two holes, a pointing indicator, a message box with an OK button, a
 * compliment splash, and waits on buttons, dialogs, pages and object states. The instance stores
 * itself in a static field on Awake. Init activates its parts before a sequence runs, and Release
 * hides them and waits out any veil fade. Most waits poll a field or Unity state once per frame,
 * and button callbacks set those fields. The rect helpers turn widgets and colliders into the
 * toolkit's local coordinates, which the veil and indicator use.
 */
using System;
using System.Collections;
using System.Linq;

using GameCommon;

using UnityEngine;

using Common.Logging;


public class TutorialToolkit : MonoBehaviour
{
    static readonly ILog _logger = LogManager.GetLogger("Tutorial");

    /// <summary>
    /// Fade times in seconds passed to the veil. Every StartVeil overload and StartVeilBlack fade
    /// in over 0.7, FadeOutVeil fades out over 0.3, and HideVeil passes 0 instead.
    /// </summary>
    const float FadeInVeilDuration = 0.7f;
    const float FadeOutVeilDuration = 0.3f;

    public TutorialVeil Veil;
    public TutorialMessage Message;
    public TutorialCompliment Compliment;

    public TutorialIndicator Indicator;

    /// <summary>
    /// Counts OK clicks from OnOkButtonClick. WaitForOkButtonClick zeroes it when it starts and
    /// when it finishes, so only clicks made during a wait count.
    /// </summary>
    int _buttonClickCount;
    /// <summary>
    /// Polled by WaitForMessageEnd, which clears it on entry and again as soon as it sees it set.
    /// </summary>
    bool _isMessageEnd;
    /// <summary>
    /// Set by the one-shot handler that WaitForTargetButtonClicked adds to the button, and cleared
    /// each time a new wait starts.
    /// </summary>
    bool _isButtonClicked;

    /// <summary>
    /// Holds the most recently awakened instance; each Awake overwrites it, so with two toolkits
    /// the later one wins.
    /// </summary>
    static TutorialToolkit _toolkit;

    public static TutorialToolkit Toolkit { get { return _toolkit; } }

    protected void Awake()
    {
        _toolkit = this;
    }

    protected void OnDestory()
    {
        _toolkit = null;
    }

    #region Releasing Logic

    /// <summary>
    /// Must run before a sequence uses the veil or indicator, because Release deactivates the veil
    /// object.
    /// </summary>
    public void Init()
    {
        gameObject.SetActive(true);
        Veil.gameObject.SetActive(true);
        Indicator.gameObject.SetActive(true);

        Compliment.Great.ignoreTimeScale = true;

        Veil.Init ();
    }

    /// <summary>
    /// Tears down in this order: veil object off, indicator stopped, message off, veil hidden with
    /// zero duration. It then waits while Veil.Fading is still true, so callers resume only once no
    /// fade is in progress.
    /// </summary>
    public IEnumerator Release()
    {
        Veil.gameObject.SetActive(false);
        HideIndicator();
        HideMessage();
        HideVeil();

        // if TutorialToolkit is being used to fading out, wait for it.
        yield return StartCoroutine(WaitForVeilFadeEnd());
    }

    #endregion

    #region Message Control

    /// <summary>
    /// Ends on the first frame the click count is positive. Clicks made before the call are
    /// discarded by the reset, so the button must be pressed after the wait starts. Two fast clicks
    /// during a wait end it once and zero the count, so the next wait needs a fresh click.
    /// </summary>
    public IEnumerator WaitForOkButtonClick()
    {
        _logger.Info("WaitForOkButtonClick");

        _buttonClickCount = 0;
        while (true)
        {
            if (_buttonClickCount > 0)
            {
                _buttonClickCount = 0;
                HideIndicator();
                break;
            }
            yield return null;
        }
    }

    #endregion

    #region GameObject Control

    /// <summary>
    /// Polls the object's own activeSelf, not activeInHierarchy, so an object switched on under an
    /// inactive parent still ends the wait. If the state already matches, it returns on the first
    /// frame.
    /// </summary>
    public IEnumerator WaitForActiveState(GameObject go, bool state)
    {
        _logger.InfoFormat("WaitForActiveState(go={0}, state={1})", go.name, state);

        while (true)
        {
            if(go.activeSelf == state)
            {
                break;
            }
            yield return null;
        }
    }


    /// <summary>
    /// Waits until G.UiManager reports at least one modal, then adds 0.2 s. WaitForSeconds runs on
    /// scaled time, so that delay does not pass while Time.timeScale is 0.
    /// </summary>
    public IEnumerator WaitForModalDialogShow()
    {
        _logger.InfoFormat("WaitForModalDialogShow()");

        while(G.UiManager.GetModalCount() == 0)
        {
            yield return null;
        }

        // 다이얼로그 뜬 직후 약간 딜레이 줌, 예) RateMe 닫히는 것 때문에 딜레이 조금 줌
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Keeps polling while any modal is open. With the flag set and exactly one modal left, it
    /// returns if that modal is a NormalRegionDialog. With a region dialog and another dialog both
    /// open, it keeps waiting until the other one closes.
    /// </summary>
    public IEnumerator WaitForAllModalDialogClose(bool ignoreNormalRegionDialog = true)
    {
        _logger.InfoFormat("WaitForAllModalDialogClose()");

        while (G.UiManager.GetModalCount() > 0)
        {
            // stage dialog 열려있는 것을 무시하는 옵션
            if (ignoreNormalRegionDialog && G.UiManager.GetModalCount() == 1)
            {
                var modalHandle = G.UiManager.GetLastModalHandle();
                if (modalHandle.Dialog is NormalRegionDialog)
                { 
                    break;
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Runs two phases in order: it waits for the tutorial-suppression flag to clear, then waits
    /// for the modals to close while tolerating one open NormalRegionDialog.
    /// </summary>
    public IEnumerator WaitForTutorialReadyToContinue()
    {
        // tutorial suppress 가 끝나지만, tutorial은 진행
        while (G.MainContext.TutorialSuppressed)
        {
            yield return null;
        }

        yield return StartCoroutine(WaitForAllModalDialogClose(true));
    }

    #endregion

    #region Click Control

    /// <summary>
    /// Uses the button's own object as the set of widgets to lift above the veil.
    /// </summary>
    public IEnumerator WaitForTargetButtonClicked(UIButton button)
    {
        yield return StartCoroutine(WaitForTargetButtonClicked(button, button.gameObject));
    }

    /// <summary>
    /// Appends a one-shot click handler and lifts every widget under depthTarget above the veil,
    /// inactive ones included. It then polls until the click flag is set or depthTarget is
    /// destroyed or inactive in the hierarchy. Finally it restores the depths if both objects still
    /// exist.
    /// </summary>
    public IEnumerator WaitForTargetButtonClicked(UIButton button, GameObject depthTarget)
    {
        _logger.InfoFormat("WaitForTargetButtonClicked(button={0})", button.gameObject.name);

        _isButtonClicked = false;

        var onClick = new EventDelegate(() =>
        {
            _isButtonClicked = true;
            // Removes the last onClick entry, which is this handler only while nothing else was
            // appended after it.
            button.onClick.RemoveAt(button.onClick.Count - 1);
        });
        button.onClick.Add(onClick);

        // depth 를 올려서 veil 에 의해 가려지지 않도록 함
        var saveDepths = new System.Collections.Generic.List<int>();
        var targetWidgets = depthTarget.GetComponentsInChildren<UIWidget>(true);
        foreach (var widget in targetWidgets)
        {
            saveDepths.Add(widget.depth);
            // A widget at depth 5 becomes 1000005; its old value is stored by position in
            // saveDepths for the restore.
            widget.depth += 1000000;
        }

        while (true)
        {
            if (_isButtonClicked)
            {
                break;
            }

            // Unity's == null also reports a destroyed object, so deleting the target ends the
            // wait instead of leaving it spinning.
            if (depthTarget == null || depthTarget.gameObject.activeInHierarchy == false)
            {
                break;
            }

            yield return null;
        }

        // Gameobject 가 삭제되는 경우도 있다. 
        if (button != null && depthTarget != null)
        {
            // depth 원상복귀
            int depthIndex = 0;
            // Restores by index, so it relies on GetComponentsInChildren returning the same
            // widgets in the same order as when they were saved.
            foreach (var widget in depthTarget.GetComponentsInChildren<UIWidget>(true))
            {
                widget.depth = saveDepths[depthIndex++];
            }
        }
    }

    #endregion

    #region Message Control

    /// <summary>
    /// Because the flag is cleared on entry, only a set that happens during the wait ends it.
    /// </summary>
    public IEnumerator WaitForMessageEnd()
    {
        _logger.InfoFormat("WaitForMessageEnd()");

        _isMessageEnd = false;
        while(true)
        {
            if(_isMessageEnd)
            {
                _isMessageEnd = false;
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// For ButtonClicked event
    /// </summary>
    public void OnOkButtonClick()
    {
        _buttonClickCount++;
    }

    #endregion

    #region 기타

    /// <summary>
    /// Play indicator for target gameObject. 
    /// </summary>
    /// <param name="type">flip Arrow or not</param>
    public void PlayIndicator(GameObject target, UIPanel panel, TutorialIndicator.Type type, Vector3? offset = null)
    {
        // Unlike ShowIndicator, this leaves the panel alpha untouched and does no fade-in; the
        // target and panel go straight to the indicator's Play.
        Indicator.gameObject.SetActive(true);
        Indicator.Play(target, panel, type, offset);
    }

    public IEnumerator ProcessShowTalkBox(int talkSequenceId)
    {
        // Blocks until the talk box opened for this sequence id reports that it has hidden.
        var talkBox = TalkBox.ShowTalkBox(talkSequenceId);
        yield return StartCoroutine(talkBox.WaitForHide());
    }

    #endregion Message Control

    #region Help Text control

    /// <summary>
    /// When tutor wants to direct user's attention to somewhere, it is used. Start this in the packaged sequence.
    /// </summary>
    public IEnumerator StartMessage(Vector2 messagePosition, string text, bool buttonVisible = true)
    {
        // Deactivating first makes Unity run the message's disable and enable callbacks, even if
        // the message was already showing.
        Message.gameObject.SetActive(false);
        Message.gameObject.SetActive(true);

        // The OK button starts switched off while Show runs. When buttonVisible is true the
        // coroutine then blocks until an OK click; when false it returns as soon as Show finishes.
        Message.Button.gameObject.SetActive(false);
        yield return StartCoroutine(Message.Show(messagePosition, text, buttonVisible));

        if (buttonVisible)
        {
            yield return StartCoroutine(WaitForOkButtonClick());
        }
    }

    public IEnumerator MessageNext(string text, bool buttonVisible = true)
    {
        // Reuses the message's current local position, so this continues a message placed by
        // StartMessage instead of moving it.
        Message.Button.gameObject.SetActive(false);
        yield return StartCoroutine(Message.Show(Message.transform.localPosition, text, buttonVisible));

        if (buttonVisible)
        {
            yield return StartCoroutine(WaitForOkButtonClick());
        }
    }


    #endregion

    #region Hole Manager

    /// <summary>
    /// Turn on screen veil with hole
    /// </summary>
    /// <param name="indicatorVisible">show indicator if true</param>
    public IEnumerator StartVeil(GameObject anchor, TutorialVeil.HoleType type, float scale = 1.0f, TutorialIndicator.Type indicatorType = TutorialIndicator.Type.Upper, bool indicatorVisible = false, Action completeAction = null)
    {
        // Builds the hole from GetWidgetScaledRect. For example, scale 1.2 on a 100x50 widget
        // gives a 120x60 hole around the rounded center.
        yield return StartCoroutine(StartVeil(GetWidgetScaledRect(anchor, scale), type, indicatorType, indicatorVisible, completeAction));
    }

    public IEnumerator StartVeil(Rect rect, TutorialVeil.HoleType type, TutorialIndicator.Type indicatorType = TutorialIndicator.Type.Upper, bool indicatorVisible = false, Action completeAction = null)
    {
        _logger.Info("StartVeil");

        // The indicator appears only after Veil.Fading turns false, and it points at the rect's
        // center.
        Veil.Show(rect, type, FadeInVeilDuration, completeAction);
        yield return StartCoroutine(WaitForVeilFadeEnd());

        if(indicatorVisible)
        {
            ShowIndicator(rect.center, indicatorType);
        }
    }

    public IEnumerator StartVeil(GameObject anchor, TutorialVeil.HoleType type, GameObject anchor2, TutorialVeil.HoleType type2, TutorialIndicator.Type indicatorType = TutorialIndicator.Type.Upper, bool indicatorVisible = false, Action completeAction = null)
    {
        // Both holes use the unscaled GetWidgetRect. If the indicator is shown, it points at the
        // first anchor only.
        yield return StartCoroutine(StartVeil(GetWidgetRect(anchor), type, GetWidgetRect(anchor2), type2, indicatorType, indicatorVisible, completeAction));
    }

    public IEnumerator StartVeil(Rect rect, TutorialVeil.HoleType type, Rect rect2, TutorialVeil.HoleType type2, TutorialIndicator.Type indicatorType = TutorialIndicator.Type.Upper, bool indicatorVisible = false, Action completeAction = null)
    {
        _logger.Info("StartVeil");

        Veil.Show(rect, type, rect2, type2, FadeInVeilDuration, completeAction);
        yield return StartCoroutine(WaitForVeilFadeEnd());

        if (indicatorVisible)
        {
            ShowIndicator(rect.center, indicatorType);
        }
    }

    public IEnumerator StartVeil_Button(GameObject anchor, TutorialVeil.HoleType type, TutorialIndicator.Type indicatorType = TutorialIndicator.Type.Upper, 
        Action completeAction = null)
    {
        // The anchor must carry a UIButton, because the click wait reads it from the anchor. The
        // steps are: veil with indicator, wait for the click, stop the indicator, then fade the
        // veil out over 0.3 s before returning.
        Rect rect = GetWidgetRect(anchor);

        yield return StartCoroutine(StartVeil(rect, type, indicatorType, true, completeAction));

        ShowIndicator(rect.center, indicatorType);
        
        yield return StartCoroutine(WaitForTargetButtonClicked(anchor.GetComponent<UIButton>()));

        HideIndicator();
        yield return StartCoroutine(FadeOutVeil());
    }

    public IEnumerator StartVeilBlack()
    {
        // Fades in a full veil with no hole.
        Veil.Show(FadeInVeilDuration);
        yield return StartCoroutine(WaitForVeilFadeEnd());
    }

    public void HideVeil()
    {
        // Zero duration hides the veil at once, and nothing here waits for it.
        Veil.Hide(0.0f);
    }

    public IEnumerator FadeOutVeil()
    {
        // Starts a 0.3 s hide, then polls exactly like WaitForVeilFadeEnd.
        Veil.Hide(FadeOutVeilDuration);
        while (true)
        {
            if (!Veil.Fading)
            {
                break;
            }
            yield return null;
        }
    }

    public IEnumerator WaitForVeilFadeEnd()
    {
        while (true)
        {
            if (!Veil.Fading)
            {
                break;
            }
            yield return null;
        }
    }

    #endregion

    #region Compliment related

    public void SplashCompliment()
    {
        // HOTween.Kill is lazy, 이미 붙어 있는 트윈 떼어 내기
        var alphaTweeners = Holoville.HOTween.HOTween.GetTweenersByTarget(Compliment.GetComponent<UIPanel>(), false);
        foreach (var tween in alphaTweeners)
        {
            tween.Kill();
        }

        // Alpha is reset to 1 so a splash that was cut off mid-fade starts fully visible again.
        Compliment.GetComponent<UIPanel>().alpha = 1.0f;

        Compliment.gameObject.SetActive(true);
        Compliment.Play(new Vector2(0,100));
        TweenUtility.TweenTo(Compliment.GetComponent<UIPanel>(), "alpha", 0.0f, 0.5f, false
                             ,delay:2, onComplete: () => Compliment.gameObject.SetActive(false));
    }

    #endregion Compliment related

    #region Indicator related

    public void ShowIndicator(GameObject go, TutorialIndicator.Type type = TutorialIndicator.Type.Upper )
    {
        var rect = GetWidgetRect(go);

        // Stops any running indicator before replaying it at the center of the object's rect.
        HideIndicator();
        ShowIndicator(rect.center, type);    
    }
    
    public void ShowIndicator(Vector2 position, TutorialIndicator.Type type = TutorialIndicator.Type.Upper)
    {
        // 다른 셀의 패널이 타이머에서 늦게 꺼지는 경우 indicator 가 보이지 않을 수도 있음, 때문에 alpha 0.01 로 해서 잠깐 보이게 만드므로 보여질수 있도록 한다.
        Indicator.GetComponent<UIPanel>().alpha = 0.01f;

        Indicator.gameObject.SetActive(true);
        Indicator.Play(position, type);

        // The alpha rises from the 0.01 set above to 1 over 1 s.
        TweenUtility.TweenTo(Indicator.GetComponent<UIPanel>(), "alpha",1.0f, 1.0f);
    }

    public void HideIndicator()
    {
        // This only calls Stop and leaves the indicator object active; ShowIndicator and
        // PlayIndicator activate it anyway before playing.
        Indicator.Stop();
    }

    public void HideMessage()
    {
        Message.gameObject.SetActive(false);
    }

    #endregion Indicator related

    public IEnumerator ShowBackButtonGuide(string currentPageName)
    {
        // Release clears the veil, indicator and message first. LockPage is then called with an
        // empty name.
        yield return StartCoroutine(Release());

        G.ActivePageNavigator.LockPage(string.Empty);
        var topBar = G.ActivePageNavigator.GetComponent<TopBarAccessor>();

        PlayIndicator(topBar.NavBar_BackButton.gameObject, topBar.GetComponent<UIPanel>(), TutorialIndicator.Type.Bottom);

        // Ends as soon as CurrentPageName differs from the given name, whatever page was opened.
        while (G.ActivePageNavigator.CurrentPageName == currentPageName)
        {
            yield return null;
        }
    }

    public IEnumerator AlwaysHideObject(GameObject go)
    {
        // Keeps go inactive every frame, even if other code reactivates it, until ShowObject sets
        // its bound flag to true. The loop then ends without reactivating go, so the caller must
        // activate it.
        Utility.SetBoundParameter(go, false);
        while(true)
        {
            if(Utility.GetBoundParameter<bool>(go))
            {
                break;
            }

            go.SetActive(false);
            yield return null;
        }
    }

    public void ShowObject(GameObject go)
    {
        Utility.SetBoundParameter(go, true);
    }

    #region Convert Postion and Rect About UI and World.

    public Vector3 GetTutorialPositon(GameObject go, float x = 0, float y = 0)
    {
        // Returns go's toolkit-local position shifted by x and y. For example, an object at local
        // (100, 50) with y 30 gives (100, 80).
        return TranslatePositionToLocalPosition(go) + new Vector3(x, y, 0.0f);
    }
    
    /// <summary>
    /// Get Size of GameObject which has UIWidget(UITexture, UIButton), BoxCollider(3D), BoxCollider2D, UISprite(GameObject Child).
    /// </summary>
    /// <returns>Return size of GameObject as Vector2.<returns>
    /// <param name="go">Check GameObject's Component and Get size.</param>
    public Vector2 GetTutorialSize(GameObject go)
    {
        // Checks components in this order: UIWidget, BoxCollider, BoxCollider2D, then a UISprite
        // on go or a child; the first one found wins. A BoxCollider's 3D size becomes a Vector2 by
        // dropping z. Sizes are in the component's own units, not toolkit space. Precondition: go
        // has one of these components.
        if(go.GetComponent<UIWidget>() != null)
        {
            return new Vector2(go.GetComponent<UIWidget>().width, go.GetComponent<UIWidget>().height);
        }

        if(go.GetComponent<BoxCollider>() != null)
        {
            return go.GetComponent<BoxCollider>().size;
        }

        if(go.GetComponent<BoxCollider2D>() != null)
        {
            return go.GetComponent<BoxCollider2D>().size;
        }

        return new Vector2(go.GetComponentInChildren<UISprite>().width, go.GetComponentInChildren<UISprite>().height);
    }

    /// <summary>
    /// Translate GameObject position about view of Tutorial.
    /// </summary>
    /// <returns>Translated position Vector3. Coordinate of tutorial world.</returns>
    /// <param name="go">Translated GameObject</param>
    public Vector3 TranslatePositionToLocalPosition(GameObject go)
    {
        // Maps go's world position into this toolkit's local space, the same space GetWidgetRect
        // returns.
        return gameObject.transform.worldToLocalMatrix.MultiplyPoint3x4(go.transform.position);
    }
    /// <summary>
    /// Translate GameObject position with offset about view of Tutorial.
    /// </summary>
    /// <returns>Translated position Vector3. Coordinate of tutorial world.</returns>
    /// <param name="go">Translated GameObject</param>
    /// <param name="offset">World position offset, -1 to 1.</param>
    public Vector3 TranslatePositionToLocalPosition(GameObject go, Vector3 offset)
    {
        // The offset is a point in go's local space. It goes to world space through go's matrix
        // and then into toolkit space, so it scales and rotates with go.
        Matrix4x4 unitBase = gameObject.transform.worldToLocalMatrix; //Assume that Matrix of Tutorial always move with bg.
        return unitBase.MultiplyPoint3x4(go.transform.localToWorldMatrix.MultiplyPoint3x4(offset));
    }

    /// <summary>
    /// Get Rect of Button or UITexture or BoxCollider and BoxCollider2D.
    /// </summary>
    /// <returns> Return Rect of GameObject.<</returns>
    /// <param name="go">Target Object.</param>
    /// <remarks>Returns a rect which starts from center with flattened size calculated from borders of the GameObject. If you want precise value, use GetwidgetScaledRect().</remarks>>
    public Rect GetWidgetRect(GameObject go)
    {
        // Returns a toolkit-local rect spanned by two opposite corners: for a UIWidget the first
        // and third of worldCorners, and for colliders the local min (center - size/2) and max
        // (center + size/2). Width and height are the difference between the two corners. For
        // example, a BoxCollider with center (0,0) and size (100,40) under identity transforms
        // gives Rect(-50,-20,100,40).
        Vector2 wourldPosCenter,wourldPostLeftBottom;
        if (go.GetComponent<UIWidget> () != null) {
			UIWidget widget = go.GetComponent<UIWidget> ();
			Vector3[] corners = widget.worldCorners;
			wourldPosCenter = gameObject.transform.worldToLocalMatrix.MultiplyPoint3x4 (corners [0]);
			wourldPostLeftBottom = gameObject.transform.worldToLocalMatrix.MultiplyPoint3x4 (corners [2]);
		} else if (go.GetComponent<BoxCollider> () != null) {
			BoxCollider boxCollider = go.GetComponent<BoxCollider> ();
			Vector2 boxCenterLeftBottom = new Vector2 (boxCollider.center.x - (boxCollider.size.x * 0.5f), boxCollider.center.y - (boxCollider.size.y * 0.5f));
			Vector2 boxCenterRightUp = new Vector2 (boxCollider.center.x + (boxCollider.size.x * 0.5f), boxCollider.center.y + (boxCollider.size.y * 0.5f));

			wourldPosCenter = gameObject.transform.worldToLocalMatrix.MultiplyPoint3x4 (go.transform.localToWorldMatrix.MultiplyPoint3x4 (boxCenterLeftBottom));
			wourldPostLeftBottom = gameObject.transform.worldToLocalMatrix.MultiplyPoint3x4 (go.transform.localToWorldMatrix.MultiplyPoint3x4 (boxCenterRightUp));
		} else if (go.GetComponent<BoxCollider2D> () != null) {
			BoxCollider2D boxCollider = go.GetComponent<BoxCollider2D> ();
			Vector2 boxCenterLeftBottom = new Vector2 (boxCollider.offset.x - (boxCollider.size.x * 0.5f), boxCollider.offset.y - (boxCollider.size.y * 0.5f));
			Vector2 boxCenterRightUp = new Vector2 (boxCollider.offset.x + (boxCollider.size.x * 0.5f), boxCollider.offset.y + (boxCollider.size.y * 0.5f));

			wourldPosCenter = gameObject.transform.worldToLocalMatrix.MultiplyPoint3x4 (go.transform.localToWorldMatrix.MultiplyPoint3x4 (boxCenterLeftBottom));
			wourldPostLeftBottom = gameObject.transform.worldToLocalMatrix.MultiplyPoint3x4 (go.transform.localToWorldMatrix.MultiplyPoint3x4 (boxCenterRightUp));
		} else {
			// Otherwise it looks for a UISprite on go or its children and recurses on that
			// sprite's object, which then takes the UIWidget branch. With no sprite found, it logs
			// a warning and returns an empty rect whose center is (0,0).
			UISprite sp = go.GetComponentInChildren<UISprite> ();
			if (sp != null) {
				return GetWidgetRect (sp.gameObject);
			} else {
				G.Logger.WarnFormat ("Cannot find right object for calculating rect: {0}", go.name);
				return new Rect ();
			}
		}

        return new Rect(wourldPosCenter.x, wourldPosCenter.y, wourldPostLeftBottom.x - wourldPosCenter.x, wourldPostLeftBottom.y - wourldPosCenter.y);
    }

    /// <summary>
    /// Get Scaled Rect of Button or UITexture or BoxCollider and BoxCollider2D.
    /// </summary>
    /// <returns> Return Rect of GameObject.<</returns>
    /// <param name="go">Target Object.</param>
    /// <param name="scale">Scale factor. </param>
    public Rect GetWidgetScaledRect(GameObject go, float scale)
    {
        // Rounds the center to whole units and rounds each scaled size up to an even number, so
        // the half-sizes are whole and the edges land on whole coordinates. For example, center
        // (10.4, 20.6), size (33, 50) and scale 1 give center (10, 21), width ceil(16.5)*2 = 34
        // and height 50, so the result is Rect(-7, -4, 34, 50).
        Rect originRect = GetWidgetRect(go);
        
        Vector2 center = originRect.center;
        center.x = Mathf.Round(center.x);
        center.y = Mathf.Round(center.y);
        
        var size = originRect.size;
        size.x = Mathf.Ceil(size.x * scale * 0.5f) * 2.0f;
        size.y = Mathf.Ceil(size.y * scale * 0.5f) * 2.0f;

        return new Rect(center.x - size.x * 0.5f, center.y - size.y * 0.5f, size.x, size.y);
    }

    /// <summary>
    /// 로컬 위치를 사용하지 않는 컴포넌트를 위해 만들어진것입니다. 특별한 이유가 없으면 GetWidgetRect를 쓰는 것을 권장합니다.
    /// </summary>
    /// <returns>GameObject의 중심점</returns>
    /// <param name="go">GameObject</param>
    /// <remarks>
    /// 참고 : GetWidgetRect(go).center.
    /// </remarks>>
    public Vector3 GetWidgetCenter(GameObject go)
    {
        // The Vector2 center converts implicitly to a Vector3 with z 0.
        return GetWidgetRect(go).center;
    }

    #endregion Convert Postion and Rect About UI and World.
}
