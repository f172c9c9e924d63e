/*
 * Base behaviour for pages shown by a PageNavigator found on Controller, with overridable
 * lifecycle hooks and forwarding of navigation requests to that navigator. Each forwarding method
 * acts only when the navigator's current page is this instance, so calls from a page that is not
 * on display are ignored. GoBack and GoTo also return early while G.IsChannelBusy is true, but
 * ReplaceTo does not check it.
 */
using System;
using UnityEngine;

/// <summary>
/// 页面基
/// </summary>
public class PageItem : MonoBehaviour
{
	/// <summary>
	/// Must be set before Active or any navigation method is used, since each of them reads the
	/// PageNavigator from it.
	/// </summary>
	[HideInInspector]
	public GameObject Controller;
	
	/// <summary>
	/// 当前页是不是实在显示状态
	/// </summary>
	public bool Active
	{
		get
		{
			var navigator = Controller.GetComponent<PageNavigator>();
			return navigator.CurrentPageItem == this;
		}
	}
	
	public virtual string Title { get { return string.Empty; } }
	public virtual string BGM { get { return string.Empty; } }
	
	/// <summary>
	/// 页面第一次加载调用
	/// </summary>
	public virtual void OnPageLoad()
	{
	}
	
	/// <summary>
	/// 切页开始
	/// - forward: 向前切页跳为false，向后切页跳为true
	/// </summary>
	public virtual void OnPageShow(object parameter, bool forward)
	{
	}
	
	/// <summary>
	/// 切页完成
	/// </summary>
	public virtual void OnPageShowDone()
	{
	}
	
	/// <summary>
	/// 被切出场景或该页面被销毁
	/// - onDestroy: 页面被销毁则为true
	/// </summary>
	public virtual void OnPageHide(bool onDestroy)
	{
	}
	
	/// <summary>
	/// 外部触发Back，当前页响应
	/// </summary>
	public virtual void OnBackRequested(ref bool canceled)
	{
	}
	
	/// <summary>
	/// 回到上层页面
	/// </summary>
	public void GoBack()
	{
		if (G.IsChannelBusy) return;
		
		var navigator = Controller.GetComponent<PageNavigator>();
		if (navigator.CurrentPageItem == this)
		{
			navigator.GoBack();
		}
	}
	
	/// <summary>
	/// 跳转页面
	/// </summary>
	public void GoTo(string pageName, object parameter = null)
	{
		GoTo(pageName, parameter, null);
	}
	
	public void GoToWithButtonZoom(string pageName, object parameter = null)
	{
		// Zooms from the centre of the current UI button, or from the origin when that position is
		// null; the cast to Vector2 drops z.
		PageNavigator.PageTransition transition = new PageNavigator.PageTransition()
		{
			Type = PageNavigator.PageTransition.TransitionType.Zoom,
			Parameter = (Vector2)(G.UiManager.GetUiCurrentButtonCenterPos() ?? Vector3.zero)
		};
		GoTo(pageName, parameter, transition);
	}

	public void GoTo(string pageName, object parameter, PageNavigator.PageTransition transition)
	{
		if (G.IsChannelBusy) return;
		
		var navigator = Controller.GetComponent<PageNavigator>();
		if (navigator.CurrentPageItem == this)
		{
			navigator.GoTo(pageName, parameter, transition);
		}
	}
	
	/// <summary>
	/// 替换当前页面
	/// </summary>
	public void ReplaceTo(string pageName, object parameter = null)
	{
		ReplaceTo(pageName, parameter, null);

	}
	public void ReplaceTo(string pageName, object parameter, PageNavigator.PageTransition transition)
	{
		var navigator = Controller.GetComponent<PageNavigator>();
		if (navigator.CurrentPageItem == this)
		{
			navigator.ReplaceTo(pageName, parameter, transition);
		}
	}


}
