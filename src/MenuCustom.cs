using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Custom game screen: one toggle per available category (bit categoryHashID in
/// bsSelectedCategories), difficulty, board size and hidden words, and Play for a new random puzzle.
/// </summary>
public class MenuCustom : MenuBaseBehavior
{
    public ScrollHelperBehavior scrollHelper;
    /// <summary>
    /// Row prefab: its root carries the category label (tk2dTextMesh) and the tk2dUIToggleButton,
    /// whose message target is this object and method ButtonToggleCategory.
    /// </summary>
    public GameObject prefabCategoryToggle;
    public Transform transScrollContent;
    public PathologicalGames.SpawnPool poolCategories;
    public tk2dTextMesh textDifficulty;
    public tk2dTextMesh textSize;
    public tk2dUIToggleButton toggleHideWords;

    /// <summary>
    /// Set after a purchase or a rating, when other categories may have become available; the
    /// list is rebuilt the next time the screen opens.
    /// </summary>
    [NonSerialized]
    public bool refreshPackList = true;

    const float RowHeight = 60.0f;

    static readonly string[] difficultyTextIDs = { "DIFFICULTY EASY", "DIFFICULTY MEDIUM", "DIFFICULTY HARD" };

    // Per row: its index in storedCategories, its label and its toggle.
    List<int> rowCategories = new List<int>();
    List<tk2dTextMesh> rowLabels = new List<tk2dTextMesh>();
    List<tk2dUIToggleButton> rowToggles = new List<tk2dUIToggleButton>();

    void MakeList()
    {
        if (refreshPackList)
        {
            if (poolCategories.Count > 0)
            {
                poolCategories.DespawnAll();
            }
            rowCategories.Clear();
            rowLabels.Clear();
            rowToggles.Clear();

            for (int i = 0; i < Globals.gameBehavior.storedCategories.Count; i++)
            {
                if (!Globals.gameBehavior.CheckCategoryAvailability(Globals.gameBehavior.storedCategories[i].categoryHashID))
                {
                    continue;
                }

                Transform row = poolCategories.Spawn(prefabCategoryToggle);
                row.SetParent(transScrollContent);
                row.localPosition = new Vector3(0.0f, -(rowCategories.Count * RowHeight));

                rowCategories.Add(i);
                rowLabels.Add(row.GetComponent<tk2dTextMesh>());
                rowToggles.Add(row.GetComponent<tk2dUIToggleButton>());
            }
            refreshPackList = false;
        }

        // Names and ticks are refreshed on every visit, so a language change or a reset shows.
        for (int i = 0; i < rowCategories.Count; i++)
        {
            var category = Globals.gameBehavior.storedCategories[rowCategories[i]];
            rowLabels[i].text = Globals.textManager.GetText(category.categoryID.Trim(), "");
            rowToggles[i].IsOn = Globals.savegame.bsSelectedCategories.GetBit(category.categoryHashID);
        }

        scrollHelper.SetupMasksAndScrollbar(0.0f);
        scrollHelper.SetupContentLength(0.0f);
        scrollHelper.FadeInScrollbar(1.5f);
    }

    void UpdateSettingTexts()
    {
        textDifficulty.text = Globals.textManager.GetText(difficultyTextIDs[Globals.savegame.customGameDifficulty], "");
        textSize.text = Globals.textManager.GetText(Globals.savegame.customGameSize == 0 ? "SIZE SMALL" : "SIZE NORMAL", "");
    }

    void OnScrollBarScrolling()
    {
        scrollHelper.FadeInScrollbar(2.0f);
    }

    // Sent by a category row's toggle after it flipped; every row's tick is written to its bit.
    void ButtonToggleCategory()
    {
        for (int i = 0; i < rowToggles.Count; i++)
        {
            Globals.savegame.bsSelectedCategories.SetBit(Globals.gameBehavior.storedCategories[rowCategories[i]].categoryHashID, rowToggles[i].IsOn);
        }
    }

    // Steps easy -> medium -> hard -> easy.
    void ButtonDifficulty()
    {
        Globals.savegame.customGameDifficulty = (Globals.savegame.customGameDifficulty + 1) % difficultyTextIDs.Length;
        UpdateSettingTexts();
    }

    // Switches between the small (0) and the normal (1) board.
    void ButtonSize()
    {
        Globals.savegame.customGameSize = Globals.savegame.customGameSize == 0 ? 1 : 0;
        UpdateSettingTexts();
    }

    public void ButtonToggleHideWords()
    {
        Globals.savegame.GetSetHideAnswerWords = toggleHideWords.IsOn;
    }

    void ButtonPlay()
    {
        Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Gameplay, 0f);
        Globals.menuAdminBehavior.HideTopMenu();

        Globals.gameBehavior.StartNewCustomGame();
    }

    public override void OnTransitionToStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        Globals.menuAdminBehavior.ShowTopMenu();

        UpdateSettingTexts();
        toggleHideWords.IsOn = Globals.savegame.GetSetHideAnswerWords;

        MakeList();
    }

    public override void OnTransitionToEnd(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        Globals.menuAdminBehavior.PreLoadMenus();
    }

    public override void OnTransitionFromStart(MenuAdminBehavior.MenuType from, MenuAdminBehavior.MenuType to)
    {
        // Saves when leaving, so the selections made here are written.
        Globals.saveManager.Save(true);
    }

    public override void OnBackButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive)
        {
            return;
        }

        if (Globals.returnToGameplayOnClose)
        {
            Globals.menuAdminBehavior.DoReturnToGameplay();
        }
        else
        {
            Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.Custom, MenuAdminBehavior.MenuType.Main, 0f);
        }
    }

    public override void OnMenuButtonPressed()
    {
        if (Globals.messageBoxBehavior.isActive)
        {
            return;
        }
    }
}
