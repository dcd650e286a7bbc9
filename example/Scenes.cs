/*
 * Builds the two scenes the host registers with Player: a loader scene with a camera, a network
 * object and a load admin, and a main scene with the admin, message box, goal banners, every menu
 * and the gameplay screen. Start resets Player, registers BuildLoad and BuildMain as the builders
 * for the two scene names, and loads the loader scene. Each builder makes its roots with Root,
 * which leaves them inactive, so components added under them don't wake while their fields are
 * still empty. Small helpers such as Child, Text, Sliced, Button, Toggle, Pool and Scroll create
 * children and components and return them for wiring. Button and Toggle also record each tappable
 * item in the shared buttons map, which BuildMain empties first and Tap reads to press an item and
 * then step a frame.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// The host's part of the editor's scenes: "Scene Load" and "Scene Main" built in code, every object
/// the game reads at run time wired as the editor would. Objects are built inactive, wired, then
/// activated in an order that lets every Awake find what it reads.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Every tk2dUIItem of the current Scene Main by the method it sends, so the host can tap it.
    /// </summary>
    public static Dictionary<string, tk2dUIItem> buttons = new Dictionary<string, tk2dUIItem>();

    /// <summary>
    /// A fresh start: the game's statics as a new process has them, both scenes registered and
    /// "Scene Load" loaded.
    /// </summary>
    public static void Start()
    {
        // Reset is given the assembly that holds Globals, the game's code, and it runs before any
        // scene is registered or loaded, so those happen on the reset state.
        Player.Reset(typeof(Globals).Assembly);
        // Each scene name from Globals is tied to the method that builds its objects; the methods
        // are passed here, not called.
        Player.RegisterScene(Globals.SCENE_LOADER, BuildLoad);
        Player.RegisterScene(Globals.SCENE_MAIN, BuildMain);
        // Only the loader scene is loaded here; BuildMain is not run by Start.
        Player.LoadScene(Globals.SCENE_LOADER);
    }

    /// <summary>
    /// Taps the button that sends this method, then runs a frame.
    /// </summary>
    public static void Tap(string method)
    {
        // The indexer throws KeyNotFoundException for a key that was never registered. Before
        // Scene Main is built the map is empty, and items sharing a method are found by their own
        // key, such as "ButtonOK" or "Custom/ButtonPlay".
        buttons[method].Tap();
        // The step comes after the tap, so the caller sees one frame run after the press before
        // Tap returns.
        Player.Step();
    }

    /// <summary>
    /// Builds the loader scene: three inactive roots, with the load admin given both camera
    /// components from the first root. It adds no buttons, so the buttons map is left as it was.
    /// </summary>
    static void BuildLoad()
    {
        GameObject goCamera = Root("Camera");
        Camera camera = goCamera.AddComponent<Camera>();
        tk2dCamera tkCamera = goCamera.AddComponent<tk2dCamera>();

        GameObject goNetwork = Root("NorvitiaNetwork");
        goNetwork.AddComponent<NorvitiaNetwork>();

        GameObject goLoad = Root("LoadAdmin");
        LoadAdminBehavior loadAdmin = goLoad.AddComponent<LoadAdminBehavior>();
        loadAdmin.CameraGame = camera;
        loadAdmin.tk2dCameraGame = tkCamera;

        // Camera and network are activated before the load admin, so both are awake by the time
        // the load admin's Awake runs.
        goCamera.SetActive(true);
        goNetwork.SetActive(true);
        goLoad.SetActive(true);
    }

    /// <summary>
    /// Builds Scene Main under six roots: Camera, Admin, MessageBox, Goal Banners, Menus and Game.
    /// All of them stay inactive while fields are wired, and the roots are activated at the end in
    /// a fixed order.
    /// </summary>
    static void BuildMain()
    {
        // Dictionary.Add throws on a key already present, so without this clear a second build of
        // Scene Main would fail at its first button.
        buttons.Clear();

        // Camera
        GameObject goCamera = Root("Camera");
        Camera camera = goCamera.AddComponent<Camera>();
        tk2dCamera tkCamera = goCamera.AddComponent<tk2dCamera>();

        // Admin
        GameObject goAdmin = Root("Admin");
        // The admin root carries AdminBehavior. Under it sit the fade image, the two ad objects,
        // the demo banner and the earned-stars panel, which the admin references directly.
        AdminBehavior admin = goAdmin.AddComponent<AdminBehavior>();
        admin.gameCamera = camera;
        admin.tkCamera = tkCamera;
        // SceneObject points at the admin's own GameObject, not a child.
        admin.SceneObject = goAdmin;
        // The sprite collection is added to the admin root itself, with four sprite names.
        admin.scMain = goAdmin.AddComponent<tk2dSpriteCollectionData>();
        admin.scMain.spriteNames = new string[] { "StarSmallOff", "StarSmallOn", "Letter", "Highlighter" };
        // The fade image is 640 by 960, the same size as the gameplay background and the gameplay
        // fade.
        admin.imageFadeFromBlack = Sliced("Fade From Black", goAdmin.transform, 640, 960);
        admin.norvitiaInterstitial = Child("Norvitia Interstitial", goAdmin.transform).AddComponent<NorvitiaAdInterstitial>();
        // The transform field is the same child's transform that the component is on, so both
        // fields point at one object.
        admin.transNorvitiaInterstitial = admin.norvitiaInterstitial.transform;
        admin.norvitiaBanner = Child("Norvitia Banner", goAdmin.transform).AddComponent<NorvitiaAdBanner>();
        admin.transNorvitiaBanner = admin.norvitiaBanner.transform;
        admin.goNorvitiaDemoBanner = Child("Demo Banner", goAdmin.transform);
        // The demo banner starts hidden. Its description text and button are built inside it, so
        // they stay hidden while it is inactive.
        admin.goNorvitiaDemoBanner.SetActive(false);
        admin.textDemoBannerDescription = Text("Demo Banner Description", admin.goNorvitiaDemoBanner.transform);
        // No field keeps this button. It sends to the admin root and is reached only as
        // buttons["ButtonNorvitiaDemoBanner"].
        Button("Demo Banner Button", admin.goNorvitiaDemoBanner.transform, goAdmin, "ButtonNorvitiaDemoBanner");
        admin.goEarnedStars = Child("Earned Stars", goAdmin.transform);
        admin.goEarnedStars.SetActive(false);
        admin.textEarnedStars = Text("Earned Stars Count", admin.goEarnedStars.transform);

        // A single platform prefab is made here.
        GameObject prefabPlatform = Prefab("Platform");
        prefabPlatform.AddComponent<NorvitiaPlatformMonobehaviour>();
        Transform transPlatform = prefabPlatform.transform;
        // The same transform goes into all six platform fields, so whichever one the admin reads,
        // it gets this one prefab.
        admin.prefabPlatformGooglePlay = transPlatform;
        admin.prefabPlatformIOS = transPlatform;
        admin.prefabPlatformDesktop = transPlatform;
        admin.prefabPlatformMac = transPlatform;
        admin.prefabPlatformAmazon = transPlatform;
        admin.prefabPlatformWindowsUniversal = transPlatform;

        // Message box
        GameObject goMessageBox = Root("MessageBox");
        MessageBoxBehaviour messageBox = goMessageBox.AddComponent<MessageBoxBehaviour>();
        // The admin keeps a reference to the message box behaviour on the separate MessageBox
        // root.
        admin.the_messageBoxBehavior = messageBox;
        messageBox.textMessage = Text("Message", goMessageBox.transform);
        // Confirm, Cancel and OK all send to the message box root. Each button's label is a child
        // of it and is kept by the box.
        messageBox.GoButtonConfirm = Button("Button Confirm", goMessageBox.transform, goMessageBox, "ButtonConfirm").gameObject;
        messageBox.LabelButtonConfirm = Text("Label", messageBox.GoButtonConfirm.transform);
        messageBox.GoButtonCancel = Button("Button Cancel", goMessageBox.transform, goMessageBox, "ButtonCancel").gameObject;
        messageBox.LabelButtonCancel = Text("Label", messageBox.GoButtonCancel.transform);
        // OK sends the same method as Confirm, so it is registered under its own key "ButtonOK".
        // With the default key, Add would throw on a second "ButtonConfirm".
        messageBox.GoButtonOK = Button("Button OK", goMessageBox.transform, goMessageBox, "ButtonConfirm", "ButtonOK").gameObject;
        messageBox.LabelButtonOK = Text("Label", messageBox.GoButtonOK.transform);
        messageBox.GoRate = Child("Rate", goMessageBox.transform);
        Text("Rate Title", messageBox.GoRate.transform, "RATE TITLE");
        messageBox.LabelMessageRate = Text("Rate Message", messageBox.GoRate.transform, "RATE DESC");
        // The three rate buttons keep no field. Each has a label with a text ID and is reachable
        // only through the map.
        Text("Label", Button("Button Rate Yes", messageBox.GoRate.transform, goMessageBox, "ButtonRateYes").transform, "BTN RATE YES");
        Text("Label", Button("Button Rate Maybe", messageBox.GoRate.transform, goMessageBox, "ButtonRateMaybe").transform, "BTN RATE MAYBE");
        Text("Label", Button("Button Rate No", messageBox.GoRate.transform, goMessageBox, "ButtonRateNo").transform, "BTN RATE NO");
        messageBox.GoTextInput = Child("Text Input", goMessageBox.transform);
        // The text input component sits on the Text Input child, with the cursor text beside it.
        messageBox.TextInput = messageBox.GoTextInput.AddComponent<tk2dUITextInput>();
        messageBox.LabelTextCursor = Text("Cursor", messageBox.GoTextInput.transform);
        // This button also sends to the message box root, with ButtonClickedOutsideButtons as the
        // method name.
        Button("Outside Buttons", goMessageBox.transform, goMessageBox, "ButtonClickedOutsideButtons");

        // Goal banners
        GameObject goGoals = Root("Goal Banners");
        GoalBehavior goalBehavior = goGoals.AddComponent<GoalBehavior>();
        goalBehavior.transMoveBannerToPosition = Child("Banner Position", goGoals.transform).transform;
        goalBehavior.transBannersToShow = Child("Banner", goGoals.transform).transform;
        // The banner is placed at local (0, 68, -5) and hidden. Its description text is created
        // inside it.
        goalBehavior.transBannersToShow.localPosition = new Vector3(0, 68, -5);
        goalBehavior.transBannersToShow.gameObject.SetActive(false);
        goalBehavior.textBannerDescription = Text("Banner Description", goalBehavior.transBannersToShow);

        // Menus
        GameObject goMenus = Root("Menus");
        MenuAdminBehavior menuAdmin = goMenus.AddComponent<MenuAdminBehavior>();

        // Each Build method makes its menu inactive under Menus and returns it, and the menu admin
        // keeps only the transform. The main menu also gets goMenus, so its upgrade button can
        // send to the menu admin.
        menuAdmin.MainMenu = BuildMainMenu(goMenus.transform, goMenus).transform;
        menuAdmin.Puzzles = BuildPuzzles(goMenus.transform).transform;
        menuAdmin.Category = BuildCategory(goMenus.transform).transform;
        menuAdmin.HardPuzzles = BuildHardPuzzles(goMenus.transform).transform;
        menuAdmin.HardCategory = BuildHardCategory(goMenus.transform).transform;
        menuAdmin.Custom = BuildCustom(goMenus.transform).transform;
        menuAdmin.Options = BuildOptions(goMenus.transform).transform;
        menuAdmin.Goals = BuildGoals(goMenus.transform).transform;
        menuAdmin.Credits = BuildCredits(goMenus.transform).transform;
        menuAdmin.Upgrade = BuildUpgrade(goMenus.transform).transform;
        // The Game root is created before BuildGameplay because that method adds GameBehavior to
        // it. It is a root of its own, separate from Menus.
        GameObject goGame = Root("Game");
        menuAdmin.Gameplay = BuildGameplay(goMenus.transform, goMenus, goGame).transform;

        // Top menu
        menuAdmin.transTopMenu = Child("Top Menu", goMenus.transform).transform;
        // The top menu sits at local (0, 130, -6) under Menus and holds two bars: Main and Back.
        menuAdmin.transTopMenu.localPosition = new Vector3(0, 130, -6);
        menuAdmin.topMenuMain = Child("Top Menu Main", menuAdmin.transTopMenu);
        // Each of these buttons also gets a tk2dSprite that the menu admin keeps. The upgrade
        // button here uses the plain key "MenuButtonUpgrade", while the main menu's copy of it
        // uses "MainMenu/MenuButtonUpgrade".
        menuAdmin.spriteTopMenuButtonPuzzles = Button("Button Puzzles", menuAdmin.topMenuMain.transform, goMenus, "MenuButtonPuzzles").gameObject.AddComponent<tk2dSprite>();
        menuAdmin.spriteTopMenuButtonCustom = Button("Button Custom", menuAdmin.topMenuMain.transform, goMenus, "MenuButtonCustom").gameObject.AddComponent<tk2dSprite>();
        menuAdmin.spriteTopMenuButtonOptions = Button("Button Options", menuAdmin.topMenuMain.transform, goMenus, "MenuButtonOptions").gameObject.AddComponent<tk2dSprite>();
        menuAdmin.spriteTopMenuButtonUpgrade = Button("Button Upgrade", menuAdmin.topMenuMain.transform, goMenus, "MenuButtonUpgrade").gameObject.AddComponent<tk2dSprite>();
        Button("Button Close", menuAdmin.topMenuMain.transform, goMenus, "MenuButtonClose");
        menuAdmin.topMenuBack = Child("Top Menu Back", menuAdmin.transTopMenu);
        // The back bar starts hidden while the main bar shows.
        menuAdmin.topMenuBack.SetActive(false);
        Button("Button Back", menuAdmin.topMenuBack.transform, goMenus, "MenuButtonBack");

        // Activation: the camera and the admin first (it creates the platform, the managers and
        // loads the save), then the objects whose Awake reads them.
        goCamera.SetActive(true);
        goAdmin.SetActive(true);
        goGame.SetActive(true);
        goGoals.SetActive(true);
        goMenus.SetActive(true);
    }

    /// <summary>
    /// Play sends to the main menu object itself. Upgrade sends to Menus, the menu admin, with the
    /// same method as the top menu's upgrade button.
    /// </summary>
    static GameObject BuildMainMenu(Transform parent, GameObject goMenus)
    {
        GameObject go = Menu("Main", parent);
        MenuMain menu = go.AddComponent<MenuMain>();
        Text("Title", go.transform, "TITLE");
        Text("Label", Button("Button Play", go.transform, go, "ButtonPlay").transform, "BTN PLAY");
        GameObject goBottom = Child("Bottom Buttons", go.transform);
        GuiAnchor anchor = goBottom.AddComponent<GuiAnchor>();
        // The bottom buttons are anchored 200 units above the screen bottom, and MoveDownOnPaid is
        // handed that same anchor.
        anchor.anchor = GuiAnchor.AnchorPoint.Bottom;
        anchor.anchorOffset = new Vector2(0, 200);
        MoveDownOnPaid moveDown = goBottom.AddComponent<MoveDownOnPaid>();
        moveDown.guiAnchor = anchor;
        // This button is registered under "MainMenu/MenuButtonUpgrade" because the top menu's
        // upgrade button, built later, takes the plain method name.
        menu.goButtonUpgrade = Button("Button Upgrade", goBottom.transform, goMenus, "MenuButtonUpgrade", "MainMenu/MenuButtonUpgrade").gameObject;
        Text("Label", menu.goButtonUpgrade.transform, "BTN UPGRADE");
        return go;
    }

    /// <summary>
    /// The menu gets its helper, area, scrollbar and content transform from one Scroll call, so
    /// they all belong to the same scroll hierarchy.
    /// </summary>
    static GameObject BuildPuzzles(Transform parent)
    {
        GameObject go = Menu("Puzzles", parent);
        MenuPuzzles menu = go.AddComponent<MenuPuzzles>();
        Text("Heading", go.transform, "PUZZLES");
        menu.scrollHelper = Scroll(go.transform);
        menu.scrollArea = menu.scrollHelper.scrollArea;
        menu.scrollbar = menu.scrollArea.scrollBar;
        menu.transScrollContent = menu.scrollArea.contentContainer.transform;
        menu.poolCategories = Pool("Pool Categories", go.transform);
        // Each call to CategoryItemPrefab builds a new prefab. The hard-puzzles menu gets its own
        // prefab, not this one.
        menu.prefabButtonPuzzlePack = CategoryItemPrefab();
        // The hard-puzzles button reuses the pack button prefab rather than a separate one.
        menu.prefabHardPuzzlesButton = menu.prefabButtonPuzzlePack;
        return go;
    }

    /// <summary>
    /// Levels go under a plain Contents child with no scroll area, unlike the hard category menu.
    /// </summary>
    static GameObject BuildCategory(Transform parent)
    {
        GameObject go = Menu("Category", parent);
        MenuCategory menu = go.AddComponent<MenuCategory>();
        menu.textCategoryHeader = Text("Heading", go.transform);
        menu.transContents = Child("Contents", go.transform).transform;
        menu.poolLevels = Pool("Pool Levels", go.transform);
        menu.prefabPuzzleItem = LevelItemPrefab();
        return go;
    }

    static GameObject BuildHardPuzzles(Transform parent)
    {
        GameObject go = Menu("HardPuzzles", parent);
        MenuHardPuzzles menu = go.AddComponent<MenuHardPuzzles>();
        Text("Heading", go.transform, "PZ HARDLEVELS");
        menu.scrollHelper = Scroll(go.transform);
        menu.transScrollContent = menu.scrollHelper.scrollArea.contentContainer.transform;
        menu.poolCategories = Pool("Pool Packs", go.transform);
        menu.prefabButtonPuzzlePack = CategoryItemPrefab();
        // The show-words toggle sends to this menu. Its label with a text ID is a child of the
        // toggle.
        menu.toggleShowWords = Toggle("Toggle Show Words", go.transform, go, "ButtonToggleShowWords");
        Text("Label", menu.toggleShowWords.transform, "SHOW WORDS");
        return go;
    }

    static GameObject BuildHardCategory(Transform parent)
    {
        GameObject go = Menu("HardCategory", parent);
        MenuHardCategory menu = go.AddComponent<MenuHardCategory>();
        menu.textCategoryHeader = Text("Heading", go.transform);
        // Here, unlike the normal category menu, the contents are the scroll area's content
        // container.
        menu.scrollHelper = Scroll(go.transform);
        menu.transContents = menu.scrollHelper.scrollArea.contentContainer.transform;
        menu.poolLevels = Pool("Pool Levels", go.transform);
        menu.prefabPuzzleItem = LevelItemPrefab();
        return go;
    }

    static GameObject BuildCustom(Transform parent)
    {
        GameObject go = Menu("Custom", parent);
        MenuCustom menu = go.AddComponent<MenuCustom>();
        Text("Heading", go.transform, "CUSTOM");
        Text("Categories", go.transform, "CATEGORIES");
        menu.scrollHelper = Scroll(go.transform);
        menu.transScrollContent = menu.scrollHelper.scrollArea.contentContainer.transform;
        menu.poolCategories = Pool("Pool Categories", go.transform);

        // The category toggle prefab is built by hand instead of through Toggle, so it gets no key
        // in buttons.
        GameObject prefab = Prefab("Category Toggle");
        prefab.AddComponent<tk2dTextMesh>();
        // As in SlicedOn, a mesh filter with an empty mesh is added next to the text mesh.
        prefab.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        tk2dUIItem uiItem = prefab.AddComponent<tk2dUIItem>();
        tk2dUIToggleButton toggle = prefab.AddComponent<tk2dUIToggleButton>();
        toggle.uiItem = uiItem;
        toggle.sendMessageTarget = go;
        toggle.SendMessageOnToggleMethodName = "ButtonToggleCategory";
        menu.prefabCategoryToggle = prefab;

        Text("Label", go.transform, "DIFFICULTY");
        // The Difficulty and Size labels are children of their buttons, and the menu keeps their
        // text meshes. These labels get no text ID.
        menu.textDifficulty = Text("Label", Button("Button Difficulty", go.transform, go, "ButtonDifficulty").transform);
        Text("Label", go.transform, "SIZE");
        menu.textSize = Text("Label", Button("Button Size", go.transform, go, "ButtonSize").transform);
        menu.toggleHideWords = Toggle("Toggle Hide Words", go.transform, go, "ButtonToggleHideWords");
        Text("Label", menu.toggleHideWords.transform, "HIDE WORDS");
        // This button is registered under "Custom/ButtonPlay" because the main menu's Play button
        // already holds the key "ButtonPlay".
        Text("Label", Button("Button Play", go.transform, go, "ButtonPlay", "Custom/ButtonPlay").transform, "BTN PLAY");
        return go;
    }

    static GameObject BuildOptions(Transform parent)
    {
        GameObject go = Menu("Options", parent);
        MenuOptions menu = go.AddComponent<MenuOptions>();
        Text("Heading", go.transform, "OPTIONS");
        menu.scrollHelper = Scroll(go.transform);
        // Every option row is built inside the scroll content, so it moves with the scroll area.
        Transform content = menu.scrollHelper.scrollArea.contentContainer.transform;

        Text("Label", content, "LANGUAGE");
        menu.textLanguage = Text("Language", content);
        Button("Button Language Prev", content, go, "ButtonLanguagePrev");
        Button("Button Language Next", content, go, "ButtonLanguageNext");
        Text("Label", content, "COLOR THEME");
        menu.textColorTheme = Text("Color Theme", content);
        Button("Button Color Theme Prev", content, go, "ButtonColorThemePrev");
        Button("Button Color Theme Next", content, go, "ButtonColorThemeNext");
        menu.toggleShowTimer = Toggle("Toggle Show Timer", content, go, "ButtonToggleShowTimer");
        Text("Label", menu.toggleShowTimer.transform, "SHOW TIMER");
        menu.toggleNotifications = Toggle("Toggle Notifications", content, go, "ButtonToggleNotifications");
        Text("Label", menu.toggleNotifications.transform, "NOTIFICATIONS");
        menu.toggleFlashSelection = Toggle("Toggle Flash Selection", content, go, "ButtonToggleFlashSelection");
        Text("Label", menu.toggleFlashSelection.transform, "FLASH SELECTION");
        menu.toggleShowColorButton = Toggle("Toggle Color Button", content, go, "ButtonToggleShowColorButton");
        Text("Label", menu.toggleShowColorButton.transform, "COLOR THEME BUTTON");
        // The Game Center group starts hidden, and its toggle is built inside it.
        menu.goGameCenter = Child("Game Center", content);
        menu.goGameCenter.SetActive(false);
        menu.toggleGameCenter = Toggle("Toggle Game Center", menu.goGameCenter.transform, go, "ButtonToggleGameCenter");
        Text("Label", menu.toggleGameCenter.transform, "GAME CENTER");
        // The menu keeps the reset button's transform, and its label is a child of it.
        menu.transButtonReset = Button("Button Reset", content, go, "ButtonResetPuzzles").transform;
        Text("Label", menu.transButtonReset, "BTN RESET PUZZLES");
        // The help button is registered under "Options/ButtonHelp" rather than its method name.
        Text("Label", Button("Button Help", content, go, "ButtonHelp", "Options/ButtonHelp").transform, "BTN HELP");
        Text("Label", Button("Button Credits", content, go, "ButtonCredits").transform, "BTN CREDITS");
        Text("Label", Button("Button Goals", content, go, "ButtonGoals").transform, "BTN GOALS");
        return go;
    }

    static GameObject BuildGoals(Transform parent)
    {
        GameObject go = Menu("Goals", parent);
        MenuGoals menu = go.AddComponent<MenuGoals>();
        Text("Heading", go.transform, "GOALS");
        menu.scrollHelper = Scroll(go.transform);
        menu.scrollArea = menu.scrollHelper.scrollArea;
        menu.scrollbar = menu.scrollArea.scrollBar;
        menu.poolGoalItems = Pool("Pool Goals", go.transform);
        menu.textYourStars = Text("Your Stars", go.transform);
        menu.anchorStarOnTop = Child("Star On Top", go.transform).AddComponent<GuiAnchor>();
        menu.anchorStarOnTop.anchor = GuiAnchor.AnchorPoint.TopRight;
        // The star is anchored to the top right corner, 60 units in and 160 units down.
        menu.anchorStarOnTop.anchorOffset = new Vector2(-60, -160);
        menu.goButtonGamecenter = Button("Button Gamecenter", go.transform, go, "ButtonGamecenter").gameObject;

        // Each goal item has a star sprite, three text meshes for its owner to fill, and a 600 by
        // 90 background. The menu keeps the prefab's transform.
        GameObject prefab = Prefab("Goal Item");
        GoalItem item = prefab.AddComponent<GoalItem>();
        item.spriteObtained = Child("Star", prefab.transform).AddComponent<tk2dSprite>();
        item.textGoalDescription = Text("Description", prefab.transform);
        item.textGoalReward = Text("Reward", prefab.transform);
        item.textGoalProgress = Text("Progress", prefab.transform);
        Sliced("Background", prefab.transform, 600, 90);
        menu.prefabGoalItem = prefab.transform;
        return go;
    }

    static GameObject BuildCredits(Transform parent)
    {
        GameObject go = Menu("Credits", parent);
        // The credits menu has no wired fields. Its two texts carry only text IDs.
        go.AddComponent<MenuCredits>();
        Text("Heading", go.transform, "CREDITS");
        Text("Credits", go.transform, "CREDITS TEXT");
        return go;
    }

    static GameObject BuildUpgrade(Transform parent)
    {
        GameObject go = Menu("Upgrade", parent);
        MenuUpgrade menu = go.AddComponent<MenuUpgrade>();
        Text("Heading", go.transform, "UPGRADE");
        menu.textUpgradeMessage = Text("Message", go.transform, "UPGRADE DESC");
        menu.progressIcon = Child("Progress", go.transform).AddComponent<ProgressButton>();
        menu.progressIcon.transProgressSprite = Child("Progress Sprite", menu.progressIcon.transform).transform;
        // The progress sprite starts hidden inside the progress button.
        menu.progressIcon.transProgressSprite.gameObject.SetActive(false);
        menu.goButtonRestore = Button("Button Restore", go.transform, go, "ButtonRestore").gameObject;
        Text("Label", menu.goButtonRestore.transform, "BTN RESTORE");
        menu.goUpgradeVersion = Child("Upgrade Version", go.transform);
        // The web version panel starts hidden while the upgrade version panel shows. Both pack
        // rows sit in the upgrade panel's Bottom Contents.
        menu.goWebVersion = Child("Web Version", go.transform);
        menu.goWebVersion.SetActive(false);
        menu.bottomContents = Child("Bottom Contents", menu.goUpgradeVersion.transform).transform;

        Text("Pack 1", menu.bottomContents, "PACK 1");
        Text("Pack 1 Description", menu.bottomContents, "PACK 1 DESC");
        menu.transButton1Button = Button("Button Buy Pack 1", menu.bottomContents, go, "ButtonBuyPack1").gameObject;
        // The buy label has no text ID, and the menu keeps it. The owned check next to it starts
        // hidden.
        menu.textBuyButton1 = Text("Label", menu.transButton1Button.transform);
        menu.transButton1Check = Child("Pack 1 Owned", menu.bottomContents);
        menu.transButton1Check.SetActive(false);
        Text("Pack 2", menu.bottomContents, "PACK 2");
        Text("Pack 2 Description", menu.bottomContents, "PACK 2 DESC");
        menu.transButton2Button = Button("Button Buy Pack 2", menu.bottomContents, go, "ButtonBuyPack2").gameObject;
        menu.textBuyButton2 = Text("Label", menu.transButton2Button.transform);
        menu.transButton2Check = Child("Pack 2 Owned", menu.bottomContents);
        menu.transButton2Check.SetActive(false);
        return go;
    }

    /// <summary>
    /// Wiring here is split between MenuGameplay on the menu object and GameBehavior on the Game
    /// root. Both receive parts of the same hierarchy, such as the letters area and the word list.
    /// </summary>
    static GameObject BuildGameplay(Transform parent, GameObject goMenus, GameObject goGame)
    {
        GameObject go = Menu("Gameplay", parent);
        MenuGameplay menu = go.AddComponent<MenuGameplay>();
        GameBehavior game = goGame.AddComponent<GameBehavior>();

        menu.spriteBackground = Sliced("Background", go.transform, 640, 960);
        menu.textTimer = Text("Timer", go.transform);
        menu.transLetters = Child("Letters", go.transform).transform;
        menu.poolLetters = Pool("Pool Letters", go.transform);
        GameObject prefabLetter = Prefab("Letter");
        LetterBehavior letter = prefabLetter.AddComponent<LetterBehavior>();
        letter.textLetter = Text("Text", prefabLetter.transform);
        menu.prefabLetter = prefabLetter.transform;

        menu.spriteSelectedWordBackground = Sliced("Selected Word Background", go.transform, 640, 60);
        game.textSelectedWord = Text("Selected Word", menu.spriteSelectedWordBackground.transform);
        game.highlightImage = Sliced("Highlight", menu.transLetters, 58, 58);
        game.highlightImage.gameObject.SetActive(false);
        // There are 27 highlighters, one per word slot. Each is 58 by 58, sits under Letters and
        // starts hidden.
        game.wordHighlighters = new tk2dSlicedSprite[27];
        for (int i = 0; i < game.wordHighlighters.Length; i++)
        {
            game.wordHighlighters[i] = Sliced("Word Highlighter " + (i + 1), menu.transLetters, 58, 58);
            game.wordHighlighters[i].gameObject.SetActive(false);
        }

        // Word list: nine slots a page, three columns of three; hard levels scroll over three pages.
        menu.scrollHelperWordlist = Scroll(go.transform);
        // This replaces the (0, -200, 0) that Scroll gave the area, moving the word list to y
        // -800.
        menu.scrollHelperWordlist.scrollArea.transform.localPosition = new Vector3(0, -800, 0);
        Transform wordlist = menu.scrollHelperWordlist.scrollArea.contentContainer.transform;
        // The background width of 1920 is three pages of 640.
        menu.spritePuzzleWordsBackground = Sliced("Word List Background", wordlist, 1920, 138);
        tk2dTextMesh[] words = new tk2dTextMesh[27];
        for (int i = 0; i < words.Length; i++)
        {
            tk2dUIItem wordButton = Button("Button Word " + (i + 1), wordlist, go, "ButtonWord" + (i + 1));
            // The page is i / 9, shifting x by 640; the column is i % 3, at -200, 0 and 200; the
            // row is (i / 3) % 3, 40 units apart downward. For example, i = 13 gives page 1,
            // column 1 and row 1, so the position is (640, -40, -1).
            wordButton.transform.localPosition = new Vector3((i / 9) * 640 - 200 + (i % 3) * 200, -((i / 3) % 3) * 40, -1);
            words[i] = wordButton.gameObject.AddComponent<tk2dTextMesh>();
        }
        // The 27 text meshes go one by one into separate numbered fields, in slot order.
        game.textPuzzleWord1 = words[0];
        game.textPuzzleWord2 = words[1];
        game.textPuzzleWord3 = words[2];
        game.textPuzzleWord4 = words[3];
        game.textPuzzleWord5 = words[4];
        game.textPuzzleWord6 = words[5];
        game.textPuzzleWord7 = words[6];
        game.textPuzzleWord8 = words[7];
        game.textPuzzleWord9 = words[8];
        game.textPuzzleWord10 = words[9];
        game.textPuzzleWord11 = words[10];
        game.textPuzzleWord12 = words[11];
        game.textPuzzleWord13 = words[12];
        game.textPuzzleWord14 = words[13];
        game.textPuzzleWord15 = words[14];
        game.textPuzzleWord16 = words[15];
        game.textPuzzleWord17 = words[16];
        game.textPuzzleWord18 = words[17];
        game.textPuzzleWord19 = words[18];
        game.textPuzzleWord20 = words[19];
        game.textPuzzleWord21 = words[20];
        game.textPuzzleWord22 = words[21];
        game.textPuzzleWord23 = words[22];
        game.textPuzzleWord24 = words[23];
        game.textPuzzleWord25 = words[24];
        game.textPuzzleWord26 = words[25];
        game.textPuzzleWord27 = words[26];
        menu.goButtonScrollLeft = Button("Button Scroll Left", go.transform, go, "ButtonScrollLeft").gameObject;
        menu.goButtonScrollRight = Button("Button Scroll Right", go.transform, go, "ButtonScrollRight").gameObject;

        // The category bubble sits in the word list content, so it scrolls with the words. It
        // starts hidden.
        menu.transCategoryBubble = Child("Category Bubble", wordlist).transform;
        menu.transCategoryBubble.gameObject.SetActive(false);
        menu.spriteBubbleBackground = Sliced("Bubble Background", menu.transCategoryBubble, 200, 50);
        menu.textBubbleCategory = Text("Bubble Category", menu.transCategoryBubble);

        // Buttons along the top
        menu.goHintButton = Button("Button Hint", go.transform, go, "ButtonHint").gameObject;
        menu.imageButtonHint = menu.goHintButton.AddComponent<tk2dSprite>();
        // The menu button sends ButtonOpenTopMenu to Menus, the menu admin, not to the gameplay
        // menu.
        menu.imageButtonMenu = Button("Button Menu", go.transform, goMenus, "ButtonOpenTopMenu").gameObject.AddComponent<tk2dSprite>();
        GameObject goColorTheme = Button("Button Color Theme", go.transform, go, "ButtonColorTheme").gameObject;
        menu.imageButtonColorTheme = goColorTheme.AddComponent<tk2dSprite>();
        // The color theme button carries both a sprite and an anchor, 45 units in from the top
        // right and 150 down.
        menu.anchorColorThemeButton = goColorTheme.AddComponent<GuiAnchor>();
        menu.anchorColorThemeButton.anchor = GuiAnchor.AnchorPoint.TopRight;
        menu.anchorColorThemeButton.anchorOffset = new Vector2(-45, -150);

        // The gameplay top menu
        GameObject goGameMenu = Child("Gameplay Menu", go.transform);
        // The five gameplay menu buttons send to the gameplay menu object, and each has a label
        // with a text ID.
        Text("Label", Button("Button Home", goGameMenu.transform, go, "ButtonHome").transform, "BTN HOME");
        Text("Label", Button("Button Generate", goGameMenu.transform, go, "ButtonGenerate").transform, "BTN GENERATE");
        Text("Label", Button("Button Solve", goGameMenu.transform, go, "ButtonSolve").transform, "BTN SOLVE");
        Text("Label", Button("Button Menu Main", goGameMenu.transform, go, "ButtonMenu").transform, "BTN MENU");
        Text("Label", Button("Button Menu Close", goGameMenu.transform, go, "ButtonClose").transform, "BTN CLOSE");

        // Finished window
        game.spriteFadeBackground = Sliced("Fade Background", go.transform, 640, 960);
        // The fade background starts hidden and is the same 640 by 960 size as the gameplay
        // background.
        game.spriteFadeBackground.gameObject.SetActive(false);
        menu.goFinishedWindow = Child("Finished Window", go.transform);
        // The finished window starts hidden, so everything built inside it stays hidden until it
        // is shown.
        menu.goFinishedWindow.SetActive(false);
        Transform window = menu.goFinishedWindow.transform;
        menu.transFinishedPuzzleHeading = Text("Heading", window, "PUZZLE COMPLETE").transform;
        menu.imageStar = Sliced("Star", window, 100, 100);
        menu.transStarFlying = Child("Star Flying", window).transform;
        menu.imageFlyingStar = Sliced("Flying Star", menu.transStarFlying, 100, 100);
        menu.textFinishedTime = Text("Time", window);
        menu.textFinishedBestTime = Text("Best Time", window);
        game.goHiddenWordsFinishBonus = Child("Hidden Words Bonus", window);
        // The hidden-words bonus starts hidden inside the finished window.
        game.goHiddenWordsFinishBonus.SetActive(false);
        Text("Label", game.goHiddenWordsFinishBonus.transform, "HIDDEN WORDS BONUS");
        Text("Label", Button("Button Next", window, go, "ButtonFinishedPuzzleNext").transform, "BTN NEXT");
        Text("Label", Button("Button Finished Menu", window, go, "ButtonFinish_Menu").transform, "BTN MENU");

        // Tutorial bubble
        game.goTutorial = Child("Tutorial", go.transform);
        // The tutorial bubble starts hidden, and its text is kept by GameBehavior.
        game.goTutorial.SetActive(false);
        game.textTutorial = Text("Tutorial Text", game.goTutorial.transform);
        return go;
    }

    /// <summary>
    /// Builds a new prefab on every call. The 600 by 100 background sprite sits on the prefab root
    /// itself, not on a child.
    /// </summary>
    static GameObject CategoryItemPrefab()
    {
        GameObject prefab = Prefab("Category Item");
        CategoryItemBehavior item = prefab.AddComponent<CategoryItemBehavior>();
        item.imageBackground = SlicedOn(prefab, 600, 100);
        item.textItem = Text("Name", prefab.transform);
        item.textCompletion = Text("Completion", prefab.transform);
        // This uiItem is not added to buttons, so Tap can't reach items made from this prefab.
        item.uiItem = prefab.AddComponent<tk2dUIItem>();
        item.goLittleStar = Child("Little Star", prefab.transform);
        return prefab;
    }

    /// <summary>
    /// Built the same way as the category item: the background is on the root, and the uiItem stays
    /// out of buttons. It adds two 40 by 40 star sprites.
    /// </summary>
    static GameObject LevelItemPrefab()
    {
        GameObject prefab = Prefab("Level Item");
        LevelItemBehavior item = prefab.AddComponent<LevelItemBehavior>();
        item.imageBackground = SlicedOn(prefab, 600, 100);
        item.textItem = Text("Name", prefab.transform);
        item.textTime = Text("Time", prefab.transform);
        item.imageStar = Sliced("Star", prefab.transform, 40, 40);
        item.imageStar2Hard = Sliced("Star 2", prefab.transform, 40, 40);
        item.uiItem = prefab.AddComponent<tk2dUIItem>();
        return prefab;
    }

    /// <summary>
    /// Builds a Scroll child holding the helper. Beneath it sit the area with its content, the
    /// scrollbar as the area's sibling, and the two masks.
    /// </summary>
    static ScrollHelperBehavior Scroll(Transform parent)
    {
        GameObject go = Child("Scroll", parent);
        ScrollHelperBehavior helper = go.AddComponent<ScrollHelperBehavior>();
        GameObject goArea = Child("Scroll Area", go.transform);
        // The area and the top mask are both placed at y -200. The bottom mask stays at the
        // origin.
        goArea.transform.localPosition = new Vector3(0, -200, 0);
        helper.scrollArea = goArea.AddComponent<tk2dUIScrollableArea>();
        helper.scrollArea.contentContainer = Child("Content", goArea.transform);
        GameObject goBar = Child("Scrollbar", go.transform);
        helper.scrollArea.scrollBar = goBar.AddComponent<tk2dUIScrollbar>();
        helper.transTopMask = Child("Top Mask", go.transform).transform;
        helper.transTopMask.localPosition = new Vector3(0, -200, 0);
        helper.transBottomMask = Child("Bottom Mask", go.transform).transform;
        // The bar background is 10 by 600 and the knob is 10 by 60.
        helper.spriteScrollBarBackground = Sliced("Scrollbar Background", goBar.transform, 10, 600);
        helper.spriteScrollKnob = Sliced("Scrollbar Knob", goBar.transform, 10, 60);
        return helper;
    }

    /// <summary>
    /// Each pool is a SpawnPool on a child of its own under the menu.
    /// </summary>
    static SpawnPool Pool(string name, Transform parent)
    {
        return Child(name, parent).AddComponent<SpawnPool>();
    }

    /// <summary>
    /// A menu is made inactive itself, so it stays hidden after its root is activated.
    /// </summary>
    static GameObject Menu(string name, Transform parent)
    {
        GameObject go = Child(name, parent);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Root objects start inactive, so components added under them don't run Awake until the
    /// builder activates the root.
    /// </summary>
    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// The new GameObject is given to Player.Prefab, and whatever that returns is used as the
    /// prefab. Unlike Root, nothing here sets it inactive.
    /// </summary>
    static GameObject Prefab(string name)
    {
        return Player.Prefab(new GameObject(name));
    }

    /// <summary>
    /// Passing false to SetParent keeps the identity local transform instead of adjusting it to the
    /// parent's world transform. The child stays active itself but is inactive in the hierarchy
    /// while its root is.
    /// </summary>
    static GameObject Child(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// A TextBehavior is added only when a text ID is given. Without one, the object gets just the
    /// text mesh.
    /// </summary>
    static tk2dTextMesh Text(string name, Transform parent, string textID = null)
    {
        GameObject go = Child(name, parent);
        tk2dTextMesh text = go.AddComponent<tk2dTextMesh>();
        if (textID != null)
        {
            go.AddComponent<TextBehavior>().TextID = textID;
        }
        return text;
    }

    /// <summary>
    /// Creates a named child and puts a sliced sprite of the given size on it.
    /// </summary>
    static tk2dSlicedSprite Sliced(string name, Transform parent, float width, float height)
    {
        return SlicedOn(Child(name, parent), width, height);
    }

    /// <summary>
    /// The mesh filter lets scroll areas measure the sprite.
    /// </summary>
    static tk2dSlicedSprite SlicedOn(GameObject go, float width, float height)
    {
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        tk2dSlicedSprite sprite = go.AddComponent<tk2dSlicedSprite>();
        // The dimensions are set from the arguments as given, for example 600 by 100 for item
        // backgrounds.
        sprite.dimensions = new Vector2(width, height);
        return sprite;
    }

    /// <summary>
    /// Creates a child with a tk2dUIItem that sends the method to the target. It is registered
    /// under the key if one is given, otherwise under the method name.
    /// </summary>
    static tk2dUIItem Button(string name, Transform parent, GameObject target, string method, string key = null)
    {
        tk2dUIItem uiItem = Child(name, parent).AddComponent<tk2dUIItem>();
        uiItem.sendMessageTarget = target;
        uiItem.SendMessageOnClickMethodName = method;
        // Dictionary.Add throws ArgumentException when the key is already taken, so two buttons
        // with the same method need distinct keys.
        buttons.Add(key ?? method, uiItem);
        return uiItem;
    }

    /// <summary>
    /// Unlike Button, a toggle is always registered under its method name, so two toggles sending
    /// the same method would make Add throw.
    /// </summary>
    static tk2dUIToggleButton Toggle(string name, Transform parent, GameObject target, string method)
    {
        GameObject go = Child(name, parent);
        tk2dUIItem uiItem = go.AddComponent<tk2dUIItem>();
        tk2dUIToggleButton toggle = go.AddComponent<tk2dUIToggleButton>();
        toggle.uiItem = uiItem;
        toggle.sendMessageTarget = target;
        toggle.SendMessageOnToggleMethodName = method;
        buttons.Add(method, uiItem);
        return toggle;
    }
}
