using UnityEngine;

public static class OpenUrlHelper
{
    // Opens the page in the Facebook app on a phone, and in the browser elsewhere.
    public static void OpenFacebookPage(string inName, string inId)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Application.OpenURL("fb://page/" + inId);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.OpenURL("fb://profile/" + inId);
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/" + inName);
        }
    }
}
