/*
 * Checks the JSON extension methods, NoFile text saving and NoFileXML lookups against fixed
 * expected values. The text-file test points the working directory at the per-test save folder so
 * that NoFile's relative paths land there, and restores it in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class FileTests : EngineTest
{
    [Fact]
    public void JsonRoundTripsObjectsArraysNumbersAndStrings()
    {
        // The table mixes an escaped quote and newline, an int, a float, a bool, a null and a
        // nested list holding a table, so one round trip covers every JSON value kind.
        var table = new Hashtable { ["name"] = "sun \"x\"\n", ["count"] = 3, ["t"] = 0.1f, ["on"] = true, ["none"] = null,
                                    ["list"] = new ArrayList { 1, "two", new Hashtable { ["three"] = 3.5 } } };
        Hashtable back = table.toJson().hashtableFromJson();
        Assert.Equal("sun \"x\"\n", back["name"]);
        // The int 3 comes back as the double 3.0, so numbers are read back as double whatever type
        // went in.
        Assert.Equal(3.0, back["count"]);
        // The float is compared after parsing its text back to float, so the check does not hang
        // on which exact double 0.1 turns into.
        Assert.Equal(0.1f, float.Parse(back["t"].ToString()));
        Assert.Equal(true, back["on"]);
        // ContainsKey tells a stored null apart from a missing key, since a Hashtable indexes both
        // to null.
        Assert.True(back.ContainsKey("none") && back["none"] == null);
        var list = (ArrayList)back["list"];
        Assert.Equal("two", list[1]);
        Assert.Equal(3.5, ((Hashtable)list[2])["three"]);

        Assert.Equal("{\"a\":\"b\"}", new Dictionary<string, string> { ["a"] = "b" }.toJson());
        Assert.Equal(2, "[1,[2]]".arrayListFromJson().Count);
        // Malformed text and a top-level array both give null instead of throwing, so callers must
        // check the result.
        Assert.Null("{not json".hashtableFromJson());
        Assert.Null("[1]".hashtableFromJson());
    }

    [Fact]
    public void TextFilesLiveUnderAssetsAndAreOnlyOverwrittenWhenAsked()
    {
        string cwd = Environment.CurrentDirectory;
        Directory.CreateDirectory(Path.Combine(mDataPath, "Assets", "Data"));
        Environment.CurrentDirectory = mDataPath;
        try
        {
            // A file that does not exist yet loads as the empty string.
            Assert.Equal("", NoFile.LoadTextFile("Data/", "a.txt"));
            NoFile.SaveTextFile("Data/", "a.txt", "one", false);
            // With the overwrite flag false, this second save leaves "one" in place.
            NoFile.SaveTextFile("Data/", "a.txt", "two", false);
            Assert.Equal("one", NoFile.LoadTextFile("Data/", "a.txt"));
            NoFile.SaveTextFile("Data/", "a.txt", "three", true);
            // Reads straight from disk to show the file sits under Assets/Data below the working
            // directory.
            Assert.Equal("three", File.ReadAllText(Path.Combine(mDataPath, "Assets", "Data", "a.txt")));
        }
        finally { Environment.CurrentDirectory = cwd; }
    }

    [Fact]
    public void XmlLookupsFindTheFirstElementOrNothing()
    {
        var xml = NoFileXML.GetXml("<root><v>1</v><v>2</v></root>");
        Assert.Equal("1", NoFileXML.GetXmlNodeString("v", xml));
        Assert.Equal(2, NoFileXML.GetXmlNodeList("v", xml).Count);
        // A missing tag gives "" rather than null, while GetXml returns null for an unclosed root.
        Assert.Equal("", NoFileXML.GetXmlNodeString("w", xml));
        Assert.False(NoFileXML.IsTagInXML("w", xml));
        Assert.Null(NoFileXML.GetXml("<root>"));
    }
}
