/*
 * Holds tunable options as static fields, fills them from a downloaded text of key=value pairs and
 * keeps them in the save store. ProcessText parses the text and then saves every field, whether or
 * not anything changed. _Load reads each saved key back, passing the current field value as the
 * default, so keys never saved keep the initial values declared here. Options not named in the
 * text keep their value. The parse skips unknown keys and turns a bad number into 0.
 */
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Norvitia;

public class OnlineOptions
{
    private static Dictionary<string, int> ct;
    /// <summary>
    /// These defaults apply until _Load or ProcessText replaces them.
    /// </summary>
    public static int showad1 = 1;
    public static int showad2 = 1;
    public static int showad3 = 1;
    public static int showad4 = 1;
    public static int showad4_Min = 10;
    public static int showrating = 0;
    public static int forceUpdateVersion = 0;
    public static string interstitialsetup = "ironsource,admob";
    public static string feedurl = "https://cdn.example/app/feed/";
    public static int updatecheck = 0;
    public static string abtest = string.Empty;
    public static int showadnewgame = 1;
    public static int numsecsadnewgame = 360;
    public static int numgamesadnewgame = 6;

    public OnlineOptions()
	{
	}

    public static void ProcessText(string text)
    {
        OnlineOptions.ParseText(text);
        // Save runs even when the text is null or empty, writing the current values unchanged.
        OnlineOptions.Save();
    }

    private static void ParseText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        char[] sep = { ';' };
        // Line breaks are removed before splitting, so entries are separated only by ';'.
        // "showad1=0;\nshowad2=1" gives "showad1=0" and "showad2=1".
        string[] lines = text.Replace("\n", string.Empty).Replace("\r", string.Empty).Split(sep);

