/*
 * Shows one page at a time from a page count by cloning PageTemplate into two reused objects: the
 * current page and a temporary page that is filled for the neighbouring index while a move is in
 * progress. SetPageSize and then SetPage must run before MoveToPage or drag input has any effect.
 * MoveToPage and a released drag both start a tween that Update advances each frame. When a tween
 * that ends at progress 1 finishes, the two objects swap roles and the index advances with
 * wrap-around; a tween that ends at 0 only hides the temporary page. OnPageShow fills a page
 * object for an index, OnPageChanging reports motion, and OnPageChanged reports a settled page.
 */
using System;
using System.Linq;
using Common.Logging;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// 인스펙터에서 설정한 PageTemplate을 PagePlaceholder 오브젝트에 자식으로 추가한 상태에서 다음 상태를 변경해준다. 
/// 1. 오브젝트의 Width, Height값 (UI 주의! 실은 WidgetSize를 변경해야한다)
/// 2. SetPageSize, OnPageShow, OnPageChanged 이벤트를 구독
/// 3. SetPage, OnMovePage 호출 
/// </summary>
public class PageControl : MonoBehaviour, IDragForwardTarget
{
	// 인스펙터에서 설정
	public GameObject PagePlaceholder;
    public GameObject PageTemplate;
    public bool Rotatable;
    public PageIndicatorControl PageIndicatorControl;
    /// <summary>
    /// Called for both the current and the temporary page object whenever one of them must display
    /// an index, so handlers should fill content from the index alone.
    /// </summary>
    public Action<int, GameObject> OnPageShow;
    public Action<int, GameObject> OnPageChanged;
    /// <summary>
    /// Receives the current index and a signed progress: positive while moving toward the next
    /// page, negative toward the previous one.
    /// </summary>
    public Action<int, float> OnPageChanging;
	public string TransitionSound;
	
	private int _pageSize;
	/// <summary>
	/// Distance a page slides for one page step, taken in Start from this object's UIWidget width
	/// or else from the UI manager width.
	/// </summary>
	private float _pageWidth;
    /// <summary>
    /// Non-null exactly while a tween runs; MoveToPage and OnPress refuse to start anything while
    /// it is set.
    /// </summary>
    private TweenVar _transitionVar;
	/// <summary>
	/// Page offset of the move in progress: +1 next, -1 previous, 0 none; MoveToPage stores its
	/// whole delta here, and it is added to the index when the tween completes.
	/// </summary>
	private int _transitionDirection;
	/// <summary>
	/// Horizontal drag accumulated since the press, or null when there is no press or the drag was
	/// refused at an edge.
	/// </summary>
	private float? _dragging;
	/// <summary>
	/// Decaying maximum of recent per-event drag distances; a value above 40 on release commits the
	/// move even under half a page.
	/// </summary>
	private float _dragMomentum;

	public int PageSize
	{
		get { return _pageSize; }	
	}

	/// <summary>
	/// -1 means no page has been set yet; input and MoveToPage are ignored or rejected in that
	/// state.
	/// </summary>
	private int _currentPageIndex = -1;
	public int CurrentPageIndex
	{
		get { return _currentPageIndex; }
	}

    private GameObject _currentPage;
    public GameObject CurrentPage
    {
        get { return _currentPage; }
    }

    /// <summary>
    /// Reused for whichever neighbour is being revealed and swapped with _currentPage after a
    /// completed move.
    /// </summary>
    private GameObject _temporaryPage;

    public bool IsInTransition
    {
        get { return _transitionVar != null; }
    }

    void IDragForwardTarget.OnDragForwarded(UIDragForwarder sender, Vector2 drag)
    {
        OnDrag(drag);
    }

    void IDragForwardTarget.OnPressForwarded(UIDragForwarder sender, bool pressed)
    {
        OnPress(pressed);
    }

	protected void Start()
	{
		// The template stays hidden because pages are clones of it, and each clone is activated
		// explicitly.
		PageTemplate.SetActive(false);
		var panel = GetComponent<UIWidget>();
		_pageWidth = (panel != null) ? panel.width : G.UiManager.Width;
	}

	protected void Update()
	{
        if (_transitionVar != null)
        {
            UpdateTransition();
        }
	}

    public void Clear()
    {
        // 기존에 표시되어 있는 것부터 모두 제거한다.
        Utility.DestroyChildAll(PagePlaceholder);
        // Dropping the tween stops Update from moving page objects that were just destroyed.
        _transitionVar = null;
        _currentPage = null;
        _temporaryPage = null;
        SetPageSize(0);
    }

	public void SetPageSize(int size)
	{
		_pageSize = size;
        // Resetting the index lets the next SetPage run even for the previously shown index.
        _currentPageIndex = -1;

        if (PageIndicatorControl != null)
        {
            PageIndicatorControl.SetSize(size);
        }
	}

