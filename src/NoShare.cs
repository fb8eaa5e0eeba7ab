/*
 * Shares text, optionally with a screenshot, through an Android Java bridge class, from a
 * persistent singleton. Share starts a coroutine that waits for the end of the frame so the
 * rendered image can be read back. The screenshot is saved as a PNG under the persistent data
 * path, and then the bridge is asked to share the subject together with the message and URL.
 */
using System.Collections;
using UnityEngine;
using Prime31;

public class NoShare : MonoBehaviour
{
    private static readonly string[] kIOSExcludedActivities = new string[]
	{
		"UIActivityTypePrint",
		"UIActivityTypeCopyToPasteboard",
		"UIActivityTypeAssignToContact",
		"UIActivityTypeSaveToCameraRoll",
		"UIActivityTypeAddToReadingList",
		"UIActivityTypePostToFlickr",
		"UIActivityTypePostToVimeo",
		"UIActivityTypePostToTencentWeibo",
		"UIActivityTypeAirDrop"
	};

	bool		mIsOpening;
	
    public static NoShare	sInstance;

    /// <summary>
    /// Keeps the first instance; for a later one only this component is destroyed, and its
    /// GameObject remains.
    /// </summary>
    void Awake()
    {
        if (sInstance != null)
		{
			Destroy(this);
		}
		else
		{
			sInstance = this;
			DontDestroyOnLoad(gameObject);
		}
    }

    IEnumerator DelayShare(string inMessage, string inURL, string inSubject, bool inIsShareScreenshot=false)
    {
        // Waiting for the end of the frame lets ReadPixels capture the finished rendered image.
        yield return new WaitForEndOfFrame();

        string[] items;
        if (inIsShareScreenshot)
        {
            items = new string[3];

            int lWidth = Screen.width;
            int lHeight = Screen.height;
            // The texture matches the current screen size and has no mipmaps, so it can hold one
            // full-screen capture.
            Texture2D lTex = new Texture2D(lWidth, lHeight, TextureFormat.RGB24, false);

            lTex.ReadPixels( new Rect(0, 0, lWidth, lHeight), 0,0);

            lTex.Apply();

            byte[] lData = lTex.EncodeToPNG();
            // Each share overwrites the same screen.png file.
            System.IO.File.WriteAllBytes( Application.persistentDataPath + "/screen.png", lData);

            // Frees the temporary texture once its PNG bytes are saved.
            Destroy(lTex);

            items[2] = Application.persistentDataPath + "/screen.png";
        }
        else
            items = new string[2];

        items[0] = inMessage;
        items[1] = inURL;

        // The logged figure is the combined character count of message and URL, for example 20 +
        // 30 gives "50".
        if (inIsShareScreenshot)
            NoDebug.Log("NoSocialShareButton: ", items[0], items[1], items[2], (inMessage.ToCharArray().Length + inURL.ToCharArray().Length).ToString());
        else
            NoDebug.Log("NoSocialShareButton: ", items[0], items[1], (inMessage.ToCharArray().Length + inURL.ToCharArray().Length).ToString());

        // The bridge receives the subject, the message and URL joined by a space, and the chooser
        // title; the Java object is disposed after the call.
        using (AndroidJavaObject lBridge = new AndroidJavaObject("com.prisavio.noshare.Bridge"))
        {
            lBridge.Call("ShareText", inSubject, inMessage + " " + inURL, "Share via");
        }
    }

    /// <summary>
    /// Returns at once; the share happens later in the frame through the coroutine.
    /// </summary>
    public void Share(string inMessage, string inURL, string inSubject, bool inIsShareScreenshot=false)
    {
        StartCoroutine(DelayShare(inMessage, inURL, inSubject, inIsShareScreenshot));
    }
}
