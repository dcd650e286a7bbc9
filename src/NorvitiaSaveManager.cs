/*
 * Keeps key/value save data in three in-memory lists, for local, cloud and account data, with
 * PlayerPrefs holding an encrypted JSON copy. The static NorvitiaSave setters always write to the
 * local list; the getters read a chosen list and, for cloud or account lists, merge the stored
 * value with the local one by an OverwriteWith rule or a merge function. NorvitiaSaveManager.Load
 * fills one list from its prefixed PlayerPrefs key before the savegame, options, daily and goal
 * loaders run. Save calls the savegame and daily systems' own saves, then encodes and stores only
 * the local list.
 */
using System;
using System.Collections.Generic;
using Norvitia;
using UnityEngine;
using Prime31;

public class NorvitiaSave
{
	public enum SaveType {
		Local = 0,
		Cloud = 1,
		NorvitiaAccounts = 2,
	}
	
	/// <summary>
	/// Prepended to SAVE_KEY to form the PlayerPrefs keys LoadItems reads: "c.save" for cloud and
	/// "k.save" for account data.
	/// </summary>
	public const string CLOUD_PREFIX	= "c.";
	public const string NORVITIA_ACCOUNTS_PREFIX = "k.";
	
	/// <summary>
	/// Merge rule for non-local reads: Highest and Lowest compare the non-local value with the
	/// local one, and CurrentSavetype keeps the non-local value.
	/// </summary>
	public enum OverwriteWith {
		Highest = 0,
		Lowest = 1,
		CurrentSavetype = 2,
	}
	
	
	/*****************************************************************************************************************************/
	/***** STATICS FUNCTIONS
	/*****************************************************************************************************************************/
	
	public static void SetInt( string key, int value, bool saveToiCloud=true)
	{
		// AddSavegameItem replaces the value under an existing key, so each key has a single local
		// entry.
		Globals.saveManager.AddSavegameItem( new SavegameItem(key,value), SaveType.Local);
	}
	
	public static void SetFloat( string key, float value, bool saveToiCloud=true)
	{
		// important we store as strings so we can get exact precision between save types
		Globals.saveManager.AddSavegameItem( new SavegameItem(key,value.ToString()), SaveType.Local);
	}
	
	public static void SetString( string key, string value, bool saveToiCloud=true)
	{
		Globals.saveManager.AddSavegameItem( new SavegameItem(key,value), SaveType.Local);
	}
	
	public static void SetBool( string key, bool value, bool saveToiCloud=true)
	{
		Globals.saveManager.AddSavegameItem( new SavegameItem(key,value), SaveType.Local);
	}
	
	/// <summary>
	/// For non-local types the local value is read first through a Local call and is the fallback
	/// when the non-local list lacks the key. Example: local 5 and cloud 8 give 8 under Highest and
	/// 5 under Lowest; with no cloud item, 5 is returned without merging.
	/// </summary>
	public static int GetInt( string key, int defaultValue = 0,  SaveType saveType = SaveType.Local, OverwriteWith overwritewWith = OverwriteWith.CurrentSavetype)
	{
		SavegameItem item = null;
		int value = defaultValue;
		int localValue = 0;
		
		switch( saveType) {
		case SaveType.Cloud:
			{
				// fetch cloud
				item = Globals.saveManager.GetSavegameItem( key, SaveType.Cloud);
							
				// The nested Local call does not recurse further, since the Local case only looks
				// up the local list.
				localValue = GetInt( key, defaultValue, SaveType.Local, OverwriteWith.CurrentSavetype);
				value = localValue;
			}
			break;
		case SaveType.NorvitiaAccounts:
			{
				// fetch norvitia
				item = Globals.saveManager.GetSavegameItem( key, SaveType.NorvitiaAccounts);
							
				localValue = GetInt( key, defaultValue, SaveType.Local, OverwriteWith.CurrentSavetype);
				value = localValue;
			}
			break;
		case SaveType.Local:
		default:
			{
				// fetch local
				item = Globals.saveManager.GetSavegameItem( key, SaveType.Local);

				value = defaultValue;
			}
			break;
		}
		
		// A missing item returns the default for Local reads and the local value otherwise,
		// skipping the merge.
		if( item == null) {
			return value;
		}
		
		// Each numeric type is converted: doubles and floats truncate toward zero, so 3.9 becomes
		// 3. A value of any other type, such as a string, leaves value unchanged.
		if( item.Value != null) {
			if( item.Value is long) {
				value = (int)((long)item.Value);
			}
			if( item.Value is int) {
				value = (int)item.Value;
			}
			if( item.Value is double) {
				value = (int)((double)item.Value);
			}
			if( item.Value is float) {
				value = (int)((float)item.Value);
			}
		}
		
		if( saveType == SaveType.Local) {
			return value;	
		}
		
		// we're overwriting in some way
		switch( overwritewWith) {
		case OverwriteWith.Highest:
			return value > localValue ? value : localValue;
		case OverwriteWith.Lowest:
			return value < localValue ? value : localValue;
		case OverwriteWith.CurrentSavetype:
		default:
			// already ok
			return value;
		}
	}
	
