/*
 * Provides a development tab with two Facebook SDK actions, each of which does nothing unless
 * FB.IsLoggedIn is true. One shares a feed post with a fixed link, picture and placeholder texts;
 * the other sends an app request with a fixed message.
 */
using System;
using System.Security.Cryptography;
using Facebook.Unity;
using UnityEngine;

public class MainScene_Friend_Dev : TabPage
{
    public FriendDevTabPageAccessor Accessor;

    public override void OnPageLoad()
    {
    }

    public override void OnPageShow(object parameter)
    {
    }

    public void OnFacebookFeed()
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }
        Debug.Log("OnFacebookFeed");

        var link = new Uri("http://belvivia.example/");
        var picture = new Uri("http://images.example/feed_picture.jpg");

        // The first and last arguments are passed as empty strings.
        FB.FeedShare(
            string.Empty, link,
            "Belvivia", "Caption Place", "Description Place",
            picture, string.Empty);
    }

    public void OnFacebookRequest()
    {
        if (!FB.IsLoggedIn)
        {
            return;
        }
        Debug.Log("OnFacebookRequest");

        FB.AppRequest(
            "Play With Me!");
    }
}
