/// <summary>
/// One selectable language. langID is matched against savegame.langId, and stringName names the
/// resource file under text/.
/// </summary>
public class LanguageData {
	
	// Native name from the language in i.e chinese or danish
	public string nativeName;
    public string stringName;
    public int    langID;

    public LanguageData () {
    }

    public LanguageData (int id, string theNativeName, string theStringName) {
        langID        = id;
        nativeName    = theNativeName;
        stringName    = theStringName;
    }
}
