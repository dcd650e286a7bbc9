/*
 * Loads the current language's text resource into a dictionary keyed by upper-case ID and serves
 * lookups from it. Refresh discards the old dictionary and, only if the resource loads, reapplies
 * text to every registered TextBehavior. If the resource is missing, the dictionary stays empty
 * and every lookup returns an empty string. The file is split on CRLF into blocks, each a
 * bracketed ID line followed by text lines up to the next bracket or "###" line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextManager
{
    public const string NEWLINE = "\r\n";
	
    Dictionary<string, TextCoreItem> textList;

    public static List<TextBehavior> ListLocalizeText = new List<TextBehavior>();

    public void Refresh() {
        textList = new Dictionary<string, TextCoreItem>();
        if (ReadFile()) {
            UpdateAllLocalizedText();
        }
    }

    public static void UpdateAllLocalizedText() {
        foreach (TextBehavior text in ListLocalizeText) {
            text.SetLocalizedText();
        }
    }

    bool ReadFile() {
        string[] strFile = null;
        string strText = string.Empty;

        var textAsset = (TextAsset)Resources.Load("text/" + Globals.languageManager.GetCurrentLanguageString());
        if (textAsset == null) {
            Debug.Log("WARNING - Could not find language resource: text/" + Globals.languageManager.GetCurrentLanguageString());
            return false;
        }

        strFile = textAsset.text.Split(new string[] { NEWLINE }, StringSplitOptions.None);

        for (int i = 0; i < strFile.GetUpperBound(0);) {
            TextCoreItem textLine = new TextCoreItem();
            strText = strFile[i];
            // Drops the header's first and last characters, so "[title]" becomes the key "TITLE".
            textLine.ID = strText.Substring(1, strText.Length - 2).ToUpper();
            ++i;
            strText = strFile[i];
            
                while (!(strText.StartsWith("[") || strText.StartsWith("###"))) {
                    // A block's lines are rejoined with CRLF, and trailing CR or LF characters are
                    // stripped afterwards.
                    if (textLine.text != string.Empty)
                        textLine.text += NEWLINE;
                    textLine.text += strText;
                    ++i;
                    if (i > strFile.GetUpperBound(0)) {
                        strText = string.Empty;
                        break;
                    }
                    strText = strFile[i];
                }
				
				while (textLine.text.EndsWith("\r") || textLine.text.EndsWith("\n"))
				{
					textLine.text = textLine.text.Remove(textLine.text.Length - 1);
				}
            // A repeated ID makes Add throw, and Refresh does not catch it.
            textList.Add(textLine.ID, textLine);
        }
        return true;
    }

	public string GetText(string ID, string requireLastCharacter="")
	{
        TextCoreItem item = null;
        try {
            // The ID is upper-cased to match the stored keys; an unknown ID is logged and answered
            // with an empty string.
            item = textList[ID.ToUpper()];
        }catch {
            Debug.Log("Could not find entry in Text Dictionary: '" + ID + "'. " + (ID.Length != ID.Trim().Length ? " Check if text needs trimming!!" : string.Empty));
            return string.Empty;   
        }
        
        if  (item != null)
		{
            // "{" becomes "^c" and "}" is removed, so "{x}Hi" becomes "^cxHi";
            // requireLastCharacter is appended only when the text does not already end with it.
            string curentText = item.text.Replace("{", "^c").Replace("}", string.Empty);
            
			if (requireLastCharacter != string.Empty && !curentText.EndsWith(requireLastCharacter))
			{
                curentText += requireLastCharacter;
			}
            return curentText;
		} 
		return string.Empty;
	}
}

public class TextCoreItem
{
    public string ID = string.Empty;
    public string text = string.Empty;
}