	/// <summary>
	/// Follows GetInt, but also parses strings, since SetFloat stores floats as text; TryParseFloat
	/// receives the current value as its fallback.
	/// </summary>
	public static float GetFloat( string key, float defaultValue = 0,  SaveType saveType = SaveType.Local, OverwriteWith overwritewWith = OverwriteWith.CurrentSavetype)
	{
		SavegameItem item = null;
		float value = defaultValue;
		float localValue = 0.0f;
		
		switch( saveType) {
		case SaveType.Cloud:
			{
				// fetch cloud
				item = Globals.saveManager.GetSavegameItem( key, SaveType.Cloud);

				localValue = GetFloat( key, defaultValue, SaveType.Local, OverwriteWith.CurrentSavetype);
				value = localValue;
			}
			break;
		case SaveType.NorvitiaAccounts:
			{
				// fetch norvitia
				item = Globals.saveManager.GetSavegameItem( key, SaveType.NorvitiaAccounts);

				localValue = GetFloat( key, defaultValue, SaveType.Local, OverwriteWith.CurrentSavetype);
				value = localValue;
			}
			break;
		case SaveType.Local:
		default:
			{
				// fetch local
				item = Globals.saveManager.GetSavegameItem( key, SaveType.Local);

				value = defaultValue;
			}
			break;
		}
		
		if( item == null) {
			return value;
		}
		
		if( item.Value != null) {
			if( item.Value is string) {
				value = Norvitia.kTools.TryParseFloat((string)item.Value, value);
			}
		
			if( item.Value is long) {
				// The implicit long-to-float conversion can lose precision for large values.
				value = (long)item.Value;
			}
			if( item.Value is int) {
				value = (int)item.Value;
			}
			if( item.Value is double) {
				value = (float)((double)item.Value);
			}
			if( item.Value is float) {
				value = (float)item.Value;
			}
		}
		if( saveType == SaveType.Local) {
			return value;		
		}
		
		// we're overwriting in some way
		switch( overwritewWith) {
		case OverwriteWith.Highest:
			return value > localValue ? value : localValue;
		case OverwriteWith.Lowest:
			return value < localValue ? value : localValue;
		case OverwriteWith.CurrentSavetype:
		default:
			// already ok
			return value;
		}
	}
	
	/// <summary>
	/// For non-local reads, a merge function gets (local, non-local) and decides the result;
	/// without one the local string is kept unless it is null or empty. Example: local "a" and
	/// cloud "b" give "a"; a null or empty local value with cloud "b" gives "b".
	/// </summary>
	public static string GetString( string key, string defaultValue,  SaveType saveType = SaveType.Local, Func< string, string, string> SpecialMergeFunction=null)
	{
		SavegameItem item = null;
		string value = defaultValue;
		string localValue = string.Empty;
		
		switch( saveType) {
		case SaveType.Cloud:
			{
				// fetch cloud
				item = Globals.saveManager.GetSavegameItem( key, SaveType.Cloud);

				localValue = GetString( key, defaultValue, SaveType.Local);
				value = localValue;
			}
			break;
		case SaveType.NorvitiaAccounts:
			{
				// fetch norvitia
				item = Globals.saveManager.GetSavegameItem( key, SaveType.NorvitiaAccounts);
				
				localValue = GetString( key, defaultValue, SaveType.Local);
				value = localValue;
			}
			break;
		case SaveType.Local:
		default:
			{
				// fetch local
				item = Globals.saveManager.GetSavegameItem( key, SaveType.Local);
				
				value = defaultValue;
			}
			break;
		}
		
		if( item == null) {
			return value;
		}
		
		if( item.Value != null) {
			// The cast throws InvalidCastException if a non-string value is stored under this key.
			value = (string)item.Value;
		}

		if( saveType == SaveType.Local) {
			return value;		
		}
		
		// we're overwriting in some way
		if( SpecialMergeFunction != null) {
			return SpecialMergeFunction( localValue, value);
		}

		if( string.IsNullOrEmpty( localValue)) {
			return value;
		}

		return localValue;
	}
	