	public void SetPage(int index)
	{
		// Returns without firing callbacks; RefreshCurrentPage exists to redraw the same index.
		if (_currentPageIndex == index)
		{
			return;
		}

		if (index < 0 || index >= _pageSize)
		{
			throw new IndexOutOfRangeException("Out of range: index:" + index);
		}

		_currentPageIndex = index;

        // 보여줄 페이지 활성화
        if (_currentPage == null)
        {
            _currentPage = NGUITools.AddChild(PagePlaceholder, PageTemplate);
        }
        _currentPage.SetActive(true);

        if (OnPageShow != null)
        {
            OnPageShow(_currentPageIndex, _currentPage);
        }
        if (PageIndicatorControl != null)
        {
            PageIndicatorControl.SetCurrent(_currentPageIndex);
        }
        if (OnPageChanged != null)
        {
            OnPageChanged(_currentPageIndex, _currentPage);
        }
	}

    /// <summary>
    /// 페이지를 delta만큼 이동한다. 이동이 실제로 일어나면 true, 일어나지 않으면 false 반환.
    /// </summary>
    /// <param name="delta"></param>
	public bool MoveToPage(int delta)
    {
        if (_currentPageIndex == -1)
        {
            throw new InvalidOperationException("SetPage should be called before MoveToPage.");
        }

        if (delta == 0)
        {
            return false;
        }

        // With Rotatable the index may leave the range here; PrepareTemporaryPage wraps it, so
        // with 5 pages, index 4 and delta 1 gives 5 and then 0.
        var moveIndex = _currentPageIndex + delta;
        if (!this.Rotatable)
        {
            if (moveIndex < 0 || moveIndex >= _pageSize)
            {
                return false;
            }
        }

        // A move requested during a transition is dropped and reported as false.
        if (_transitionVar != null)
        {
            return false;
        }

        PrepareTemporaryPage(moveIndex); 
        TransitionBetweenPage(delta);

        return true;
	}

	public void RefreshCurrentPage()
    {
        if (_currentPageIndex == -1)
            return;

        if (OnPageShow != null)
        {
            OnPageShow(_currentPageIndex, _currentPage);
        }
    }

    private void PrepareTemporaryPage(int pageIndex)
    {
        if (!this.Rotatable)
        {
            if (pageIndex < 0 || pageIndex >= _pageSize)
            {
                throw new IndexOutOfRangeException("Out of range: index:" + pageIndex);
            }
        }
        // Wraps offsets of up to one page count: with 5 pages, -1 becomes 4 and 5 becomes 0.
        pageIndex = (pageIndex + _pageSize) % _pageSize;

        // 비활성화되어 있는 다른 페이지 오브젝트를 찾고 없으면 만든다.
        if (_temporaryPage == null)
        {
            _temporaryPage = NGUITools.AddChild(PagePlaceholder, PageTemplate);
        }
        _temporaryPage.SetActive(true);

        if (OnPageShow != null)
        {
            OnPageShow(pageIndex, _temporaryPage);
        }
    }

    private void TransitionBetweenPage(int delta)
    {
        // Tween from 0 to 1 over 0.3 seconds; UpdateTransition turns its value into page
        // positions.
        _transitionVar = new TweenVar(0, 1, 0.3f, EaseType.EaseInCubic);
        _transitionDirection = delta;

        if (!string.IsNullOrEmpty(TransitionSound) && G.Config.Sound)
        {
            AudioController.Play(TransitionSound);
        }
    }

    private void UpdateTransition()
    {
        var progress = _transitionVar.Update(RealTime.deltaTime, true);

        RefreshPageLocation(_transitionDirection, progress);

        // 종료되었는지 체크
        if (_transitionVar.elapsed >= _transitionVar.duration)
        {
            _transitionVar = null;
            // Drag tweens end at either 0 or 1 and the timed tween ends at 1, so this separates a
            // committed move from a snap-back.
            if (progress >= 0.9f)
            {
                // 트랜지션이 완료되었을 경우.
                var temp = _currentPage;
                _currentPage = _temporaryPage;
                _temporaryPage = temp;
                _temporaryPage.SetActive(false);

                _currentPageIndex += _transitionDirection;
                // Wraps for rotation, for example 5 pages, index 0 and direction -1 gives -1 and
                // then 4.
                _currentPageIndex = (_currentPageIndex + _pageSize) % _pageSize;

                _transitionDirection = 0;

                if (PageIndicatorControl != null)
                {
                    PageIndicatorControl.SetCurrent(_currentPageIndex);
                }

                if (OnPageChanged != null)
                {
                    OnPageChanged(_currentPageIndex, _currentPage);
                }
            }
            else
            {
                // 원래 페이지로 되돌아가는 경우.
                _transitionDirection = 0;
                _temporaryPage.SetActive(false);
            }
        }
    }