        for (int i = 0; i < lines.Length; i++)
        {
            string[] splitParts = lines[i].Split('=');

            // An upper bound of at least 1 means at least one '=' was found. Pieces without one,
            // such as the empty piece after a trailing ';', are skipped.
            if (splitParts.GetUpperBound(0) >= 1)
            {
                // This is a keyvalue pair
                OnlineOptions.RetrieveValue(splitParts[0].Trim(), splitParts[1].Trim());
            }
        }
    }

    private static int TryParseInt(string s)
    {
        int temp = 0;

        if (int.TryParse(s, out temp))
        {
            return temp;
        }
        else
        {
            // A value that is not a whole number, such as "yes" or "1.5", sets an int option to 0
            // rather than keeping its old value.
            return 0;
        }
    }

    private static void RetrieveValue(string key, string value)
    {
        // Keys are matched exactly and case-sensitively after trimming, and unknown keys are
        // ignored. String options take the trimmed value as it stands, even when it is empty.
        switch (key)
        {
            case "showad1":
                OnlineOptions.showad1 = OnlineOptions.TryParseInt(value);
                break;
            case "showad2":
                OnlineOptions.showad2 = OnlineOptions.TryParseInt(value);
                break;
            case "showad3":
                OnlineOptions.showad3 = OnlineOptions.TryParseInt(value);
                break;
            case "showad4":
                OnlineOptions.showad4 = OnlineOptions.TryParseInt(value);
                break;
            case "showrating":
                OnlineOptions.showrating = OnlineOptions.TryParseInt(value);
                break;
            case "forceUpdateVersion":
                OnlineOptions.forceUpdateVersion = OnlineOptions.TryParseInt(value);
                break;
            case "showad4_Min":
                OnlineOptions.showad4_Min = OnlineOptions.TryParseInt(value);
                break;
            case "interstitialsetup":
                OnlineOptions.interstitialsetup = value;
                break;
            case "feedurl":
                OnlineOptions.feedurl = value;
                break;
            case "updatecheck":
                OnlineOptions.updatecheck = OnlineOptions.TryParseInt(value);
                break;
            case "abtest":
                OnlineOptions.abtest = value;
                break;
            case "showadnewgame":
                OnlineOptions.showadnewgame = OnlineOptions.TryParseInt(value);
                break;
            case "numsecsadnewgame":
                OnlineOptions.numsecsadnewgame = OnlineOptions.TryParseInt(value);
                break;
            case "numgamesadnewgame":
                OnlineOptions.numgamesadnewgame = OnlineOptions.TryParseInt(value);
                break;
            default:
                // Do nothing
                break;
        }
    }

    private static void Save()
    {
        // Every option is written on each call, under the same "s.oo." keys that _Load reads.
        NorvitiaSave.SetInt("s.oo.showad1", OnlineOptions.showad1, true);
        NorvitiaSave.SetInt("s.oo.showad2", OnlineOptions.showad2, true);
        NorvitiaSave.SetInt("s.oo.showad3", OnlineOptions.showad3, true);
        NorvitiaSave.SetInt("s.oo.showad4", OnlineOptions.showad4, true);
        NorvitiaSave.SetInt("s.oo.showad4_Min", OnlineOptions.showad4_Min, true);
        NorvitiaSave.SetInt("s.oo.showrating", OnlineOptions.showrating, true);
        NorvitiaSave.SetInt("s.oo.forceUpdateVersion", OnlineOptions.forceUpdateVersion, true);
        NorvitiaSave.SetString("s.oo.interstitialsetup", OnlineOptions.interstitialsetup, true);
        NorvitiaSave.SetString("s.oo.feedurl", OnlineOptions.feedurl, true);
        NorvitiaSave.SetInt("s.oo.updatecheck", OnlineOptions.updatecheck, true);
        NorvitiaSave.SetString("s.oo.abtest", OnlineOptions.abtest, true);
        NorvitiaSave.SetInt("s.oo.showadnewgame", OnlineOptions.showadnewgame, true);
        NorvitiaSave.SetInt("s.oo.numsecsadnewgame", OnlineOptions.numsecsadnewgame, true);
        NorvitiaSave.SetInt("s.oo.numgamesadnewgame", OnlineOptions.numgamesadnewgame, true);
    }

    public static void _Load()
    {
        // The current value is the default, so a key missing from the save leaves the field as it
        // is. Int reads pass CurrentSavetype as the last argument, and string reads pass null.
        OnlineOptions.showad1 = NorvitiaSave.GetInt("s.oo.showad1", OnlineOptions.showad1, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
        OnlineOptions.showad2 = NorvitiaSave.GetInt("s.oo.showad2", OnlineOptions.showad2, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
        OnlineOptions.showad3 = NorvitiaSave.GetInt("s.oo.showad3", OnlineOptions.showad3, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
        OnlineOptions.showad4 = NorvitiaSave.GetInt("s.oo.showad4", OnlineOptions.showad4, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
        OnlineOptions.showad4_Min = NorvitiaSave.GetInt("s.oo.showad4_Min", OnlineOptions.showad4_Min, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
        OnlineOptions.showrating = NorvitiaSave.GetInt("s.oo.showrating", OnlineOptions.showrating, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
        OnlineOptions.forceUpdateVersion = NorvitiaSave.GetInt("s.oo.forceUpdateVersion", OnlineOptions.forceUpdateVersion, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
        OnlineOptions.interstitialsetup = NorvitiaSave.GetString("s.oo.interstitialsetup", OnlineOptions.interstitialsetup, NorvitiaSave.SaveType.Local, null);
        OnlineOptions.feedurl = NorvitiaSave.GetString("s.oo.feedurl", OnlineOptions.feedurl, NorvitiaSave.SaveType.Local, null);
        OnlineOptions.updatecheck = NorvitiaSave.GetInt("s.oo.updatecheck", OnlineOptions.updatecheck, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
        OnlineOptions.abtest = NorvitiaSave.GetString("s.oo.abtest", OnlineOptions.abtest, NorvitiaSave.SaveType.Local, null);
        OnlineOptions.showadnewgame = NorvitiaSave.GetInt("s.oo.showadnewgame", OnlineOptions.showadnewgame, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
        OnlineOptions.numsecsadnewgame = NorvitiaSave.GetInt("s.oo.numsecsadnewgame", OnlineOptions.numsecsadnewgame, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
        OnlineOptions.numgamesadnewgame = NorvitiaSave.GetInt("s.oo.numgamesadnewgame", OnlineOptions.numgamesadnewgame, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
    }

}
