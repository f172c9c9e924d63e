/*
 * Search tab: showing it refreshes both the guild search frame and the request list frame.
 */
using UnityEngine;

using Core.Utility;


public class MainScene_Guild_Tab_GuildSearch : TabPage
{
    public MainScene_Guild_SearchFrame SearchFrame;
    public MainScene_Guild_RequestListFrame RequestFrame;

    public override void OnPageShow(object parameter)
    {
        SearchFrame.OnPageShow();
        RequestFrame.OnPageShow();
    }
    public override void OnPageHide(bool onDestroy) { }
}
