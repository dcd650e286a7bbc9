/*
 * Builds and runs a word search board. Awake reads the puzzle file into categories, makes sure the
 * save has a completion entry and time tables for them, and picks the colour theme. A game starts
 * from a fixed-seed stored, daily or hard puzzle, from a random custom puzzle, or from a save.
 * MakePuzzle and PlaceWord fill the shared grid and puzzleWords list, and ShowPuzzle draws them.
 * The pointer methods and Update then track a straight-line selection, EndSelection marks words
 * found, and FinishPuzzle records times, stars and completion. The found-words string, the
 * highlighters and the word list slots all use puzzleWords' alphabetical order, so that order must
 * stay stable between saving and resuming.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using Norvitia;
using UnityEngine;

/// <summary>
/// The word search board: loads the puzzle data, builds stored, daily, hard and custom puzzles,
/// handles selecting words on the letter grid, and saves, resumes and finishes the running puzzle.
/// </summary>
public class GameBehavior : NorvitiaMonoBehaviour
{
    public class ColorTheme
    {
        public string textID;
        public Color background;
        public Color letters;
        public Color selectedWordBackground;
        public Color selectedWord;
        public Color wordList;
        public Color wordListLetters;
        public Color highlighter;
        public Color highlighterSelected;
        public Color buttons;

        /// <summary>
        /// The panels colour is written to selectedWordBackground, wordList and buttons, so those
        /// three always match in a theme made here.
        /// </summary>
        public ColorTheme(string textID, Color background, Color letters, Color panels, Color selectedWord, Color wordListLetters, Color highlighter, Color highlighterSelected)
        {
            this.textID = textID;
            this.background = background;
            this.letters = letters;
            this.selectedWordBackground = panels;
            this.selectedWord = selectedWord;
            this.wordList = panels;
            this.wordListLetters = wordListLetters;
            this.highlighter = highlighter;
            this.highlighterSelected = highlighterSelected;
            this.buttons = panels;
        }
    }

    /// <summary>
    /// A category of puzzles.txt. Each level is the seed its words and grid are made from, so a
    /// level is the same puzzle every time it is played.
    /// </summary>
    public class StoredCategory
    {
        /// <summary>
        /// The bracketed name from the file. It is the key for the save's completedCategories and
        /// for the text lookup in GetCategoryNameForPuzzleWord.
        /// </summary>
        public string categoryID;
        /// <summary>
        /// For file categories this is the position in storedCategories, so
        /// storedCategories[categoryHashID] finds the category again. The hard levels use
        /// HardLevelCategory instead.
        /// </summary>
        public int categoryHashID;
        /// <summary>
        /// 0 to 3, read by CheckCategoryAvailability; daily puzzles only draw from type 0.
        /// </summary>
        public int categoryType;
        public List<string> words = new List<string>();
        /// <summary>
        /// One seed per level, in level order, so levels[level] is the seed MakePuzzle is given.
        /// </summary>
        public List<int> levels = new List<int>();
        public CategoryItemBehavior itemBehavior;

        /// <summary>
        /// Levels get consecutive seeds from firstSeed; for example, numLevels 5 with firstSeed
        /// 3000 gives 3000 to 3004.
        /// </summary>
        public StoredCategory(string categoryID, int categoryHashID, int numLevels, int firstSeed)
        {
            this.categoryID = categoryID;
            this.categoryHashID = categoryHashID;
            for (int i = 0; i < numLevels; i++)
            {
                levels.Add(firstSeed + i);
            }
        }
    }

    /// <summary>
    /// One word in the running puzzle. x and y are its first cell, direction is a row of
    /// Directions, and category is the categoryHashID it came from.
    /// </summary>
    class PuzzleWord
    {
        public string word;
        public int category;
        public int x;
        public int y;
        public int direction;
        public bool found;
        public bool revealed;
    }

    /// <summary>
    /// Both are negative, so they can never equal a file category's hash ID, which counts from 0.
    /// </summary>
    public const int DailyPuzzleCategory = -100;
    public const int HardLevelCategory = -101;
    /// <summary>
    /// Also the size of grid and of the letter objects. A small board uses only the top-left 8 by 8
    /// cells of the same arrays.
    /// </summary>
    const int BoardSize = 11;
    const int SmallBoardSize = 8;
    /// <summary>
    /// Daily level n is made from seed 100000 + n and hard level n from 200000 + n. File categories
    /// use (index + 1) * 1000 + level, which stays below these until the 99th category.
    /// </summary>
    const int DailySeed = 100000;
    const int HardSeed = 200000;

    // Right, down, down-right, up-right (the forward ones), then the same reversed. Grid y grows
    // downwards, row 0 is the top row.
    static readonly int[,] Directions = { { 1, 0 }, { 0, 1 }, { 1, 1 }, { 1, -1 }, { -1, 0 }, { 0, -1 }, { -1, -1 }, { -1, 1 } };

    /// <summary>
    /// The 27 word list slots; 27 is also the hard level word count, the largest puzzle made here.
    /// </summary>
    public tk2dTextMesh textPuzzleWord1;
    public tk2dTextMesh textPuzzleWord2;
    public tk2dTextMesh textPuzzleWord3;
    public tk2dTextMesh textPuzzleWord4;
    public tk2dTextMesh textPuzzleWord5;
    public tk2dTextMesh textPuzzleWord6;
    public tk2dTextMesh textPuzzleWord7;
    public tk2dTextMesh textPuzzleWord8;
    public tk2dTextMesh textPuzzleWord9;
    public tk2dTextMesh textPuzzleWord10;
    public tk2dTextMesh textPuzzleWord11;
    public tk2dTextMesh textPuzzleWord12;
    public tk2dTextMesh textPuzzleWord13;
    public tk2dTextMesh textPuzzleWord14;
    public tk2dTextMesh textPuzzleWord15;
    public tk2dTextMesh textPuzzleWord16;
    public tk2dTextMesh textPuzzleWord17;
    public tk2dTextMesh textPuzzleWord18;
    public tk2dTextMesh textPuzzleWord19;
    public tk2dTextMesh textPuzzleWord20;
    public tk2dTextMesh textPuzzleWord21;
    public tk2dTextMesh textPuzzleWord22;
    public tk2dTextMesh textPuzzleWord23;
    public tk2dTextMesh textPuzzleWord24;
    public tk2dTextMesh textPuzzleWord25;
    public tk2dTextMesh textPuzzleWord26;
    public tk2dTextMesh textPuzzleWord27;

    public tk2dTextMesh textSelectedWord;
    public tk2dSlicedSprite highlightImage;
    /// <summary>
    /// Slot i highlights puzzleWords[i]; ShowPuzzle walks the whole array and hides the slots that
    /// have no found word.
    /// </summary>
    public tk2dSlicedSprite[] wordHighlighters;
    public tk2dSlicedSprite spriteFadeBackground;
    public GameObject goHiddenWordsFinishBonus;
    public GameObject goTutorial;
    public tk2dTextMesh textTutorial;

    /// <summary>
    /// Filled by LoadPuzzles in file order, so index and categoryHashID are the same.
    /// </summary>
    public List<StoredCategory> storedCategories { get; private set; }
    public StoredCategory storedHardLevels { get; private set; }
    public List<ColorTheme> colorThemes { get; private set; }
    [NonSerialized]
    public ColorTheme currentColorTheme;

    /// <summary>
    /// Only set for stored, daily and hard puzzles; a custom game leaves the previous value here,
    /// which is why IsHardLevel also checks isCustomGame.
    /// </summary>
    [NonSerialized]
    public int currentPuzzleCategoryId;
    [NonSerialized]
    public int currentPuzzleLevelId;
    /// <summary>
    /// 0 means no tutorial; 1 to 6 is the step shown. EndSelection moves it on, and ShowPuzzle and
    /// FinishPuzzle reset it.
    /// </summary>
    [NonSerialized]
    public int showTutorial;

    public bool isDailyPuzzle { get; private set; }
    public bool isCustomGame { get; private set; }
    public bool isSmallGame { get; private set; }
    public bool isShowingAnswerWords { get; private set; }
    /// <summary>
    /// Starts true so PointerDown ignores touches until ShowPuzzle has drawn a puzzle.
    /// </summary>
    public bool isPuzzleStateFinished { get; private set; } = true;

    tk2dTextMesh[] textPuzzleWords;
    List<PuzzleWord> puzzleWords = new List<PuzzleWord>();
    /// <summary>
    /// Indexed [x, y] and always 11 by 11. During generation '\0' marks an empty cell, and after a
    /// custom load the cells outside a small board stay '\0'.
    /// </summary>
    char[,] grid = new char[BoardSize, BoardSize];
    /// <summary>
    /// The size in play, 8 or 11. It limits word length in AddWords, placement in PlaceWord, the
    /// filler letters and the custom save string.
    /// </summary>
    int boardSize = BoardSize;
    /// <summary>
    /// Set by SpawnLetters so the 121 letter objects are spawned only on the first ShowPuzzle.
    /// </summary>
    bool hasSpawnedLetters;

    bool isSelecting;
    /// <summary>
    /// Both ends of the current selection. PointerEnter keeps them on one straight line, and
    /// GetSelectedLetters depends on that.
    /// </summary>
    LetterBehavior selectionStart;
    LetterBehavior selectionEnd;

    void Awake()
    {
        // Registered first so other objects can reach this board through Globals.
        Globals.gameBehavior = this;

        // The order here is the slot order: slot i shows puzzleWords[i], and
        // GetCategoryNameForPuzzleWord maps a slot back by its position in this array.
        textPuzzleWords = new tk2dTextMesh[]
        {
            textPuzzleWord1, textPuzzleWord2, textPuzzleWord3, textPuzzleWord4, textPuzzleWord5, textPuzzleWord6,
            textPuzzleWord7, textPuzzleWord8, textPuzzleWord9, textPuzzleWord10, textPuzzleWord11, textPuzzleWord12,
            textPuzzleWord13, textPuzzleWord14, textPuzzleWord15, textPuzzleWord16, textPuzzleWord17, textPuzzleWord18,
            textPuzzleWord19, textPuzzleWord20, textPuzzleWord21, textPuzzleWord22, textPuzzleWord23, textPuzzleWord24,
            textPuzzleWord25, textPuzzleWord26, textPuzzleWord27
        };

        // Must run before the loop below, which walks storedCategories.
        LoadPuzzles();

        // Without an entry per category no level could ever be marked completed.
        foreach (StoredCategory category in storedCategories)
        {
            // Saved names are trimmed before comparing, so a name stored with stray spaces still
            // matches and is not added twice.
            if (!Globals.savegame.completedCategories.Exists(c => c.category.Trim() == category.categoryID))
            {
                Savegame.CompletedLevels entry = new Savegame.CompletedLevels();
                entry.category = category.categoryID;
                // One flag per level, all false, sized from the category's level count (5 for file
                // categories).
                entry.levelsCompleted = new bool[category.levels.Count];
                Globals.savegame.completedCategories.Add(entry);
            }
        }
        // Best-time tables that were not in the save are made here, so reading a time never fails.
        Globals.savegame.storedLevelTimes.PrepareArray(false);
        Globals.savegame.storedLevelTimesHard.PrepareArray(true);

        // Arguments in order: text ID, background, letters, panels, selected word, word list
        // letters, highlighter and selected highlighter.
        colorThemes = new List<ColorTheme>
        {
            new ColorTheme("COLOR THEME CLASSIC", kTools.RGBA(240, 236, 224), kTools.RGBA(40, 40, 40), kTools.RGBA(60, 60, 60),
                Color.white, Color.white, kTools.RGBA(120, 200, 255, 140), kTools.RGBA(255, 200, 0, 160)),
            new ColorTheme("COLOR THEME NIGHT", kTools.RGBA(25, 28, 40), kTools.RGBA(220, 220, 230), kTools.RGBA(45, 50, 70),
                kTools.RGBA(255, 220, 120), kTools.RGBA(220, 220, 230), kTools.RGBA(90, 120, 220, 150), kTools.RGBA(255, 160, 60, 150)),
            new ColorTheme("COLOR THEME OCEAN", kTools.RGBA(200, 230, 245), kTools.RGBA(10, 50, 90), kTools.RGBA(20, 90, 140),
                Color.white, Color.white, kTools.RGBA(40, 170, 200, 140), kTools.RGBA(255, 140, 90, 150)),
            new ColorTheme("COLOR THEME FOREST", kTools.RGBA(225, 235, 210), kTools.RGBA(35, 60, 30), kTools.RGBA(50, 95, 45),
                Color.white, Color.white, kTools.RGBA(120, 190, 90, 150), kTools.RGBA(240, 190, 60, 150))
        };
        // A saved theme ID outside the list falls back to the first theme; for example, 4 with
        // these four themes becomes 0.
        if (Globals.savegame.optionsCurrentColorThemeId < 0 || Globals.savegame.optionsCurrentColorThemeId >= colorThemes.Count)
        {
            Globals.savegame.optionsCurrentColorThemeId = 0;
        }
        currentColorTheme = colorThemes[Globals.savegame.optionsCurrentColorThemeId];
    }

    /// <summary>
    /// Reads puzzles.txt: a "[PZ NAME]" line per category, then its type, then one word a line.
    /// A category's hash ID is its number in the file.
    /// </summary>
    void LoadPuzzles()
    {
        // Categories get their hash IDs from their position, so this list is rebuilt from scratch
        // on every load.
        storedCategories = new List<StoredCategory>();
        StoredCategory category = null;
        bool isTypeLine = false;
        // Splitting on '\n' leaves a '\r' on each line of a CRLF file; the Trim below removes it
        // along with other spaces.
        foreach (string fileLine in Globals.norvitiaPlatform.ReadTextFile("puzzles").Split('\n'))
        {
            string line = fileLine.Trim();
            if (line.Length == 0)
            {
                continue;
            }
            // A header like "[PZ NAME]" becomes the category "PZ NAME", and the next non-empty
            // line is read as its type.
            if (line.StartsWith("["))
            {
                // The hash ID is the count so far, and there are 5 levels seeded from (count + 1)
                // * 1000: the first category gets 1000 to 1004, the second 2000 to 2004.
                category = new StoredCategory(line.Trim('[', ']'), storedCategories.Count, 5, (storedCategories.Count + 1) * 1000);
                storedCategories.Add(category);
                isTypeLine = true;
            }
            else if (isTypeLine)
            {
                category.categoryType = line.TryParseInt(0);
                isTypeLine = false;
            }
            else
            {
                // Words are upper-cased so they match the 'A' to 'Z' filler letters and compare
                // equal to the selected letters.
                category.words.Add(line.ToUpper());
            }
        }
        // The hard levels are kept out of storedCategories, so loops over that list never meet
        // them; their seeds start at HardSeed.
        storedHardLevels = new StoredCategory("PZ HARDLEVELS", HardLevelCategory, Globals.NumHardLevels, HardSeed);
    }

    /// <summary>
    /// hashID must be a position in storedCategories, so this works only for file categories and
    /// not for the daily or hard IDs.
    /// </summary>
    public int GetCategoryType(int hashID)
    {
        return storedCategories[hashID].categoryType;
    }

    /// <summary>
    /// Type 0 is free, 1 needs a rating, 2 and 3 need pack 1 and pack 2.
    /// </summary>
    public bool CheckCategoryAvailability(int hashID)
    {
        switch (GetCategoryType(hashID))
        {
            case 0:
                return true;
            case 1:
                return Globals.savegame.hasRated;
            case 2:
                return Globals.savegame.pack1;
            case 3:
                return Globals.savegame.pack2;
        }
        return false;
    }

    public bool IsHardLevel()
    {
        // currentPuzzleCategoryId is not reset by custom games, so the isCustomGame check keeps a
        // custom game started after a hard level from counting as hard.
        return !isCustomGame && currentPuzzleCategoryId == HardLevelCategory;
    }

    #region Starting and resuming

    /// <summary>
    /// Category 0 and up is a stored level, -100 the daily puzzle, -101 a hard level.
    /// </summary>
    public void StartNewStoredGame(int category, int level)
    {
        // Builds the grid and words first; the steps after this all read them.
        MakeStoredPuzzle(category, level);
        Globals.savegame.ClearExistingGameplaySave();
        Globals.savegame.numPuzzlesPlayed++;
        Globals.menuGameplay.SetTimer(0);
        ShowPuzzle();
        // Saved last, so the record holds the new puzzle with every word still unfound and the
        // timer at 0.
        SavePuzzleGameplay();
    }

    /// <summary>
    /// A new random puzzle from the selected available categories (all available ones when none
    /// is selected), avoiding recently used words while enough others are left.
    /// </summary>
    public void StartNewCustomGame()
    {
        Savegame save = Globals.savegame;
        isCustomGame = true;
        isDailyPuzzle = false;
        // customGameSize 0 is the 8 by 8 board with 6 words; any other value is 11 by 11 with 9
        // words.
        isSmallGame = save.customGameSize == 0;
        isShowingAnswerWords = !save.GetSetHideAnswerWords;
        // Set before AddWords so words longer than the chosen board are left out of the pool.
        boardSize = isSmallGame ? SmallBoardSize : BoardSize;
        int numWords = isSmallGame ? 6 : 9;

        // If the only selected categories are locked, this is false and every available category
        // is used, so the pool is never limited by a locked selection alone.
        bool anySelected = storedCategories.Exists(c => CheckCategoryAvailability(c.categoryHashID) && save.bsSelectedCategories.GetBit(c.categoryHashID));
        List<PuzzleWord> pool = new List<PuzzleWord>();
        foreach (StoredCategory category in storedCategories)
        {
            if (CheckCategoryAvailability(category.categoryHashID) && (!anySelected || save.bsSelectedCategories.GetBit(category.categoryHashID)))
            {
                AddWords(pool, category);
            }
        }
        // Words still in the recent-words queue are dropped only when at least three times the
        // word count remains (27 for a normal board, 18 for a small one); otherwise the full pool
        // is used.
        List<PuzzleWord> unusedWords = pool.FindAll(w => !save.usedCustomWords.Contains(w.word));
        if (unusedWords.Count >= numWords * 3)
        {
            pool = unusedWords;
        }

        // Difficulty 0: right and down, 1: the four forward directions, 2: all eight.
        int numDirections = save.customGameDifficulty == 0 ? 2 : (save.customGameDifficulty == 1 ? 4 : 8);
        // A fresh Unity-random seed, so a custom puzzle cannot be rebuilt from a seed; it is saved
        // as the full string from GetCustomPuzzleString instead.
        puzzleWords = MakePuzzle(pool, numWords, numDirections, new System.Random(UnityEngine.Random.Range(0, int.MaxValue)));

        foreach (PuzzleWord word in puzzleWords)
        {
            save.usedCustomWords.Enqueue(word.word);
        }
        // Oldest words leave first, so the queue holds the words of the most recent custom puzzles
        // up to NumStoredCustomWords.
        while (save.usedCustomWords.Count > Savegame.NumStoredCustomWords)
        {
            save.usedCustomWords.Dequeue();
        }

        save.ClearExistingGameplaySave();
        save.numPuzzlesPlayed++;
        Globals.menuGameplay.SetTimer(0);
        ShowPuzzle();
        SavePuzzleGameplay();
    }

    /// <summary>
    /// The gameplay top menu's Generate: a new custom puzzle with the current settings.
    /// </summary>
    public void GeneratePuzzles()
    {
        // Read before StartTransition is called, to tell whether the board was already on screen.
        bool wasInGameplay = Globals.menuAdminBehavior.currentMenu == MenuAdminBehavior.MenuType.Gameplay;
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Gameplay);
        Globals.menuAdminBehavior.HideTopMenu();
        StartNewCustomGame();

        if (wasInGameplay)
        {
            // No transition runs, so the gameplay screen's entry steps (hint button, timer
            // restart after a finished puzzle) are run here.
            Globals.menuGameplay.OnTransitionToStart(MenuAdminBehavior.MenuType.Gameplay, MenuAdminBehavior.MenuType.Gameplay);
            Globals.menuGameplay.OnTransitionToEnd(MenuAdminBehavior.MenuType.Gameplay, MenuAdminBehavior.MenuType.Gameplay);
        }
    }

    /// <summary>
    /// Rebuilds the saved puzzle with its found and revealed words and its time.
    /// </summary>
    public void ContinuePreviousGame()
    {
        Savegame.SavedGameplay saved = Globals.savegame.savedGameplay;
        // Custom puzzles come back from their saved string; the others are rebuilt from their
        // seed, which gives the same grid and the same word order as before.
        if (saved.isCustomGame)
        {
            LoadCustomPuzzle(saved.savedCustomGame, saved.showAnswerWords);
        }
        else
        {
            MakeStoredPuzzle(saved.categoryID, saved.levelID);
        }

        // A missing string counts as no words found; words past its end are unfound too.
        string foundWords = saved.savedFoundWords ?? string.Empty;
        for (int i = 0; i < puzzleWords.Count; i++)
        {
            // Position i matches because the found string was written in the same sorted
            // puzzleWords order.
            puzzleWords[i].found = i < foundWords.Length && foundWords[i] == '1';
            puzzleWords[i].revealed = i == saved.revealedWord1 || i == saved.revealedWord2;
        }
        // The timer is set before ShowPuzzle so the screen opens on the saved time.
        Globals.menuGameplay.SetTimer(saved.seconds);
        ShowPuzzle();
    }

    /// <summary>
    /// Stores the running puzzle in savedGameplay: which one (or the whole custom puzzle), the
    /// found words as one '0' or '1' per word, and the time.
    /// </summary>
    public void SavePuzzleGameplay()
    {
        Globals.savegame.savedGameplay.isCustomGame = isCustomGame;
        // -1 marks custom games; the whole puzzle is kept in savedCustomGame instead.
        Globals.savegame.savedGameplay.categoryID = isCustomGame ? -1 : currentPuzzleCategoryId;
        Globals.savegame.savedGameplay.levelID = isCustomGame ? -1 : currentPuzzleLevelId;
        Globals.savegame.savedGameplay.showAnswerWords = isShowingAnswerWords;
        Globals.savegame.savedGameplay.savedCustomGame = isCustomGame ? GetCustomPuzzleString() : string.Empty;
        Globals.savegame.savedGameplay.savedFoundWords = GetFoundWordsString();
        // The revealed word indices are not written here; RevealRandomWord writes them into
        // savedGameplay itself.
        Globals.savegame.savedGameplay.seconds = Globals.menuGameplay.GetTimerSeconds();
    }

    string GetFoundWordsString()
    {
        StringBuilder result = new StringBuilder();
        foreach (PuzzleWord word in puzzleWords)
        {
            // One character per word in list order; for example, three words with only the second
            // found give "010".
            result.Append(word.found ? '1' : '0');
        }
        return result.ToString();
    }

    /// <summary>
    /// "size|grid letters row by row|WORD category x y direction|..."
    /// </summary>
    string GetCustomPuzzleString()
    {
        StringBuilder result = new StringBuilder();
        // An 8 board gives "8|", then 64 letters with the top row first, then a part like "|CAT 3
        // 0 2 1" per word. LoadCustomPuzzle splits on '|' and ' ', so this holds only while words
        // contain neither.
        result.Append(boardSize).Append('|');
        for (int y = 0; y < boardSize; y++)
        {
            for (int x = 0; x < boardSize; x++)
            {
                result.Append(grid[x, y]);
            }
        }
        foreach (PuzzleWord word in puzzleWords)
        {
            result.Append('|').Append(word.word).Append(' ').Append(word.category).Append(' ').Append(word.x).Append(' ').Append(word.y).Append(' ').Append(word.direction);
        }
        return result.ToString();
    }

    void LoadCustomPuzzle(string puzzle, bool showAnswerWords)
    {
        string[] parts = puzzle.Split('|');
        isCustomGame = true;
        isDailyPuzzle = false;
        isShowingAnswerWords = showAnswerWords;
        // The first part is the board size; only 8 counts as a small game.
        boardSize = int.Parse(parts[0]);
        isSmallGame = boardSize == SmallBoardSize;

        // A full 11 by 11 grid, so the cells outside a small board stay '\0' and later loops can
        // still index every cell.
        grid = new char[BoardSize, BoardSize];
        for (int i = 0; i < boardSize * boardSize; i++)
        {
            // Letters run row by row: on an 8 board, i = 10 goes to x 2, y 1.
            grid[i % boardSize, i / boardSize] = parts[1][i];
        }
        puzzleWords = new List<PuzzleWord>();
        // Words come back in their saved, already sorted order, so the found string and revealed
        // indices still line up.
        for (int i = 2; i < parts.Length; i++)
        {
            string[] fields = parts[i].Split(' ');
            PuzzleWord word = new PuzzleWord();
            word.word = fields[0];
            word.category = int.Parse(fields[1]);
            word.x = int.Parse(fields[2]);
            word.y = int.Parse(fields[3]);
            word.direction = int.Parse(fields[4]);
            puzzleWords.Add(word);
        }
    }

    /// <summary>
    /// Stored and daily puzzles have 9 words in the four forward directions, hard levels 27 words
    /// from all categories in all eight. The seed is fixed per puzzle.
    /// </summary>
    void MakeStoredPuzzle(int category, int level)
    {
        isCustomGame = false;
        isSmallGame = false;
        isDailyPuzzle = category == DailyPuzzleCategory;
        // Answer words are shown in every stored and daily puzzle; in hard levels the save option
        // decides.
        isShowingAnswerWords = category != HardLevelCategory || Globals.savegame.showAnswerWordsHard;
        currentPuzzleCategoryId = category;
        currentPuzzleLevelId = level;
        // Set before AddWords so the 11-letter limit applies, even when the last game was a small
        // custom one.
        boardSize = BoardSize;

        List<PuzzleWord> pool = new List<PuzzleWord>();
        foreach (StoredCategory storedCategory in storedCategories)
        {
            // Hard levels draw from every category, daily puzzles from every free (type 0)
            // category, and other puzzles from the one category whose hash ID matches.
            if (category == HardLevelCategory || storedCategory.categoryHashID == category ||
                (isDailyPuzzle && storedCategory.categoryType == 0))
            {
                AddWords(pool, storedCategory);
            }
        }

        if (category == HardLevelCategory)
        {
            // 27 words in all eight directions, seeded with 200000 + level.
            puzzleWords = MakePuzzle(pool, 27, 8, new System.Random(storedHardLevels.levels[level]));
        }
        else
        {
            // Daily level n uses 100000 + n; a stored level uses its category seed, so category 0
            // level 2 uses 1002. storedCategories is indexed only in the stored case.
            int seed = isDailyPuzzle ? DailySeed + level : storedCategories[category].levels[level];
            puzzleWords = MakePuzzle(pool, 9, 4, new System.Random(seed));
        }
    }

    void AddWords(List<PuzzleWord> pool, StoredCategory category)
    {
        foreach (string text in category.words)
        {
            // A word longer than the board fits in no direction; for example, a 9-letter word is
            // left out of an 8 board's pool.
            if (text.Length <= boardSize)
            {
                PuzzleWord word = new PuzzleWord();
                word.word = text;
                word.category = category.categoryHashID;
                pool.Add(word);
            }
        }
    }

    #endregion

    #region Puzzle generation

    /// <summary>
    /// Places words from the shuffled pool until numWords fit, skipping the ones that don't; if
    /// the pool runs out it starts over with another order. The rest is filled with random letters.
    /// </summary>
    List<PuzzleWord> MakePuzzle(List<PuzzleWord> pool, int numWords, int numDirections, System.Random random)
    {
        // Each pass is one attempt with a new order, and it returns only when exactly numWords
        // words were placed.
        while (true)
        {
            // A new grid per attempt clears the letters of a failed attempt.
            grid = new char[BoardSize, BoardSize];
            // A Fisher-Yates shuffle done in place on the pool. With a fixed seed the same
            // shuffles and attempts repeat, which keeps stored puzzles the same every time.
            for (int i = pool.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                PuzzleWord swap = pool[i];
                pool[i] = pool[j];
                pool[j] = swap;
            }

            List<PuzzleWord> placed = new List<PuzzleWord>();
            foreach (PuzzleWord word in pool)
            {
                // Once enough words are placed, PlaceWord is no longer called and uses no random
                // numbers. A word whose text is already placed (for example from a second
                // category) is skipped.
                if (placed.Count < numWords && !placed.Exists(p => p.word == word.word) && PlaceWord(word, numDirections, random))
                {
                    placed.Add(word);
                }
            }

            if (placed.Count == numWords)
            {
                // Filler stays inside boardSize; on a small board the outer cells keep '\0'.
                for (int x = 0; x < boardSize; x++)
                {
                    for (int y = 0; y < boardSize; y++)
                    {
                        if (grid[x, y] == '\0')
                        {
                            grid[x, y] = (char)('A' + random.Next(26));
                        }
                    }
                }
                // Sorted after the filler so the random sequence is untouched. The word list,
                // highlighters, found string and revealed indices all use this order.
                placed.Sort((a, b) => string.CompareOrdinal(a.word, b.word));
                return placed;
            }
        }
    }

    /// <summary>
    /// Puts the word at a random place where every cell is empty or already holds the same
    /// letter, but not entirely on top of another word.
    /// </summary>
    bool PlaceWord(PuzzleWord word, int numDirections, System.Random random)
    {
        // Every cell and direction where the word fits is collected, and one is chosen at random
        // below.
        List<int> places = new List<int>();
        for (int direction = 0; direction < numDirections; direction++)
        {
            for (int x = 0; x < boardSize; x++)
            {
                for (int y = 0; y < boardSize; y++)
                {
                    // Counts cells that already hold the same letter, which words may share.
                    int overlap = 0;
                    int i = 0;
                    for (; i < word.word.Length; i++)
                    {
                        int cellX = x + Directions[direction, 0] * i;
                        int cellY = y + Directions[direction, 1] * i;
                        // Stops at the board edge, leaving i short of the word length so the place
                        // is rejected.
                        if (cellX < 0 || cellY < 0 || cellX >= boardSize || cellY >= boardSize)
                        {
                            break;
                        }
                        if (grid[cellX, cellY] == word.word[i])
                        {
                            overlap++;
                        }
                        else if (grid[cellX, cellY] != '\0')
                        {
                            break;
                        }
                    }
                    // i equal to the length means every cell fitted. overlap < i rejects a word
                    // lying wholly on existing letters, such as "ART" inside an already placed
                    // "PARTS".
                    if (i == word.word.Length && overlap < i)
                    {
                        // Packs direction, y and x into one int using BoardSize even on a small
                        // board: direction 2, y 3, x 4 gives (2 * 11 + 3) * 11 + 4 = 279.
                        places.Add((direction * BoardSize + y) * BoardSize + x);
                    }
                }
            }
        }
        if (places.Count == 0)
        {
            return false;
        }

        int place = places[random.Next(places.Count)];
        // Unpacking 279: x = 279 % 11 = 4, y = 279 / 11 % 11 = 25 % 11 = 3, direction = 279 / 121
        // = 2.
        word.x = place % BoardSize;
        word.y = place / BoardSize % BoardSize;
        word.direction = place / (BoardSize * BoardSize);
        // Writes the word's letters into the grid, so later words see them as taken or shareable.
        for (int i = 0; i < word.word.Length; i++)
        {
            grid[word.x + Directions[word.direction, 0] * i, word.y + Directions[word.direction, 1] * i] = word.word[i];
        }
        return true;
    }

    #endregion

    #region Board

    /// <summary>
    /// The 121 letters are spawned once and reused for every puzzle.
    /// </summary>
    void SpawnLetters()
    {
        // Always 121 letters, even if the first puzzle is small; ShowPuzzle hides the ones outside
        // the board.
        for (int i = 0; i < BoardSize * BoardSize; i++)
        {
            Transform letter = Globals.menuGameplay.poolLetters.Spawn(Globals.menuGameplay.prefabLetter);
            letter.SetParent(Globals.menuGameplay.transLetters);
            letter.name = "Letter " + (i + 1);
            // The letter manager holds them in its letters[x, y] array, which ShowPuzzle and
            // PlaceBar read.
            Globals.letterManager.AddLetterBehavior(letter.GetComponent<LetterBehavior>());
        }
        hasSpawnedLetters = true;
    }

    /// <summary>
    /// Shows the current puzzle: letters (outside a small board hidden), highlighters of found
    /// words and the word list.
    /// </summary>
    void ShowPuzzle()
    {
        if (!hasSpawnedLetters)
        {
            SpawnLetters();
        }
        // Clearing the finished state lets PointerDown accept touches again.
        isPuzzleStateFinished = false;
        isSelecting = false;
        HideFinishedWindow();
        // Once the tutorial has been shown, any tutorial step set from elsewhere is dropped here.
        if (Globals.savegame.hasShownTutorial)
        {
            showTutorial = 0;
        }
        if (showTutorial == 0)
        {
            TutorialHide();
        }

        // Positions are always laid out for 11 by 11, so a small board uses the top-left 8 by 8
        // cells at the same cell size.
        Globals.letterManager.SetLetterPositions(BoardSize, BoardSize);
        for (int x = 0; x < BoardSize; x++)
        {
            for (int y = 0; y < BoardSize; y++)
            {
                LetterBehavior letter = Globals.letterManager.letters[x, y];
                letter.gameObject.SetActive(x < boardSize && y < boardSize);
                // Every letter gets its text, including hidden ones that hold '\0' on a small
                // board.
                letter.textLetter.text = grid[x, y].ToString();
                letter.textLetter.color = currentColorTheme.letters;
            }
        }

        highlightImage.gameObject.SetActive(false);
        textSelectedWord.text = string.Empty;
        // Found words get their bar again, which draws a resumed game's progress; highlighters
        // without a found word are hidden.
        for (int i = 0; i < wordHighlighters.Length; i++)
        {
            if (i < puzzleWords.Count && puzzleWords[i].found)
            {
                PlaceHighlighterOnWord(i);
            }
            else
            {
                wordHighlighters[i].gameObject.SetActive(false);
            }
        }
        UpdateWordList();
    }

    /// <summary>
    /// Found, revealed and shown words appear as they are, hidden ones as a '?' per letter.
    /// </summary>
    void UpdateWordList()
    {
        for (int i = 0; i < textPuzzleWords.Length; i++)
        {
            string text = string.Empty;
            if (i < puzzleWords.Count)
            {
                PuzzleWord word = puzzleWords[i];
                // A hidden word shows one '?' per letter, so "CAT" becomes "???"; slots past the
                // word count, such as 18 of them in a 9-word puzzle, get empty text.
                text = (isShowingAnswerWords || word.found || word.revealed) ? word.word : new string('?', word.word.Length);
            }
            textPuzzleWords[i].text = text;
        }
        GrayOutCompletedWords();
    }

    public void GrayOutCompletedWords()
    {
        Color gray = currentColorTheme.wordListLetters;
        // Found words keep the list colour at 35% opacity.
        gray.a = 0.35f;
        for (int i = 0; i < textPuzzleWords.Length; i++)
        {
            textPuzzleWords[i].color = (i < puzzleWords.Count && puzzleWords[i].found) ? gray : currentColorTheme.wordListLetters;
        }
    }

    /// <summary>
    /// Lays a sliced sprite over the letters from one cell to another. The bar and the letters
    /// share a parent (MenuGameplay.transLetters); z 1 keeps it behind the letters.
    /// </summary>
    void PlaceBar(tk2dSlicedSprite bar, int fromX, int fromY, int toX, int toY)
    {
        Vector3 from = Globals.letterManager.letters[fromX, fromY].trans.localPosition;
        Vector3 to = Globals.letterManager.letters[toX, toY].trans.localPosition;
        // One cell is a screen width divided by 11, the same for both board sizes.
        float cell = Globals.norvitiaPlatform.OriginalScreenWidth / BoardSize;
        // The number of cells between the ends along a straight line; a single cell gives 0.
        int steps = Mathf.Max(Mathf.Abs(toX - fromX), Mathf.Abs(toY - fromY));
        bool isDiagonal = fromX != toX && fromY != toY;

        float angle = 0;
        if (fromX == toX && fromY != toY)
        {
            angle = 90;
        }
        else if (isDiagonal)
        {
            // Screen y is up and grid y is down, so down-right is -45 degrees.
            angle = (toX - fromX) * (toY - fromY) > 0 ? -45 : 45;
        }

        // Length covers the steps (times the square root of 2 on diagonals) plus 0.9 of a cell so
        // both end letters are inside. With a 60 cell, a 4-step diagonal is 4 * 60 * 1.4142 + 54,
        // about 393.
        bar.dimensions = new Vector2(steps * cell * (isDiagonal ? 1.4142f : 1f) + cell * 0.9f, cell * 0.9f);
        // Centred halfway between the two end letters, so the rotation turns it about its middle.
        bar.transform.localPosition = new Vector3((from.x + to.x) / 2, (from.y + to.y) / 2, 1);
        bar.transform.localRotation = Quaternion.Euler(0, 0, angle);
        bar.gameObject.SetActive(true);
    }

    void PlaceHighlighterOnWord(int index)
    {
        PuzzleWord word = puzzleWords[index];
        // The last cell is length - 1 steps on: a 4-letter word at (2, 3) going down ends at (2,
        // 6).
        int length = word.word.Length - 1;
        PlaceBar(wordHighlighters[index], word.x, word.y, word.x + Directions[word.direction, 0] * length, word.y + Directions[word.direction, 1] * length);
        wordHighlighters[index].color = currentColorTheme.highlighter;
    }

    public void HideFinishedWindow()
    {
        Globals.menuGameplay.goFinishedWindow.SetActive(false);
        spriteFadeBackground.gameObject.SetActive(false);
        goHiddenWordsFinishBonus.SetActive(false);
    }

    #endregion

    #region Selecting

    public void PointerDown(LetterBehavior letter)
    {
        // Touches are ignored once the puzzle is finished or while a message box is open.
        if (isPuzzleStateFinished || Globals.messageBoxBehavior.isActive)
        {
            return;
        }
        isSelecting = true;
        selectionStart = letter;
        // A new selection starts as a single letter.
        selectionEnd = letter;
        UpdateSelection();
    }

    /// <summary>
    /// Extends the selection to a letter on one of the eight straight lines from its start.
    /// </summary>
    public void PointerEnter(LetterBehavior letter)
    {
        if (!isSelecting)
        {
            return;
        }
        // Only straight lines qualify: from (2, 2), entering (5, 4) gives dx 3 and dy 2 and is
        // ignored, while (5, 5) is accepted.
        int dx = Mathf.Abs(letter.gridX - selectionStart.gridX);
        int dy = Mathf.Abs(letter.gridY - selectionStart.gridY);
        if (dx == 0 || dy == 0 || dx == dy)
        {
            selectionEnd = letter;
            UpdateSelection();
        }
    }

    /// <summary>
    /// The selection keeps its last letter until another one in line is entered.
    /// </summary>
    public void PointerExit(LetterBehavior letter)
    {
    }

    void Update()
    {
        // Also ends the selection when the button is simply no longer held, so a release that was
        // missed cannot leave it open.
        if (isSelecting && (Input.GetMouseButtonUp(0) || !Input.GetMouseButton(0)))
        {
            EndSelection();
        }
    }

    string GetSelectedLetters()
    {
        // The ends are on one straight line, so the larger distance is the step count and the
        // signs give the step per axis; from (1, 1) to (4, 4) this reads 4 cells.
        int steps = Mathf.Max(Mathf.Abs(selectionEnd.gridX - selectionStart.gridX), Mathf.Abs(selectionEnd.gridY - selectionStart.gridY));
        int stepX = Math.Sign(selectionEnd.gridX - selectionStart.gridX);
        int stepY = Math.Sign(selectionEnd.gridY - selectionStart.gridY);
        StringBuilder result = new StringBuilder();
        for (int i = 0; i <= steps; i++)
        {
            result.Append(grid[selectionStart.gridX + stepX * i, selectionStart.gridY + stepY * i]);
        }
        return result.ToString();
    }

    void UpdateSelection()
    {
        textSelectedWord.text = GetSelectedLetters();
        PlaceBar(highlightImage, selectionStart.gridX, selectionStart.gridY, selectionEnd.gridX, selectionEnd.gridY);
        highlightImage.color = currentColorTheme.highlighterSelected;
    }

    /// <summary>
    /// A selection that reads an unfound word either way round finds it; anything else is cleared.
    /// </summary>
    void EndSelection()
    {
        isSelecting = false;
        highlightImage.gameObject.SetActive(false);

        // Words are matched by their letters, not their stored place, so any run of cells spelling
        // the word counts.
        string selected = GetSelectedLetters();
        char[] reversed = selected.ToCharArray();
        Array.Reverse(reversed);
        // Only unfound words match, so selecting a word that is already found again does nothing.
        int index = puzzleWords.FindIndex(w => !w.found && (w.word == selected || w.word == new string(reversed)));
        if (index < 0)
        {
            textSelectedWord.text = string.Empty;
            return;
        }

        puzzleWords[index].found = true;
        tk2dSlicedSprite highlighter = wordHighlighters[index];
        // The bar goes where the player selected, which can differ from the word's stored place.
        PlaceBar(highlighter, selectionStart.gridX, selectionStart.gridY, selectionEnd.gridX, selectionEnd.gridY);
        highlighter.color = currentColorTheme.highlighter;
        if (Globals.savegame.optionsEnableFlashSelection)
        {
            // With flash selection on, the bar starts white and DOTween fades it to the
            // highlighter colour over half a second.
            highlighter.color = Color.white;
            highlighter.DOColor(currentColorTheme.highlighter, 0.5f);
        }
        UpdateWordList();

        // Steps 1 to 5 move on with each found word; step 6 stays until the tutorial ends.
        if (showTutorial > 0 && showTutorial < 6)
        {
            showTutorial++;
            TutorialStart();
        }

        if (puzzleWords.TrueForAll(w => w.found))
        {
            FinishPuzzle();
        }
    }

    #endregion

    #region Word list helpers

    /// <summary>
    /// The display name of the category of the word in that word list slot.
    /// </summary>
    public string GetCategoryNameForPuzzleWord(tk2dTextMesh textWord)
    {
        // The slot's place in textPuzzleWords is the index into puzzleWords; empty slots give an
        // empty name.
        int index = Array.IndexOf(textPuzzleWords, textWord);
        if (index < 0 || index >= puzzleWords.Count)
        {
            return string.Empty;
        }
        // The word's category hash ID indexes storedCategories, and the category name is the text
        // key.
        return Globals.textManager.GetText(storedCategories[puzzleWords[index].category].categoryID);
    }

    /// <summary>
    /// Lights up the letters of an unfound word for a few seconds.
    /// </summary>
    public void HighlightNotFoundWord(int index)
    {
        if (index >= puzzleWords.Count || puzzleWords[index].found)
        {
            return;
        }
        PuzzleWord word = puzzleWords[index];
        for (int i = 0; i < word.word.Length; i++)
        {
            // Each letter is tinted and then fades back to the letter colour over 3 seconds; found
            // words are skipped above.
            tk2dTextMesh letter = Globals.letterManager.letters[word.x + Directions[word.direction, 0] * i, word.y + Directions[word.direction, 1] * i].textLetter;
            letter.color = currentColorTheme.highlighterSelected;
            letter.DOColor(currentColorTheme.letters, 3f);
        }
    }

    /// <summary>
    /// The hint: shows one hidden, unfound word and remembers it for a resumed game.
    /// </summary>
    public void RevealRandomWord()
    {
        // Only words neither found nor already revealed can be revealed; with none left nothing
        // happens.
        List<PuzzleWord> hidden = puzzleWords.FindAll(w => !w.found && !w.revealed);
        if (hidden.Count == 0)
        {
            return;
        }
        PuzzleWord word = hidden[UnityEngine.Random.Range(0, hidden.Count)];
        word.revealed = true;
        // The first reveal goes to revealedWord1 while that is negative; any later one is written
        // to revealedWord2.
        if (Globals.savegame.savedGameplay.revealedWord1 < 0)
        {
            Globals.savegame.savedGameplay.revealedWord1 = puzzleWords.IndexOf(word);
        }
        else
        {
            Globals.savegame.savedGameplay.revealedWord2 = puzzleWords.IndexOf(word);
        }
        UpdateWordList();
    }

    #endregion

    #region Tutorial and tips

    /// <summary>
    /// Shows the text of tutorial step showTutorial; each found word moves it on, step 6 asks to
    /// tap a word in the list.
    /// </summary>
    public void TutorialStart()
    {
        if (showTutorial <= 0)
        {
            return;
        }
        // The text key is built from the step, such as "TUTORIAL 3" for step 3.
        textTutorial.text = Globals.textManager.GetText("TUTORIAL " + showTutorial);
        goTutorial.SetActive(true);
    }

    public void TutorialHide()
    {
        goTutorial.SetActive(false);
    }

    public void ShowHardLevelTapTip()
    {
        // The flag is set before the box opens, so the tip is marked as shown even if the box is
        // never confirmed.
        Globals.savegame.hasShownHardLevelCategoryMessage = true;
        Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.textManager.GetText("HARD LEVEL TAP TIP"), string.Empty);
    }

    #endregion

    #region Finishing

    public void SolvePuzzle()
    {
        // Stops a second finish, which would count stars and puzzles twice.
        if (isPuzzleStateFinished)
        {
            return;
        }
        for (int i = 0; i < puzzleWords.Count; i++)
        {
            if (!puzzleWords[i].found)
            {
                puzzleWords[i].found = true;
                // Highlighters go on the words' stored places, since nothing was selected for
                // them.
                PlaceHighlighterOnWord(i);
            }
        }
        UpdateWordList();
        FinishPuzzle();
    }

    /// <summary>
    /// Best time, completion and stars, goals, then the finished window.
    /// </summary>
    void FinishPuzzle()
    {
        Savegame save = Globals.savegame;
        // Set first so PointerDown ignores any touches while the finished window is shown.
        isPuzzleStateFinished = true;
        isSelecting = false;
        highlightImage.gameObject.SetActive(false);
        // A finished puzzle ends the tutorial, so a later start doesn't play it again.
        TutorialHide();
        showTutorial = 0;
        save.hasShownTutorial = true;

        // The timer is stopped before it is read, so the recorded time is the one shown.
        Globals.menuGameplay.EndTimer();
        int seconds = Globals.menuGameplay.GetTimerSeconds();
        int level = currentPuzzleLevelId;
        int stars = 0;
        int previousBest = 0;

        if (isCustomGame)
        {
            previousBest = isSmallGame ? save.bestTimeCustomSmall : save.bestTimeCustomNormal;
            // A best time of 0 means none yet; any finish then sets it. Small and normal custom
            // boards keep separate bests. A custom finish always earns one star.
            if (previousBest == 0 || seconds < previousBest)
            {
                if (isSmallGame)
                {
                    save.bestTimeCustomSmall = seconds;
                }
                else
                {
                    save.bestTimeCustomNormal = seconds;
                }
            }
            stars = 1;
        }
        else if (IsHardLevel())
        {
            // The old best is read before StoreTime, so the finished window shows the time to beat
            // from before this run.
            previousBest = save.storedLevelTimesHard.GetTime(HardLevelCategory, level);
            save.storedLevelTimesHard.StoreTime(HardLevelCategory, level, seconds);
            // The first star for solving, the second for solving with hidden words.
            if (!save.SetLevelAsCompleted(storedHardLevels.categoryID, level))
            {
                stars++;
            }
            if (!isShowingAnswerWords && !save.SetLevelAsCompleted(storedHardLevels.categoryID, level, false, true))
            {
                stars++;
            }
            if (stars > 0)
            {
                // Both lists show hard progress and build it only when made.
                Globals.menuPuzzles.hasMadeMenu = false;
                Globals.menuHardPuzzles.hasMadeMenu = false;
            }
        }
        else if (isDailyPuzzle)
        {
            // No star when this level is the last daily puzzle completed; lastDailyPuzzleCompleted
            // is only updated further down, after this check.
            if (save.lastDailyPuzzleCompleted != level)
            {
                stars = 1;
            }
        }
        else
        {
            previousBest = save.storedLevelTimes.GetTime(currentPuzzleCategoryId, level);
            save.storedLevelTimes.StoreTime(currentPuzzleCategoryId, level, seconds);
            // A false return from SetLevelAsCompleted earns the one star for this level.
            if (!save.SetLevelAsCompleted(storedCategories[currentPuzzleCategoryId].categoryID, level))
            {
                stars = 1;
            }
        }

        int oldScore = save.score;
        if (stars > 0)
        {
            save.score += stars;
            Globals.goalBehavior.RegisterNewStars(stars);
        }
        // Reported for every finish, including ones that earned no stars.
        Globals.goalBehavior.ReportPuzzleWon(isCustomGame, isDailyPuzzle, isShowingAnswerWords, seconds, level);
        if (isDailyPuzzle)
        {
            save.lastDailyPuzzleCompleted = level;
        }
        save.numPuzzlesCompleted++;
        if (save.score > oldScore)
        {
            // Called only when the score actually rose, with the old and new score.
            Globals.adminBehavior.EarnedStars(oldScore, save.score);
        }

        // The running-game record is cleared before the save is written.
        save.ClearExistingGameplaySave();
        Globals.saveManager.Save(true);

        Globals.menuGameplay.goFinishedWindow.SetActive(true);
        spriteFadeBackground.gameObject.SetActive(true);
        // previousBest stays 0 for daily puzzles and for first-time bests, which shows "--:--".
        Globals.menuGameplay.DoFinishAnimation(previousBest > 0 ? KTimer.SecondsToClockString(previousBest) : "--:--");

        if (NorvitiaNetwork.Instance != null)
        {
            NorvitiaNetwork.Instance.AskRate(true);
        }
        KxGameSocial.Instance.ReportScore();
    }

    #endregion
}
