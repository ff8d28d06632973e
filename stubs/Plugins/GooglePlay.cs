// Stand-in for the Google Play services and Android utility plug-ins: sign-in never connects here.
using System;
using UnityEngine;

public class GooglePlayConnectionResult
{
    public bool IsSuccess { get; private set; }
}

public static class GooglePlayConnection
{
    // Never raised: there is no Google Play to sign in to.
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
}

public class GooglePlayManager
{
    public static GooglePlayManager Instance { get; } = new GooglePlayManager();

    // Never raised: no sign-in, so no token.
    public static event Action<string> ActionOAuthTokenLoaded;

    // No one is signed in.
    public string currentAccount { get { return string.Empty; } }
}

public static class AndroidNativeUtility
{
    // No store app to open: the address goes to the log.
    public static void OpenAppRatingPage(string url)
    {
        Debug.Log("Open rating page: " + url);
    }
}
