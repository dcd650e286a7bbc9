/*
 * Holds the player's saved state in memory and moves it to and from NorvitiaSave under fixed
 * "s."-prefixed keys. _Save writes the scalar settings and counters first, then the best level
 * times, the completed-level flags, the in-progress game, the recent custom words and the goals.
 * _Load reads the same keys back and chooses, key by key, between the given save type and
 * local-only storage. Best times live in two StoredLevelTimes tables saved as comma-separated
 * strings and merged across stores by keeping the smaller non-zero time. Hard-level stars are bit
 * sets merged by OR, and the in-progress game lives in a SavedGameplay struct.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Norvitia;

namespace Norvitia {
	
public class Savegame {

	public const int TIME_NOT_COMPLETED=999999;
	
	/// <summary>
	/// Because this is a struct held in a field, code changes members directly on savedGameplay;
	/// changing a copy would leave the saved state unchanged.
	/// </summary>
	public struct SavedGameplay {
		public int categoryID;
		public int levelID;
		public int seconds;
		public int hintsUsed;
		public int revealedWord1;
		public int revealedWord2;
		public bool isCustomGame;
		public bool showAnswerWords;
		
		public string savedCustomGame;
		public string savedFoundWords;
	}
	
	/// <summary>
	/// A fresh object starts at CurrentSaveVersion, but _Load replaces it with 0 when no
	/// "s.saveVersion" key is stored.
	/// </summary>
	public int saveVersion=CurrentSaveVersion; public const int CurrentSaveVersion=1;
	
	public bool firstLaunch=true;
	public int score=0;
	public int rateAskCount=0;
	bool _hideAnswerWords=true;
	/// <summary>
	/// Backed by _hideAnswerWords and stored as "s.hideAnswerWords". The field starts true, but
	/// _Load reads false when the key is missing.
	/// </summary>
	public bool GetSetHideAnswerWords {
		get { return _hideAnswerWords; }
		set { _hideAnswerWords=value; }
	}
	
	public int customGameDifficulty=1;
	public int customGameSize=1;
	
	public int lastDailyPuzzleCompleted=-1;
	
	public int lastUpdateCheck=-1;
	
	public int bestTimeCustomNormal=0;
	public int bestTimeCustomSmall=0;
	
	public int numPuzzlesCompleted=0;
	public int numPuzzlesPlayed=0;
	public int daysPlayed=0;
	
	public System.DateTime installDate;
	public System.DateTime lastPlayedDate;
	public bool rateShow=true;
	public bool hasRated=false;
	public bool optionsShowTimer=true;
	public bool optionsEnableNotifications=true;
	public bool optionsEnableFlashSelection=true;
	public bool optionsEnableColorThemeButton=true;
	public bool optionsGameCenter=false;
	public int optionsCurrentColorThemeId=0;
	
	public float lastShownFullscreenAd=0;
	public int groupShowAds=0;
	
	public bool hasShownTutorial=false;
	public bool hasShownHardLevelCategoryMessage=false;
	
	public int langId=-1;
	
	public bool hasVisitedShareScreen=false;
	public bool hasClickedShareFacebook=false;
	public bool hasClickedShareWebsite=false;
	public bool hasClickedShareNewsletter=false;
	public bool hasClickedShareMoreGames=false;
	
	/// <summary>
	/// The constructor argument is only the queue's starting capacity and does not limit its size.
	/// The 300-word cap is applied only by LoadUsedCustomWords.
	/// </summary>
	public Queue<string> usedCustomWords = new Queue<string>(NumStoredCustomWords); public const int NumStoredCustomWords=300;
	
	public bool firstTimeCustomConfirmMenu=true;
	
	
	/// <summary>
	/// Two separate tables under their own keys: one for the normal categories and one for hard
	/// levels, which uses a single row.
	/// </summary>
	public StoredLevelTimes storedLevelTimes=new StoredLevelTimes("s.scd.lt");
	public StoredLevelTimes storedLevelTimesHard=new StoredLevelTimes("s.scd.lth");
	
	/// <summary>
	/// Best completion times in seconds, in a category-by-level table where 0 means no time stored.
	/// The table is built by PrepareArray on first store or by Load from a saved string. saveKey is
	/// the storage key for both Load and Save.
	/// </summary>
	public class StoredLevelTimes {
		/// <summary>
		/// Normal tables have one row per stored category and 5 columns. The hard table has one row
		/// with one column per hard level.
		/// </summary>
		int[,] times;
		string saveKey=string.Empty;
		
		public StoredLevelTimes(string theSaveKey) {
			saveKey=theSaveKey;
		}
		
		public void StoreTime(int category, int level, int seconds) {
			// The array is sized lazily on first use. The hard-level category prepares the one-row
			// hard layout, then maps to row 0.
			if (!PrepareArray(category==GameBehavior.HardLevelCategory)) return; 
			if (category==GameBehavior.HardLevelCategory) category=0;
			if (category>=times.GetLength(0) || level>=times.GetLength(1)) {
				Debug.Log("StoredLevelTimes.StoreTime error: Category or Level id too large: "+category+", "+level);
				return;
			}
			// Keeps the fastest time. Starting from an empty cell (0), 80 is stored; a later 95 is
			// ignored; a later 60 replaces 80.
			if (seconds<times[category, level] || times[category, level]==0) {
				times[category, level]=seconds;
			}
		}
		
		public int GetTime(int category, int level) {
			if (category==GameBehavior.HardLevelCategory) category=0;
			// Negative or out-of-range ids, or a table not made yet, read as 0, the same as "no
			// time stored".
			if (times!=null && category>=0 && level>=0 && category<times.GetLength(0) && level<times.GetLength(1)) {
				return times[category, level];
			}
			return 0;
		}
		
		/// <summary>
		/// Builds the table only when it doesn't exist yet and the game behaviour is present. For
		/// hard levels it is 1 row by the hard-level count; otherwise it is one row per stored
		/// category by 5 columns. Returns false only when a normal table is needed but no
		/// categories are loaded yet, which makes StoreTime drop the time.
		/// </summary>
		public bool PrepareArray(bool isHardLevels) {
			if (times==null && Globals.gameBehavior!=null) {
				if (Globals.gameBehavior.storedCategories.Count>0 || isHardLevels) {
					times=new int[isHardLevels ? 1 : Globals.gameBehavior.storedCategories.Count, isHardLevels ? Globals.gameBehavior.storedHardLevels.levels.Count : 5];
					return true;
				} else return false;
			}
			return true;
		}
		
		/// <summary>
		/// Merge callback for two saved time strings. Each string is parsed into key-to-five-times
		/// entries, the two sets are joined by keeping the smaller positive time per slot, and the
		/// result is written back in the same format. Any exception, including the deliberate one
		/// for empty input, falls back to returning one of the raw strings.
		/// </summary>
		public string SpecialMergeFunction(string localString, string cloudString) {
			try {
				if (string.IsNullOrEmpty(localString) || string.IsNullOrEmpty(cloudString)) throw new Exception();
				
				/// import Cloud save to dictionary
				Dictionary<string, int[]> cloudDictionary = new Dictionary<string, int[]>();
				// In the cloud string, tokens that don't start with "PZ" are skipped. Each "PZ"
				// token is a key followed by exactly five values. A repeated key makes
				// Dictionary.Add throw, which sends the merge to the fallback.
				string[] lines = cloudString.Split(',');
				for (int j=0; j<lines.Length; j++) {
					if (lines[j]!=null && lines[j].StartsWith("PZ")) {
						string key=lines[j];
						int[] value=new int[5];
						for (int k=0; k<5; k++) {
							// j is advanced inside the value loop. If fewer than five tokens
							// follow a key, the index runs past the array, throws, and the
							// fallback is used.
							j++;
							value[k]=lines[j].TryParseInt(0);
						}
						cloudDictionary.Add(key, value);
					}
				}
				lines=null;
				
				/// import local save to dictionary
				Dictionary<string, int[]> localDictionary = new Dictionary<string, int[]>();
				lines=localString.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
				string splitChar="PZ";
				// For the hard-level table splitChar is empty, and StartsWith("") is true for
				// every token. So each local token is read as a key followed by five values.
				if (saveKey.Trim().Equals(Globals.savegame.storedLevelTimesHard.saveKey.Trim())) { splitChar=string.Empty; }
				for (int j=0; j<lines.Length; j++) {
					if (lines[j]!=null && lines[j].StartsWith(splitChar)) {
						string key=lines[j].Trim();
						int[] value=new int[5];
						for (int k=0; k<5; k++) {
							j++;
							value[k]=lines[j].TryParseInt(0);
						}
						localDictionary.Add(key, value);
					}  
					else {
						Debug.Log("SpecialMergeFunction Warning: Denne linjen skulle startet med kategorinavnet (PZ...). Vi regner her med 5 brett per kategori.");
						// One malformed local token aborts the whole merge, and the catch below
						// picks a raw string instead.
						throw new Exception();
					}
				}
				
				/// merge dictionaries (use wathever's longest as the basis)
				Dictionary<string, int[]> baseDictionary=cloudDictionary.Count>localDictionary.Count ? cloudDictionary : localDictionary;
				Dictionary<string, int[]> additionalDictionary=cloudDictionary.Count>localDictionary.Count ? localDictionary : cloudDictionary;
	
				// Example: base times [0,50,70,0,0] and additional times [40,60,0,0,0] for the
				// same key give [40,50,70,0,0]. Zeros in the additional entry never overwrite, and
				// keys found only in the smaller dictionary are dropped. When both have the same
				// number of entries, the local dictionary is the base.
				foreach (var baseItem in baseDictionary) {
					foreach (var aditionalItem in additionalDictionary) {
						if (baseItem.Key.Equals(aditionalItem.Key)) {
							for (int j=0; j<5; j++) {
								if (aditionalItem.Value[j]>0) {
									if (aditionalItem.Value[j]<baseItem.Value[j] || baseItem.Value[j]==0) {
										// This writes into the base entry's array in place. It is
										// allowed during the foreach because the dictionary's
										// structure does not change.
										baseItem.Value[j]=aditionalItem.Value[j];
									}
								}
							}
							// Keys are unique, so once a match is found there is no reason to scan
							// further.
							break;
						}
					}
				}
				
				/// export to string
				string returnValue=string.Empty;
				// Output is "key,t1,t2,t3,t4,t5," for each entry, in dictionary enumeration order,
				// with a trailing comma.
				foreach (var exportItem in baseDictionary) {
					returnValue+=exportItem.Key.Trim()+",";
					for (int j=0; j<5; j++) {
						returnValue+=exportItem.Value[j]+",";
					}
				}
				return returnValue;
				
			} catch  {
				// Fallback: if one string is empty, the other is returned; otherwise the longer
				// one is returned. When both have the same length, the local string wins.
				if (string.IsNullOrEmpty(localString)) {
					return cloudString;
				} else if (string.IsNullOrEmpty(cloudString)) {
					return localString;
				} else {
					return (cloudString.Length>localString.Length) ? cloudString : localString;
				}
			}
			
		}
		
		/// <summary>
		/// Fills the table from storage. For non-local save types, both the cloud and the accounts
		/// copies are read through SpecialMergeFunction. The non-empty or longer result is used,
		/// and on equal length the accounts copy wins. A string that fails IsValidString(3) leaves
		/// the current table untouched.
		/// </summary>
		public void Load(NorvitiaSave.SaveType saveType, bool isHardLevels) {
			// merge strings with visibility both ways if we are using automatic save type
			string stringCloud=string.Empty;
			string stringAccounts=string.Empty;
			string stringToUse=string.Empty;
			if (saveType!=NorvitiaSave.SaveType.Local) {
				stringCloud=NorvitiaSave.GetString(saveKey, "0", NorvitiaSave.SaveType.Cloud, SpecialMergeFunction);
				stringAccounts=NorvitiaSave.GetString(saveKey, "0", NorvitiaSave.SaveType.NorvitiaAccounts, SpecialMergeFunction);
				
				// we chose the longest string if one of them is empty
				if (string.IsNullOrEmpty(stringCloud)) stringToUse=stringAccounts;
				else if (string.IsNullOrEmpty(stringAccounts)) stringToUse=stringCloud;
				else if (stringCloud.Length>stringAccounts.Length) stringToUse=stringCloud;
				else stringToUse=stringAccounts;
			} else {
				stringToUse=NorvitiaSave.GetString(saveKey, "0", saveType, null);
			}
			
			if (stringToUse.IsValidString(3)) {
				List<int[]> categories=new List<int[]>(50);
				// Normal rows always have 5 levels. Hard data is read as one run of up to 2000
				// values.
				int numLevels=(isHardLevels) ? 2000 : 5;
				
				string[] results=stringToUse.Split(new char[]{','});
				
				int catIdx=0;
				int j=0;
				bool isDone=false;
				// Normal strings start each row with a category id, and the j++ at the top of the
				// loop skips it. Hard strings have no id, so starting at -1 makes the first read
				// land on index 0.
				if (isHardLevels) j=-1;
				while (!isDone) {
					
					j++;
					
					List<int> category=new List<int>();
					
					for (int k=0; k<numLevels; k++) {
						category.Add(results[j].TryParseInt(0));
						j++;
						if (isHardLevels && j>=results.Length) break;
					}
					categories.Add(category.ToArray());

					
					// The split leaves an empty token after the trailing comma, so the loop ends
					// when fewer than three tokens remain. Example:
					// "PZA,1,2,3,4,5,PZB,6,7,8,9,10," has 13 tokens. The first pass reads 1 to 5
					// and leaves j at 6. The second reads 6 to 10 and leaves j at 12, which is at
					// least 10, so two rows result.
					if (j >= (results.Length - 3)) {
						isDone=true;
					} else {
						catIdx++;
					}
					
				}
				
		
				// The table is rebuilt to the parsed size and replaces any table built earlier by
				// PrepareArray. Hard rows shorter than 2000 leave the rest of their cells at 0.
				times=new int[categories.Count, numLevels];
				for (catIdx=0; catIdx<categories.Count; catIdx++) {
					for (j=0; j<numLevels; j++) {
						if (isHardLevels && categories[0].Length<=j) break;
						times[catIdx, j]=categories[catIdx][j];
					}
				}
			}
		}
		
		/// <summary>
		/// Nothing is written while no table exists, so an unused table keeps whatever string is
		/// already stored.
		/// </summary>
		public void Save(bool isHardLevels) {
			if (times==null || times.GetLength(0)==0) return;
			string resultString=string.Empty;
			// Hard format is just the times, one per hard level, each followed by a comma. The
			// normal format puts each category's id before its times, matching what Load skips.
			if (isHardLevels) {
				for (int k=0; k<Globals.gameBehavior.storedHardLevels.levels.Count; k++) {
					resultString+=times[0,k]+",";
				}
			} else {
				for (int i=0; i<Globals.gameBehavior.storedCategories.Count; i++) {
					resultString+=Globals.gameBehavior.storedCategories[i].categoryID.Trim()+",";
					
					// Each category's level count must not exceed the row width of 5 set in
					// PrepareArray. A category with no row in a table loaded from an older save
					// is written with no times.
					for (int k=0; k<Globals.gameBehavior.storedCategories[i].levels.Count; k++) {
						resultString+=(i<times.GetLength(0) ? times[i,k] : 0)+",";
					}
					
				}
			}
			NorvitiaSave.SetString(saveKey, resultString, true);
		}
	}
	
	/// <summary>
	/// Merge callback for star bit strings. If either side fails IsValidString(2), the local string
	/// is kept when it is valid, and the cloud string otherwise. When both are valid, the result is
	/// the bitwise OR over 2000 bits: level 5 starred locally and level 9 starred in the cloud
	/// gives both starred. An invalid merged result becomes an empty string.
	/// </summary>
	string SpecialMergeLocalAndCloudStars(string localSave, string cloudSave) {
		if (!localSave.IsValidString(2) || !cloudSave.IsValidString(2)) {
			if (localSave.IsValidString(2)) return localSave;
			else return cloudSave;
		}
			
		BitStore localBitStore = new BitStore(2000);
		localBitStore.LoadSaveString(localSave);
			
		BitStore cloudBitStore = new BitStore(2000);
		cloudBitStore.LoadSaveString(cloudSave);
			
		BitStore resultBitStore = new BitStore(2000);
		for (int i=0; i<2000; i++) {
			if (localBitStore.GetBit(i) || cloudBitStore.GetBit(i)) resultBitStore.SetBit(i,true); else resultBitStore.SetBit(i,false);
		}
			
		string merged = resultBitStore.GetSaveString();
			
		if (merged.IsValidString(2)) {
			return merged;
		} else {
			Debug.Log("Warning SpecialMergeLocalAndCloudStars() - invalid merged string");
			return string.Empty;
		}
			

	}
	
	#region CompletedLevels()
	///// CompletedLevels save/load -->
	
	public class CompletedLevels {
		public string category;
		public bool[] levelsCompleted;
		
		public CompletedLevels() {
		}
	}
	
	/// <summary>
	/// Null until LoadCompletedCategories builds it. SaveCompletedLevels and SetLevelAsCompleted
	/// read it without a null check, so _Load must run before them.
	/// </summary>
	public List<CompletedLevels> completedCategories;
	/// <summary>
	/// One bit per hard level, indexed by level number. Star1 and Star2 are tracked separately and
	/// chosen in SetLevelAsCompleted.
	/// </summary>
	public BitStore bsHardLevelsStar1 = new BitStore(2000);
	public BitStore bsHardLevelsStar2 = new BitStore(2000);
	
	
	/// <summary>
	/// Rebuilds completedCategories from the "s.cc.{i}" keys and then loads both hard-level star
	/// bit sets. The list is replaced even if the stored count is 0.
	/// </summary>
	void LoadCompletedCategories(NorvitiaSave.SaveType saveType) {
		int numCompletedCategories = NorvitiaSave.GetInt("s.numCompletedCategories",0,saveType, NorvitiaSave.OverwriteWith.Highest);

		completedCategories = new List<CompletedLevels>();
		if (numCompletedCategories > 0) {
			for (int i=0; i<numCompletedCategories; i++) {
				CompletedLevels newCc = new CompletedLevels();
				newCc.category = NorvitiaSave.GetString("s.cc."+i+".cname",string.Empty,saveType,null);
				// Entries with a short name or a zero level count are skipped. The list index can
				// then differ from the stored index i, and the next SaveCompletedLevels renumbers
				// the entries from 0.
				if (!newCc.category.IsValidString(3)) {
					Debug.Log("LoadCompletedCategories() warning: Broken savegame (I): "+newCc.category+"; "+i);
					continue;
				}
				
				int cLen = NorvitiaSave.GetInt("s.cc."+i+".lvlsLength",0,saveType, NorvitiaSave.OverwriteWith.Highest);
				if (cLen == 0) {
					Debug.Log("LoadCompletedCategories() warning: Broken savegame (II) numLevels is 0: "+i);
					continue;
				}
				
				newCc.levelsCompleted = new bool[cLen];
				for (int j=0; j<newCc.levelsCompleted.Length;j++) {
					newCc.levelsCompleted[j] = NorvitiaSave.GetBool("s.cc."+i+".lvl."+j,false,saveType, NorvitiaSave.OverwriteWith.Highest);
				}
				
				completedCategories.Add(newCc);
			}
			
		}
		
		// Both star strings are read through SpecialMergeLocalAndCloudStars, so stars earned in
		// either store survive.
		bsHardLevelsStar1.LoadSaveString(NorvitiaSave.GetString("s.bsHLs1",string.Empty,saveType, SpecialMergeLocalAndCloudStars));
		bsHardLevelsStar2.LoadSaveString(NorvitiaSave.GetString("s.bsHLs2",string.Empty,saveType, SpecialMergeLocalAndCloudStars));
		
	}
	
	
	/// <summary>
	/// Writes the count, then each entry's name, length and one bool key per level, numbered by
	/// list position, and finally both star strings.
	/// </summary>
	void SaveCompletedLevels() {
		NorvitiaSave.SetInt("s.numCompletedCategories",completedCategories.Count,true);
		for (int i=0; i<completedCategories.Count; i++) {
			NorvitiaSave.SetString("s.cc."+i+".cname",completedCategories[i].category,true);
			NorvitiaSave.SetInt("s.cc."+i+".lvlsLength",completedCategories[i].levelsCompleted.Length,true);
			for (int j=0; j<completedCategories[i].levelsCompleted.Length;j++) {
				NorvitiaSave.SetBool("s.cc."+i+".lvl."+j,completedCategories[i].levelsCompleted[j],true);
			}
		}
		
		NorvitiaSave.SetString("s.bsHLs1",bsHardLevelsStar1.GetSaveString(),true);
		NorvitiaSave.SetString("s.bsHLs2",bsHardLevelsStar2.GetSaveString(),true);
	}
	
	/// <summary>
	/// Removes only the per-level flags and the two star strings from storage. The count, name and
	/// length keys and the in-memory lists stay as they are.
	/// </summary>
	public void ResetCompletedLevels() {
		if (completedCategories!=null) {
			for (int i=0; i<completedCategories.Count; i++) {
				for (int j=0; j<completedCategories[i].levelsCompleted.Length;j++) {
					NorvitiaSave.DeleteKey("s.cc."+i+".lvl."+j);
				}
			}
		}
		NorvitiaSave.DeleteKey("s.bsHLs1");
		NorvitiaSave.DeleteKey("s.bsHLs2");
	}
	
	/// <summary>
	/// Returns the level's previous completed state and, unless dontsSetOnlyGet is true, marks it
	/// completed. Calling it twice on a fresh level returns false, then true. An unknown category
	/// or an out-of-range level returns false and changes nothing.
	/// </summary>
	public bool SetLevelAsCompleted(string categoryID, int levelNo, bool dontsSetOnlyGet=false, bool isHardLevelStar2=false) {
		// The hard-level category uses the star bit sets instead of the list, with levelNo as the
		// bit index.
		if (categoryID.Trim().Equals("PZ HARDLEVELS")) {
			BitStore theBS = bsHardLevelsStar1;
			if (isHardLevelStar2) theBS=bsHardLevelsStar2;
							
			bool returnValue = theBS.GetBit(levelNo);
			if (!dontsSetOnlyGet) theBS.SetBit(levelNo, true);
			return returnValue;
		} 
		
		// The first category whose trimmed id matches and whose range covers levelNo is used.
		for (int i=0; i<completedCategories.Count; i++) {
			if (completedCategories[i].category.Trim().Equals(categoryID.Trim())) {
				if (levelNo<completedCategories[i].levelsCompleted.Length && levelNo>=0) {
					bool returnValue = completedCategories[i].levelsCompleted[levelNo];
					if (!dontsSetOnlyGet) completedCategories[i].levelsCompleted[levelNo]=true;
					return returnValue;
				}
			}
		}
		return false;
	}
	///// <-- CompletedLevels save/load
	#endregion
	
	
	public string shownUpdateMessage;
	
	public bool xeno=false;
	public bool pack1=false;
	public bool pack2=false;
	
	/// <summary>
	/// A 1000-bit set that is saved and loaded through local storage only. All bits are set on
	/// first launch.
	/// </summary>
	public BitStore bsSelectedCategories = new BitStore(1000);
	
	
	public int androidWeeklyNotificationId=-1;
	public int androidWeeklyNotificationId10=-1;
	public int androidWeeklyNotificationId14=-1;
	public int androidDailyNotificationId=-1;
	
	public bool showAnswerWordsHard=false;
	
	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so the group is 0 or 1. It writes to
	/// Globals.savegame rather than to this instance, and logs "Yes" for group 1.
	/// </summary>
	public void SetGroupShowAds() {
		Globals.savegame.groupShowAds=UnityEngine.Random.Range(0,2);
		Globals.adminBehavior.AnalyticsLogEvent("Group Show Ads", Globals.savegame.groupShowAds==1 ? "Yes" : "No");
	}
		
	#region Save/Load -->

	/// <summary>
	/// The scalar keys are written first, then the sub-stores in a fixed order. Goals are saved
	/// only when a goal behaviour exists, under GoalSaveStringPrefix.
	/// </summary>
	public void _Save() {
		NorvitiaSave.SetInt("s.langId",langId, true);
			NorvitiaSave.SetInt("s.saveVersion",saveVersion, true);
			NorvitiaSave.SetInt("s.score",score, true);
			
			NorvitiaSave.SetInt("s.rateAskCount",rateAskCount, true);
			NorvitiaSave.SetInt("s.customGameDifficulty",customGameDifficulty, true);
			NorvitiaSave.SetInt("s.customGameSize",customGameSize, true);
			NorvitiaSave.SetInt("s.optionsCurrentColorThemeId",optionsCurrentColorThemeId, true);
			
			NorvitiaSave.SetInt("s.lastDailyPuzzleCompleted",lastDailyPuzzleCompleted, true);
			
			NorvitiaSave.SetInt("s.bestTimeCustomNormal",bestTimeCustomNormal, true);
			NorvitiaSave.SetInt("s.bestTimeCustomSmall",bestTimeCustomSmall, true);
			
			NorvitiaSave.SetInt("s.numPuzzlesCompleted",numPuzzlesCompleted, true);
			NorvitiaSave.SetInt("s.numPuzzlesPlayed",numPuzzlesPlayed, true);
			NorvitiaSave.SetInt("s.daysPlayed",daysPlayed, true);
			
			NorvitiaSave.SetFloat("s.lastShownFullscreenAd",lastShownFullscreenAd);
			
			NorvitiaSave.SetInt("s.lastUpdateCheck",lastUpdateCheck, true);
			
			NorvitiaSave.SetInt("s.groupShowAds",groupShowAds, true);
			
			NorvitiaSave.SetInt("s.androidWeeklyNotificationId",androidWeeklyNotificationId, true);
			NorvitiaSave.SetInt("s.androidWeeklyNotificationId10",androidWeeklyNotificationId10, true);
			NorvitiaSave.SetInt("s.androidWeeklyNotificationId14",androidWeeklyNotificationId14, true);
			NorvitiaSave.SetInt("s.androidDailyNotificationId",androidDailyNotificationId, true);
			
			NorvitiaSave.SetBool("s.firstLaunch",firstLaunch, true);
			
			NorvitiaSave.SetBool("s.rateShow",rateShow, true);
			NorvitiaSave.SetBool("s.hasRated",hasRated, true);
			
			NorvitiaSave.SetBool("s.optionsShowTimer",optionsShowTimer, true);
			NorvitiaSave.SetBool("s.optionsEnableNotifications",optionsEnableNotifications, true);
			NorvitiaSave.SetBool("s.optionsEnableFlashSelection",optionsEnableFlashSelection, true);
			NorvitiaSave.SetBool("s.optionsEnableColorThemeButton",optionsEnableColorThemeButton, true);
			
			NorvitiaSave.SetBool("s.optionsGameCenter",optionsGameCenter);
			
			NorvitiaSave.SetBool("s.hasShownTutorial",hasShownTutorial, true);
			NorvitiaSave.SetBool("s.hasShownHardLevelCategoryMessage",hasShownHardLevelCategoryMessage, true);
			
			NorvitiaSave.SetBool("s.sg.showAnswerWordsHard",showAnswerWordsHard);
			
			NorvitiaSave.SetBool("s.hideAnswerWords",_hideAnswerWords, true);
			
			NorvitiaSave.SetBool("s.pack1",pack1, true);
			NorvitiaSave.SetBool("s.pack2",pack2, true);
		
			NorvitiaSave.SetBool("s.xeno",xeno, true);
			
			NorvitiaSave.SetBool("s.hasVisitedShareScreen",hasVisitedShareScreen, true);
			NorvitiaSave.SetBool("s.hasClickedShareFacebook",hasClickedShareFacebook, true);
			NorvitiaSave.SetBool("s.hasClickedShareWebsite",hasClickedShareWebsite, true);
			NorvitiaSave.SetBool("s.hasClickedShareNewsletter",hasClickedShareNewsletter, true);
			NorvitiaSave.SetBool("s.hasClickedShareMoreGames",hasClickedShareMoreGames, true);
			
			NorvitiaSave.SetBool("s.firstTimeCustomConfirmMenu",firstTimeCustomConfirmMenu);
			
			NorvitiaSave.SetString("s.shownUpdateMessage",shownUpdateMessage, true);
			NorvitiaSave.SetString("s.bits.bsSelectedCategories",bsSelectedCategories.GetSaveString());
			
			// Dates are packed as year*10000 + month*100 + day. _Load unpacks this layout.
			NorvitiaSave.SetInt("s.installDate",installDate.Year*10000+installDate.Month*100+installDate.Day, true);
			NorvitiaSave.SetInt("s.lastPlayedDate",lastPlayedDate.Year*10000+lastPlayedDate.Month*100+lastPlayedDate.Day, true);
			
			
			storedLevelTimes.Save(false);
			storedLevelTimesHard.Save(true);
			
			SaveCompletedLevels();
			
			SaveGameplay();
			SaveUsedCustomWords();
			
			if (Globals.goalBehavior!=null) {
				Globals.goalBehavior.Save(GoalSaveStringPrefix);
			}
	}
	
	
	/// <summary>
	/// Joins the queued words with a trailing comma, in queue order from oldest to newest.
	/// </summary>
	void SaveUsedCustomWords() {
		string tstr=string.Empty;
		foreach (string str in usedCustomWords) {
			tstr+=str+',';
		}
		NorvitiaSave.SetString("s.usedCustomWords",tstr, true);
	}
	
	/// <summary>
	/// Adds to the queue already in memory without clearing it. Words that fail IsValidString(3)
	/// are dropped, and adding stops once the queue holds 300.
	/// </summary>
	void LoadUsedCustomWords(NorvitiaSave.SaveType saveType) {
		string usedCustomWordsString = NorvitiaSave.GetString("s.usedCustomWords", string.Empty, saveType, null);
		if (usedCustomWordsString.IsValidString(3)) {
			string[] words = usedCustomWordsString.Split(',');
			if (words!=null) {
				for (int i=0; i<words.Length; i++) {
					if (words[i].IsValidString(3) && usedCustomWords.Count<NumStoredCustomWords) usedCustomWords.Enqueue(words[i]);
				}
			}
		}
	}
	
	#region GameplaySave
	/// GameplaySave
	
	public SavedGameplay savedGameplay;
	
	/// <summary>
	/// The daily and hard-level categories count as a saved game even with a negative level. A
	/// custom game needs a string of valid length 5.
	/// </summary>
	public bool HasGameplaySave() {
		if (savedGameplay.categoryID>=0 && savedGameplay.levelID>=0) {
			return true;
		} else if (savedGameplay.categoryID==GameBehavior.DailyPuzzleCategory || savedGameplay.categoryID==GameBehavior.HardLevelCategory) {
			return true;
		} else if (savedGameplay.isCustomGame && savedGameplay.savedCustomGame.IsValidString(5)) {
			return true;
		} else return false;
	}
	
	/// <summary>
	/// Writes the in-progress game only when HasGameplaySave accepts it. Otherwise it writes an
	/// empty state with -1 ids, so LoadGameplay finds no saved game.
	/// </summary>
	public void SaveGameplay() {
		if (HasGameplaySave()) {
			// A custom game is stored with -1 ids, and LoadGameplay then uses its string instead.
			// A normal game clears the custom string and always saves showWords as true.
			if (savedGameplay.isCustomGame) {
				NorvitiaSave.SetString("s.savedCustomGame",savedGameplay.savedCustomGame);
				NorvitiaSave.SetInt("s.sg.categoryID",-1);
				NorvitiaSave.SetInt("s.sg.levelID",-1);
				NorvitiaSave.SetBool("s.sg.showWords",savedGameplay.showAnswerWords);
			} else {
				NorvitiaSave.SetString("s.savedCustomGame",string.Empty);
				NorvitiaSave.SetInt("s.sg.categoryID",savedGameplay.categoryID);
				NorvitiaSave.SetInt("s.sg.levelID",savedGameplay.levelID);
				NorvitiaSave.SetBool("s.sg.showWords",true);
			}
			NorvitiaSave.SetInt("s.sg.revealedWord1",savedGameplay.revealedWord1);
			NorvitiaSave.SetInt("s.sg.revealedWord2",savedGameplay.revealedWord2);
			NorvitiaSave.SetInt("s.sg.hintsUsed",savedGameplay.hintsUsed);
			// The timer value comes from the live gameplay menu, not from savedGameplay.seconds.
			NorvitiaSave.SetInt("s.sg.timerSeconds",Globals.menuGameplay.GetTimerSeconds());
			NorvitiaSave.SetBool("s.sg.isCustomGame",savedGameplay.isCustomGame);
			NorvitiaSave.SetString("s.sg.savedFoundWords",savedGameplay.savedFoundWords);
		} else {
			NorvitiaSave.SetString("s.savedCustomGame",string.Empty);
			NorvitiaSave.SetInt("s.sg.categoryID",-1);
			NorvitiaSave.SetInt("s.sg.levelID",-1);
			NorvitiaSave.SetBool("s.sg.isCustomGame",false);
			NorvitiaSave.SetInt("s.sg.fw.num",0);
			NorvitiaSave.SetInt("s.sg.timerSeconds",0);
			NorvitiaSave.SetBool("s.sg.showWords",true);
		}
	}
	
	
	/// <summary>
	/// Reads the stored game into savedGameplay. These reads pass no save type.
	/// </summary>
	public void LoadGameplay() {
		savedGameplay.savedCustomGame=NorvitiaSave.GetString("s.savedCustomGame",string.Empty);
		savedGameplay.isCustomGame=NorvitiaSave.GetBool("s.sg.isCustomGame");
		savedGameplay.seconds=NorvitiaSave.GetInt("s.sg.timerSeconds");
		savedGameplay.hintsUsed=NorvitiaSave.GetInt("s.sg.hintsUsed");
		savedGameplay.showAnswerWords=NorvitiaSave.GetBool("s.sg.showWords",true);
		savedGameplay.revealedWord1=NorvitiaSave.GetInt("s.sg.revealedWord1",-1);
		savedGameplay.revealedWord2=NorvitiaSave.GetInt("s.sg.revealedWord2",-1);
		
		// The custom game wins only when its string is valid and the flag is set. Both ids are
		// then forced to -1, whatever is stored.
		if (savedGameplay.savedCustomGame.IsValidString(5) && savedGameplay.isCustomGame) {
			savedGameplay.categoryID=-1;
			savedGameplay.levelID=-1;
		} else {
			savedGameplay.categoryID=NorvitiaSave.GetInt("s.sg.categoryID",-1);
			savedGameplay.levelID=NorvitiaSave.GetInt("s.sg.levelID",-1);
		}
			
		// Found words are read only for a recognised save and default to "0". Otherwise the
		// previous in-memory value is kept.
		if (HasGameplaySave()) {
			savedGameplay.savedFoundWords=NorvitiaSave.GetString("s.sg.savedFoundWords","0");
		}

	}
	
	/// <summary>
	/// Resets the in-memory state only. Storage is changed when SaveGameplay or _Save runs next.
	/// </summary>
	public void ClearExistingGameplaySave() {
		savedGameplay.savedCustomGame=string.Empty;
		savedGameplay.categoryID=-1;
		savedGameplay.levelID=-1;
		savedGameplay.isCustomGame=false;
		savedGameplay.savedFoundWords=string.Empty;
		savedGameplay.seconds=0;
		savedGameplay.hintsUsed=0;
		savedGameplay.showAnswerWords=true;
		savedGameplay.revealedWord1=-1;
		savedGameplay.revealedWord2=-1;
	}
	
	/// <-- GameplaySave
	#endregion
	
	
	public const string GoalSaveStringPrefix="s.goals.";
	
	/// <summary>
	/// Reads every setting back, then the sub-stores, then decodes the dates. The first-launch
	/// defaults are applied last. Several keys always use local storage whatever saveType is
	/// passed.
	/// </summary>
	public void _Load(NorvitiaSave.SaveType saveType) {
		langId=NorvitiaSave.GetInt("s.langId",-1, saveType);
		
		saveVersion=NorvitiaSave.GetInt("s.saveVersion",0, saveType, NorvitiaSave.OverwriteWith.Highest);
		score=NorvitiaSave.GetInt("s.score",0, saveType, NorvitiaSave.OverwriteWith.Highest);
		
		rateAskCount=NorvitiaSave.GetInt("s.rateAskCount",0, saveType, NorvitiaSave.OverwriteWith.Highest);
		
		customGameDifficulty=NorvitiaSave.GetInt("s.customGameDifficulty",1, saveType);
		customGameSize=NorvitiaSave.GetInt("s.customGameSize",1, saveType);
		optionsCurrentColorThemeId=NorvitiaSave.GetInt("s.optionsCurrentColorThemeId",0, saveType);
		
		lastDailyPuzzleCompleted=NorvitiaSave.GetInt("s.lastDailyPuzzleCompleted",-1, saveType);
		
		bestTimeCustomNormal=NorvitiaSave.GetInt("s.bestTimeCustomNormal",0, saveType);
		bestTimeCustomSmall=NorvitiaSave.GetInt("s.bestTimeCustomSmall",0, saveType);
		
		numPuzzlesCompleted=NorvitiaSave.GetInt("s.numPuzzlesCompleted",0, saveType, NorvitiaSave.OverwriteWith.Highest);
		// A missing played count defaults to the completed count just read, so numPuzzlesCompleted
		// must be loaded first.
		numPuzzlesPlayed=NorvitiaSave.GetInt("s.numPuzzlesPlayed",numPuzzlesCompleted, saveType, NorvitiaSave.OverwriteWith.Highest);
		daysPlayed=NorvitiaSave.GetInt("s.daysPlayed",1, saveType, NorvitiaSave.OverwriteWith.Highest);
		
		// A missing ad timestamp defaults to the current time in seconds.
		lastShownFullscreenAd=NorvitiaSave.GetFloat("s.lastShownFullscreenAd",Globals.GetDateTimeNowAsSecs(),NorvitiaSave.SaveType.Local);
		
		lastUpdateCheck=NorvitiaSave.GetInt("s.lastUpdateCheck",Globals.VERSIONCODE,NorvitiaSave.SaveType.Local);
		
		groupShowAds=NorvitiaSave.GetInt("s.groupShowAds",1,saveType);
		
		androidWeeklyNotificationId=NorvitiaSave.GetInt("s.androidWeeklyNotificationId",-1,NorvitiaSave.SaveType.Local);
		androidWeeklyNotificationId10=NorvitiaSave.GetInt("s.androidWeeklyNotificationId10",-1,NorvitiaSave.SaveType.Local);
		androidWeeklyNotificationId14=NorvitiaSave.GetInt("s.androidWeeklyNotificationId14",-1,NorvitiaSave.SaveType.Local);
		androidDailyNotificationId=NorvitiaSave.GetInt("s.androidDailyNotificationId",-1,NorvitiaSave.SaveType.Local);
		
		shownUpdateMessage=NorvitiaSave.GetString("s.shownUpdateMessage",Globals.UPDATE_VERSION,NorvitiaSave.SaveType.Local);
		bsSelectedCategories.LoadSaveString(NorvitiaSave.GetString("s.bits.bsSelectedCategories",string.Empty,NorvitiaSave.SaveType.Local));
		
		firstLaunch=NorvitiaSave.GetBool("s.firstLaunch",true,saveType);
		
		rateShow=NorvitiaSave.GetBool("s.rateShow",true,saveType);
		hasRated=NorvitiaSave.GetBool("s.hasRated",false,saveType);
		
		optionsShowTimer=NorvitiaSave.GetBool("s.optionsShowTimer",false,saveType);
		optionsEnableNotifications=NorvitiaSave.GetBool("s.optionsEnableNotifications",true,saveType);
		optionsEnableFlashSelection=NorvitiaSave.GetBool("s.optionsEnableFlashSelection",true,saveType);
		optionsEnableColorThemeButton=NorvitiaSave.GetBool("s.optionsEnableColorThemeButton",true,saveType);
		
		optionsGameCenter=NorvitiaSave.GetBool("s.optionsGameCenter",false,saveType);
		
		hasShownTutorial=NorvitiaSave.GetBool("s.hasShownTutorial",false, saveType);
		hasShownHardLevelCategoryMessage=NorvitiaSave.GetBool("s.hasShownHardLevelCategoryMessage",false, saveType);
		
		_hideAnswerWords=NorvitiaSave.GetBool("s.hideAnswerWords",false, saveType);
		
		showAnswerWordsHard=NorvitiaSave.GetBool("s.sg.showAnswerWordsHard",true, NorvitiaSave.SaveType.Local, NorvitiaSave.OverwriteWith.CurrentSavetype);
		
		hasVisitedShareScreen=NorvitiaSave.GetBool("s.hasVisitedShareScreen",false, saveType, NorvitiaSave.OverwriteWith.Highest);
		hasClickedShareFacebook=NorvitiaSave.GetBool("s.hasClickedShareFacebook",false, saveType, NorvitiaSave.OverwriteWith.Highest);
		hasClickedShareMoreGames=NorvitiaSave.GetBool("s.hasClickedShareMoreGames",false, saveType, NorvitiaSave.OverwriteWith.Highest);
		hasClickedShareNewsletter=NorvitiaSave.GetBool("s.hasClickedShareNewsletter",false, saveType, NorvitiaSave.OverwriteWith.Highest);
		hasClickedShareWebsite=NorvitiaSave.GetBool("s.hasClickedShareWebsite",false, saveType, NorvitiaSave.OverwriteWith.Highest);
		
		
		firstTimeCustomConfirmMenu=NorvitiaSave.GetBool("s.firstTimeCustomConfirmMenu",true, saveType, NorvitiaSave.OverwriteWith.Highest);
		
		// The sub-stores are loaded after the scalars. The gameplay load relies on nothing above
		// it.
		storedLevelTimes.Load(saveType, false);
		storedLevelTimesHard.Load(saveType, true);
		
		LoadCompletedCategories(saveType);
		LoadGameplay();
		LoadUsedCustomWords(saveType);
		
		xeno=NorvitiaSave.GetBool("s.xeno",false, saveType, NorvitiaSave.OverwriteWith.Highest);
		pack1=NorvitiaSave.GetBool("s.pack1",false, saveType, NorvitiaSave.OverwriteWith.Highest);
		pack2=NorvitiaSave.GetBool("s.pack2",false, saveType, NorvitiaSave.OverwriteWith.Highest);
		
		int tmpDate = NorvitiaSave.GetInt("s.installDate",0,saveType, NorvitiaSave.OverwriteWith.Lowest);
		if (tmpDate==0) {
			installDate = System.DateTime.Now.Date;
		} else {
			// Unpacks year*10000 + month*100 + day: the remainder mod 100 is the day. After
			// subtracting it, the remainder mod 10000 divided by 100 is the month, and what is
			// left divided by 10000 is the year. A stored 0 means today's date.
			int tmpDay = tmpDate % 100;
			tmpDate-=tmpDay;
			int tmpMonth = tmpDate % 10000;
			tmpDate-=tmpMonth;
			tmpMonth/=100;
			int tmpYear = tmpDate / 10000;
				
			installDate=new System.DateTime(tmpYear,tmpMonth,tmpDay);
		}
		
		tmpDate = NorvitiaSave.GetInt("s.lastPlayedDate",0,saveType, NorvitiaSave.OverwriteWith.Highest);
		if (tmpDate==0) {
			lastPlayedDate = System.DateTime.Now.Date;
		} else {
			int tmpDay = tmpDate % 100;
			tmpDate-=tmpDay;
			int tmpMonth = tmpDate % 10000;
			tmpDate-=tmpMonth;
			tmpMonth/=100;
			int tmpYear = tmpDate / 10000;
				
			lastPlayedDate=new System.DateTime(tmpYear,tmpMonth,tmpDay);
		}
		
		// firstLaunch was read earlier in this method. This block must come after
		// LoadCompletedCategories, because it overrides the star bits that were just loaded and
		// selects all categories.
		if (firstLaunch) {
			bsSelectedCategories.SetAllBits(true);
			
			bsHardLevelsStar1.SetAllBits(false);
			bsHardLevelsStar2.SetAllBits(false);
		}
	}
	#endregion
	
	
}
}
