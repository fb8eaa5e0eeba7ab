/*
 * Text, JSON and XML helpers. NoFile reads and writes text files at "Assets/" + dir + name with no
 * separator added, so inAssetDir must end with its own slash. NoJSONExtensions forwards to
 * NoFileJSON and casts the decoded result with "as", which gives null when the top-level value is
 * not the requested collection type. NoFileXML parses strings into XmlDocument and reads elements
 * by tag name.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.IO;


/* ------- file I/O operation ------- */
public	class	NoFile	: MonoBehaviour
	{
	public	static string LoadTextFile(string inAssetDir, string inName)
		{
		if(File.Exists("Assets/" + inAssetDir + inName))
			{
			using(StreamReader aReader = File.OpenText("Assets/" + inAssetDir + inName))
				{
				return aReader.ReadToEnd();
				}
			}
			else
			{
			// A missing file and an empty file both return "", so callers cannot tell the two
			// apart.
			return "";
			}
		}

	public static void SaveTextFile(string inAssetDir, string inName, string inText, bool inIsOverwrite)
		{
		// An existing file is left untouched when overwrite is off. Otherwise CreateText creates
		// the file or truncates it before writing.
		if (File.Exists ("Assets/" + inAssetDir + inName) && inIsOverwrite == false){return;}
		StreamWriter aWriter = File.CreateText("Assets/" + inAssetDir + inName);
		aWriter.Write(inText);
		aWriter.Close ();
		}
	}



public static class NoJSONExtensions
	{


	public static string   toJson(this System.Collections.Hashtable obj)
		{
		return NoFileJSON.JSONEncode(obj);
		}



	public static string   toJson(this System.Collections.Generic.Dictionary<string, string> obj)
		{
		return NoFileJSON.JSONEncode(obj);
		}



	public static System.Collections.ArrayList  arrayListFromJson(this string json)
		{
		return NoFileJSON.JSONDecode(json) as System.Collections.ArrayList;
		}

	public static System.Collections.Hashtable  hashtableFromJson(this string json)
		{
		return NoFileJSON.JSONDecode(json) as System.Collections.Hashtable;
		}

	}



public	class	NoFileXML
	{

	public static XmlDocument GetXml(string inText)
		{
		XmlDocument aXml = new XmlDocument();
		// With no resolver, external entities and DTDs referenced by the text are not fetched.
		aXml.XmlResolver = null;
		try
			{
			aXml.LoadXml(inText);
			}
		catch
			{
			// Any parse failure returns null rather than throwing, so callers must null-check.
			return null;
			}
		return aXml;
		}

	public static string GetXmlNodeString(string inTagName, XmlDocument inXml)
		{
		if(IsTagInXML(inTagName, inXml) == true)
			{
			// Only the first matching element is read, and InnerText concatenates all of its
			// descendant text.
			return inXml.GetElementsByTagName(inTagName)[0].InnerText;
			}
		else
			{
			return "";
			}
		}

	public static XmlNodeList GetXmlNodeList(string inTagName, XmlDocument inXml)
		{
		return inXml.GetElementsByTagName(inTagName);
		}
		
	public static bool IsTagInXML(string inTagName, XmlDocument inXml)
		{
		// The XmlNodeList indexer returns null when the list is empty, which makes this test
		// false.
		if(inXml.GetElementsByTagName(inTagName)[0] == null){return false;}
		else{return true;}
		}
		

  
	}
