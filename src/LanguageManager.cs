/*
 * Keeps the selectable languages, the current language ID and the GUI anchors to lay out again
 * after a change. The constructor finds the lowest and highest IDs and takes the start language
 * from the save game, falling back to 1 and writing that back. Stepping to the next or previous
 * language wraps between those IDs, then reloads texts, notifies the goal behaviour and calls
 * Setup on each anchor, in that order. Lookups take -1 to mean the current language.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageManager {
    int lastID                  = 0;
    int firstID                 = int.MaxValue;
    int currentLanguage         = -1;
    public List<GuiAnchor> listGuiAnchor = new List<GuiAnchor>();
    LanguageData[] languages    = new LanguageData[] {
       new LanguageData(1,"English", "english"),
	   new LanguageData(2,"Norsk", "norwegian"),
    };
		
    public LanguageManager() {
        if (languages == null) {
            Debug.Log("WARNING - No languages set!");
            return;
        }

        // firstID starts at int.MaxValue and lastID at 0, so the first entry sets both; IDs 1 and
        // 2 give firstID 1 and lastID 2. A null entry stops the scan and keeps the bounds found so
        // far.
        for (int i = 0; i < languages.Length; i++) {
            if (languages[i] == null) {
                Debug.Log("WARNING - Not all languages filled in: " + i);
                return;
            }
            if (languages[i].langID > lastID)
                lastID = languages[i].langID;
            if (languages[i].langID < firstID)
                firstID = languages[i].langID;
        }

        if (Globals.savegame != null && Globals.savegame.langId != -1) {
            currentLanguage = Globals.savegame.langId;
        } else {
			
            SystemLanguage systemLanguage = Application.systemLanguage; // Returns the currently used language
            // Every system language reaches the default case, so the start language here is 1.
            switch (systemLanguage) {
                default:
                    currentLanguage = 1;
                    break;
            }

			if (Globals.savegame != null) {
    	        Globals.savegame.langId = currentLanguage;
			}
        }
    }
	
	public int currentLangId
	{
		get{return currentLanguage;}
	}

	public string GetLanguageNativeName(int langid=-1)
	{
		if (langid == -1)
            langid = currentLanguage;
        
		LanguageData lang = GetLanguage(langid);
        if (lang != null) {
            return lang.nativeName;
        } else
            return string.Empty;
	}

    public void SelectNextLanguage() {
        SwitchLanguage(1);
    }

    public void SelectPrevLanguage() {
        SwitchLanguage(-1);
    }

    void SwitchLanguage(int plus) {
        if (languages == null)
            return;

        int oldid = Globals.savegame.langId;
        int newid = Globals.savegame.langId + plus;
        // Wraps around: from ID 2 with plus 1, newid 3 exceeds lastID 2 and becomes firstID 1, and
        // from ID 1 with -1 it becomes 2.
        if (newid > lastID)
            newid = firstID;
        else if (newid < firstID)
            newid = lastID;

        // The switch happens only if the saved ID matches a listed language; otherwise nothing
        // changes.
        for (int i = 0; i < languages.Length; i++) {
            if (languages[i] != null && languages[i].langID == Globals.savegame.langId) {
                Globals.savegame.langId = newid;
                currentLanguage = newid;
				Globals.textManager.Refresh();
                Globals.goalBehavior.OnLanguageChanged(oldid, newid);
                UpdateLanguageFields();
                return;
            }
        }
    }

    public void UpdateLanguageFields() {
        // update all localized titles
		
        for (int i = 0; i < listGuiAnchor.Count; i++) {
			GuiAnchor anchor = listGuiAnchor[i];
			
			if (anchor != null)
			{
				// A Setup that throws is swallowed, so the remaining anchors are still updated.
				try {
					anchor.Setup();
				}catch{}
			}
        }
    }
	
	LanguageData GetLanguage(int langid=-1) {
		if (langid == -1)
            langid = currentLanguage;
        
		for (int i = 0; i < languages.Length; i++) {
            if (languages[i].langID == langid) {
                return languages[i];
            }
        }
		return null;
	}
	
	public string GetCurrentLanguageString(int langid=-1){
		if (langid == -1)
            langid = currentLanguage;
        
		LanguageData lang = GetLanguage(langid);
        if (lang != null) {
            return lang.stringName;
        } else
		return string.Empty;
	}
}