    private void RefreshPageLocation(int direction, float t)
    {
        // The current page slides from 0 to -offset while the temporary page slides from +offset
        // to 0; with width 720, direction 1 and t 0.5 they sit at -360 and 360.
        var pageDeltaPosition = new Vector3(direction * _pageWidth, 0, 0);
        _currentPage.transform.localPosition = Vector3.Lerp(Vector3.zero, -pageDeltaPosition, t);
        if (_temporaryPage != null && _temporaryPage.activeSelf)
        {
            _temporaryPage.transform.localPosition = Vector3.Lerp(pageDeltaPosition, Vector3.zero, t);
        }

        if (OnPageChanging != null)
        {
            OnPageChanging(_currentPageIndex, direction > 0 ? t : -t);
        }
    }

    protected void OnDrag(Vector2 delta)
    {
        if (_currentPageIndex == -1)
        {
            return;
        }

		if (!_dragging.HasValue)
		{
            // 애니매이션 처리중이라도 시작점이 되는 x값을 구한다. 값이 null이면 무시한다.
		    return;
		}

        var dragX = _dragging.Value + delta.x;
        _dragging = dragX;        
		// A rightward drag reveals the previous page, which starts one width to the left.
		if (dragX > 0)
        {
			if (!Rotatable && _currentPageIndex <= 0)
            {
				// 왼쪽으로 이동이 불가능하면 무시한다.
				_dragging = null;
				return;
            }

            // The neighbour is prepared only when the drag direction changes, so crossing zero
            // refills the temporary page for the other side.
            if (_transitionDirection != -1)
            {
				_transitionDirection = -1;
                PrepareTemporaryPage(_currentPageIndex - 1);
            }
			// With direction -1 and positive t the current page follows the finger to +dragX.
			RefreshPageLocation(-1, (dragX / _pageWidth));	
		}
		else if (dragX < 0)
    	{
			if (!Rotatable && _currentPageIndex + 1 >= _pageSize)
            {
				// 오른쪽으로 이동이 불가능하면 무시한다.
				_dragging = null;
				return;
            }

            if (_transitionDirection != 1)
            {
                _transitionDirection = 1;
                PrepareTemporaryPage(_currentPageIndex + 1);
            }
			RefreshPageLocation(1, -(dragX / _pageWidth));	
		}
		
		// Momentum decays toward 0 at a rate of five times the frame time, but never drops below
		// the latest event's distance.
		_dragMomentum = Mathf.Max(Mathf.Lerp(_dragMomentum, 0, RealTime.deltaTime * 5), Mathf.Abs(delta.x));
	}

    protected void OnPress(bool pressed)
    {
        if (_currentPageIndex == -1)
        {
            return;
        }

        if (_transitionVar != null)
        {
            return;
        }

        // pressed 값에 따라 아래와 같은 사항을 처리합니다.
        // true(누르기 시작): 드래그 확인용 _dragging 변수와 트랜지션 방향 _transitionDirection의 초기값을 지정한다.
        // false(누르기 멈춤): 드래그 진행도에 따라 페이지 이동 또는 복귀 트랜지션을 시작한다.
        if (pressed)
        {
            // A drag counts only after a press starts it at 0; OnDrag ignores input while
            // _dragging is null.
            _dragging = 0;
            _transitionDirection = 0;
        }
        else
        {
            // Without a drag direction nothing moved, so release only clears the drag state.
            if (_dragging.HasValue && _transitionDirection != 0)
            {
                // For example, width 720 dragged to -400 gives progress about 0.56, above 0.5, so
                // the tween runs from 0.56 to 1 over about 0.22 seconds.
                var draggingProgress = Mathf.Abs(_dragging.Value / _pageWidth);
                if (_dragging.Value < 0)
                {
                    if (draggingProgress > 0.5f || _dragMomentum > 40)
                    {
                        // 왼쪽으로 이동해 다음 페이지로 이동하는 경우
                        _transitionVar = new TweenVar(draggingProgress, 1, (1.0f - draggingProgress) * 0.5f, EaseType.EaseOutCubic);
                        if (!string.IsNullOrEmpty(TransitionSound) && G.Config.Sound)
                        {
                            AudioController.Play(TransitionSound);
                        }
                    }
                    else
                    {
                        // The snap-back duration is proportional to how far the page was dragged,
                        // half a second for a full width.
                        _transitionVar = new TweenVar(draggingProgress, 0, draggingProgress * 0.5f, EaseType.EaseOutCubic);
                    }
                }
                else if (_dragging.Value > 0)
                {
                    if (draggingProgress > 0.5f || _dragMomentum > 40)
                    {
                        // 오른쪽으로 이동해 이전 페이지로 이동하는 경우
                        _transitionVar = new TweenVar(draggingProgress, 1, (1.0f - draggingProgress) * 0.5f, EaseType.EaseOutCubic);
                        if (!string.IsNullOrEmpty(TransitionSound) && G.Config.Sound)
                        {
                            AudioController.Play(TransitionSound);
                        }
                    }
                    else
                    {
                        _transitionVar = new TweenVar(draggingProgress, 0, draggingProgress * 0.5f, EaseType.EaseOutCubic);
                    }
                }
            }
            _dragging = null;
        }
    }
}
