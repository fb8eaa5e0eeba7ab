using System.Xml;
using UnityEngine;

/// This associates a networked stat in NoNetworkData with a script of this class.

public class NoNetworkDataStat : MonoBehaviour
{
    /// The name of the network data file to associate with this.
    public string mNoLoadDataName = "";

    /// A flag telling me of this data is a overide of a initial stat (game dependent).
    public bool mIsInitialOverride = false;

    /// The net work tag to associate with this.
    public string mTag;

    /// One of these four stats should be set.
    /// The class is just a wrapper around a networked stat from NoNetworkData.
    public NoStatBool mBoolStat;
    public NoStatInt mIntStat;
    public NoStatFloat mFloatStat;
    public NoStatString mStringStat;

    // Use this for initialization
    void Awake()
    {
        // Subscribes only to the first loader whose mName matches. If none matches, OnDataLoaded
        // never runs.
        NoNetworkLoadData[] lDatas = FindObjectsOfType(typeof(NoNetworkLoadData)) as NoNetworkLoadData[];
        for (int i = 0; i < lDatas.Length; i++)
        {
            if (lDatas[i].mName == mNoLoadDataName)
            {
                lDatas[i].HandleDataLoaded += OnDataLoaded;
                break;
            }
        }
    }

    /// The data was loaded.
    void OnDataLoaded(XmlDocument inXML)
    {
        /// A NoStatInt.
        if (mIntStat != null)
        {
            if (NoFileXML.IsTagInXML(mTag, inXML))
            {
                if (mIsInitialOverride)
                {
                    // int.Parse throws on text that is not numeric, and this handler has no catch.
                    mIntStat.OverrideInitial(int.Parse(NoFileXML.GetXmlNodeString(mTag, inXML)));
                }
                else
                {
                    mIntStat.SetStat(int.Parse(NoFileXML.GetXmlNodeString(mTag, inXML)), true);
                }
            }
        }

        /// A NoStatFloat.
        else if (mFloatStat != null)
        {
            // The XML writes a dot as its decimal separator, whatever the device's locale.
            if (NoFileXML.IsTagInXML(mTag, inXML))
                mFloatStat.SetStat(float.Parse(NoFileXML.GetXmlNodeString(mTag, inXML), System.Globalization.CultureInfo.InvariantCulture), true);
        }

        /// A NoStatString.
        else if (mStringStat != null)
        {
            if (NoFileXML.IsTagInXML(mTag, inXML))
                mStringStat.SetStat(NoFileXML.GetXmlNodeString(mTag, inXML), true);
        }

        /// A NoStatBool.
        else if (mBoolStat != null)
        {
            if (NoFileXML.IsTagInXML(mTag, inXML))
                mBoolStat.SetStat(bool.Parse(NoFileXML.GetXmlNodeString(mTag, inXML)), true);
        }
    }
}
