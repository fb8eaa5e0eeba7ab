using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Loads the XML at kURL + mXML at most once per app run, and at most once ever when
/// mIsDataLoadedOnlyOnce is set and a listener has taken valid XML; each file is tracked on its own.
/// </summary>
public class NoNetworkLoadData : MonoBehaviour
{
	private const string kURL = "http://games.example/";
	public delegate void OnDataLoaded(XmlDocument inXML);
	public event OnDataLoaded	HandleDataLoaded;
	public bool mIsDataLoadedOnFisrtStart = true;
	public bool mIsDataLoadedOnlyOnce = true;
	public string mXML = ".xml";
	public string mName = "";
	public bool mIsDebug;
	private const string kRunOnlyOnceKey = "NoLoadData:IsDataLoadedOnlyOnce:HasRun";
	/// <summary>
	/// Static so that a second instance in a later scene does not request the same file again.
	/// </summary>
	private static List<string> sRequestedXMLs = new List<string>();
	private static string sData = ""; // saved across scenes

	public string data
	{
		get { return sData; }
	}

	private void Start()
	{
		// The flag is only written after a listener received valid XML, so a failed or unhandled
		// load is retried on a later launch.
		if(mIsDataLoadedOnlyOnce && PlayerPrefs.GetInt(kRunOnlyOnceKey + mXML, 0) == 1)
			return;

		if(Application.internetReachability == NetworkReachability.NotReachable)
			return;

		if(!sRequestedXMLs.Contains(mXML) && mIsDataLoadedOnFisrtStart)
		{
			// Marked before the request finishes, so a failed request is not retried until the
			// app restarts.
			sRequestedXMLs.Add(mXML);
			StartCoroutine(GetData(kURL + mXML)); // load data from xml online
		}
	}

	private IEnumerator GetData(string inURL)
	{
		WWW request = new WWW(inURL);
		yield return request;

		if(request.error != null)
		{
			Debug.LogWarning("NoLoadData: Something went wrong with the url request");
		}
		else
		{
			// Stored even when it is not valid XML, so GetRawData still returns the raw text.
			sData = request.text; // save request data

			if(mIsDebug)
			{
				Debug.Log(inURL);
				Debug.Log(request.text);
			}

			// handle data if valid xml
			XmlDocument xml = NoFileXML.GetXml(sData);
			if(xml != null && HandleDataLoaded != null)
			{
				HandleDataLoaded(NoFileXML.GetXml(sData));
				// Without a listener nothing is marked as run, even for valid XML.
				if(mIsDataLoadedOnlyOnce)
					PlayerPrefs.SetInt(kRunOnlyOnceKey + mXML, 1);
			}

			if(xml == null)
			{
				Debug.LogWarning("NoLoadData: failed to load a propper xml");
			}
		}
	}

	public string GetRawData()
	{
		return sData;
	}
}