	/// <summary>
	/// Highest is logical OR and Lowest logical AND of the non-local and local values: cloud false
	/// with local true gives true under Highest and false under Lowest.
	/// </summary>
	public static bool GetBool( string key, bool defaultValue = false,  SaveType saveType = SaveType.Local, OverwriteWith overwritewWith = OverwriteWith.CurrentSavetype)
	{
		SavegameItem item = null;
		bool value = defaultValue;
		bool localValue = false;
		
		switch( saveType) {
		case SaveType.Cloud:
			{
				// fetch cloud
				item = Globals.saveManager.GetSavegameItem( key, SaveType.Cloud);

				localValue = GetBool( key, defaultValue, SaveType.Local, OverwriteWith.CurrentSavetype);
				value = localValue;
			}
			break;
		case SaveType.NorvitiaAccounts:
			{
				// fetch norvitia
				item = Globals.saveManager.GetSavegameItem( key, SaveType.NorvitiaAccounts);

				localValue = GetBool( key, defaultValue, SaveType.Local, OverwriteWith.CurrentSavetype);
				value = localValue;
			}
			break;
		case SaveType.Local:
		default:
			{
				// fetch local
				item = Globals.saveManager.GetSavegameItem( key, SaveType.Local);

				value = defaultValue;
			}
			break;
		}
		
		if( item == null) {
			return value;
		}
		
		if( item.Value != null) {
			// The unboxing cast throws if the stored value is not a bool.
			value = (bool)item.Value;
		}
		
		if( saveType == SaveType.Local) {
			return value;	
		}

		// we're overwriting in some way
		switch( overwritewWith) {
		case OverwriteWith.Highest:
				return value || localValue;
		case OverwriteWith.Lowest:
				return value && localValue;
		case OverwriteWith.CurrentSavetype:
		default:
				// already ok
				return value;
		}
	}
	
	
	/// <summary>
	/// Removes the key from PlayerPrefs and from all three lists; the flag pairs select the cloud,
	/// account and local list in turn.
	/// </summary>
	public static void DeleteKey( string key)
	{
		if( PlayerPrefs.HasKey( key)) {
			PlayerPrefs.DeleteKey(key);
		}
		
		Globals.saveManager.DeleteSavegameItem( key,true,false);
		Globals.saveManager.DeleteSavegameItem( key,false,true);
		Globals.saveManager.DeleteSavegameItem( key,false,false);
	}
	
}

/// <summary>
/// One key/value entry. Value is untyped, so the getters test its runtime type, and ParseJson
/// rebuilds entries from objects with "ID" and "Value" keys.
/// </summary>
public class SavegameItem
{
	public string 			ID;
	public object			Value;
	
	public SavegameItem( string theID, object theValue)
	{
		ID = theID;
		Value = theValue;
	}
}

public class NorvitiaSaveManager
{
	// encrypt save key
	public const char		ENCRYPT_KEY	= 'C';
	
	public const string		SAVE_KEY = "save";

	public NorvitiaSave 	save;
	
	/// <summary>
	/// Local entries, the only list that SaveItems writes and GetSaveAsString returns.
	/// </summary>
	public List<SavegameItem> ListSaveItems = new List<SavegameItem>();
	public List<SavegameItem> ListCloudSaveItems = new List<SavegameItem>();
	public List<SavegameItem> ListNorvitiaAccountsSaveItems = new List<SavegameItem>();
	
	public NorvitiaSaveManager()
	{
		save = new NorvitiaSave();
	}
	
	public void Save(bool saveCloud = true)
	{
		// These saves run before SaveItems encodes the local list.
		if( Globals.savegame != null) { Globals.savegame._Save(); }
		if( Globals.dailyManager != null) { Globals.dailyManager.Save("s"); }
		
		SaveItems(saveCloud);

	}

	public void Load( NorvitiaSave.SaveType saveType)
	{
		// Fills the chosen list before the savegame, options, daily and goal loaders run with the
		// same saveType.
		LoadItems(saveType);
		
		Globals.savegame._Load( saveType);
		OnlineOptions._Load();
		Globals.dailyManager.Load("s",saveType);
		if( Globals.goalBehavior != null) { Globals.goalBehavior.Load( Savegame.GoalSaveStringPrefix,saveType); }

	}
	
	/// <summary>
	/// Reads the string stored under the type's key, decrypts it and merges its entries into that
	/// list; a missing key defaults to an empty string.
	/// </summary>
	public void LoadItems( NorvitiaSave.SaveType saveType)
	{
		string saveString = string.Empty;
		
		switch( saveType) {
		case NorvitiaSave.SaveType.Cloud:
			saveString = PlayerPrefs.GetString( NorvitiaSave.CLOUD_PREFIX + SAVE_KEY,string.Empty);
			break;
		case NorvitiaSave.SaveType.NorvitiaAccounts:
			saveString = PlayerPrefs.GetString( NorvitiaSave.NORVITIA_ACCOUNTS_PREFIX + SAVE_KEY,string.Empty);
			break;
		case NorvitiaSave.SaveType.Local:
			saveString = PlayerPrefs.GetString( SAVE_KEY,string.Empty);
			break;
		}
		
		saveString = Norvitia.kEncryption.Decrypt( saveString, ENCRYPT_KEY);
		
		ParseJson(saveString, saveType);
	}
	
	public void SaveItems(bool saveCloud)
	{
		// Only ListSaveItems is written; the cloud and account lists stay in memory.
		string theString = Prime31.Json.encode(ListSaveItems);
		string encrypted = Norvitia.kEncryption.Encrypt( theString, ENCRYPT_KEY);
		
		PlayerPrefs.SetString( SAVE_KEY,encrypted);
	}
	
	public string GetSaveAsString()
	{
		return Norvitia.kEncryption.Encrypt( Prime31.Json.encode(ListSaveItems), ENCRYPT_KEY);
	}
	
	public void ParseJson( string theString, NorvitiaSave.SaveType saveType)
	{
		if( string.IsNullOrEmpty( theString)) {
			return;
		}
		
		var dict = Prime31.Json.decode( theString);
		// Anything but a JSON array is ignored. Each element should be an object with "ID" and
		// "Value" keys; a missing key leaves the ID empty or the value null.
		List<object> list = dict as List<object>;	
		
		if( list != null) {
			foreach( object item in list) {
                var dic = item as Dictionary<string, object>;
				
				string id = string.Empty;
				object itemValue = null;
				foreach( var kvp in dic) {
					if( kvp.Key == "ID") { id = kvp.Value as string; }
					if( kvp.Key == "Value") { itemValue = kvp.Value; }
				}

				// AddSavegameItem merges by ID, so loading onto a filled list updates matching
				// keys and keeps the rest.
				AddSavegameItem( new SavegameItem( id, itemValue), saveType);
			}
		}
		
	}
	
	/// <summary>
	/// Keeps IDs unique within each list: an existing item keeps its identity and only its Value
	/// changes; null input is ignored.
	/// </summary>
	public void AddSavegameItem( SavegameItem newItem, NorvitiaSave.SaveType saveType)
	{
		if( newItem == null) {
			return;
		}

		SavegameItem existing = GetSavegameItem( newItem.ID,saveType);
		if( existing != null) {
			existing.Value = newItem.Value;
		}
		else {
			switch( saveType) {
			case NorvitiaSave.SaveType.Cloud:
				ListCloudSaveItems.Add(newItem);
				break;
			case NorvitiaSave.SaveType.NorvitiaAccounts:
				ListNorvitiaAccountsSaveItems.Add(newItem);
				break;
			case NorvitiaSave.SaveType.Local:
				ListSaveItems.Add(newItem);
				break;
			}

		}
	}
	
	/// <summary>
	/// Linear search with ordinal string equality, so keys are case-sensitive; returns the first
	/// match or null.
	/// </summary>
	public SavegameItem GetSavegameItem( string key, NorvitiaSave.SaveType saveType)
	{
		List<SavegameItem> list = null;
		switch( saveType) {
		case NorvitiaSave.SaveType.Cloud:
			list = ListCloudSaveItems;
			break;
		case NorvitiaSave.SaveType.NorvitiaAccounts:
			list = ListNorvitiaAccountsSaveItems;
			break;
		case NorvitiaSave.SaveType.Local:
			list = ListSaveItems;
			break;
		}
		
		for( int n=0;n<list.Count;n++) {
			SavegameItem item = list[n];
			
			if( item.ID == key) {
				
				return item;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// The flags pick one list, with cloud ahead of accounts and local last; only the first match
	/// is removed, and AddSavegameItem keeps it the only one.
	/// </summary>
	public void DeleteSavegameItem( string key, bool checkiCloud, bool checkNorvitiaAccounts)
	{
		List<SavegameItem> list = null;
		if( checkiCloud) {
			list = ListCloudSaveItems;
		}
		else if( checkNorvitiaAccounts) {
			list = ListNorvitiaAccountsSaveItems;
		}
		else {
			list = ListSaveItems;
		}

		for( int n=0;n<list.Count;n++) {
			SavegameItem item = list[n];
			
			if( item.ID == key) {
				
				list.Remove(item);
				break;
			}
		}
	}	
	
	/// <summary>
	/// Empties the in-memory lists only; PlayerPrefs keeps its data until SaveItems next writes the
	/// local list.
	/// </summary>
	public void ClearSavegameItems()
	{
		ListCloudSaveItems.Clear();
		ListSaveItems.Clear();
		ListNorvitiaAccountsSaveItems.Clear();
	}
}
