/*
 * Builds every scene and prefab in code. RegisterScenes maps names to factory methods in
 * SceneManager.scenes and Resources.prefabs, and each factory creates its object tree and sets the
 * references the game scripts read. Obj, Add and Script make objects, and Auto fills whatever
 * public fields are still empty with placeholder children. MakeDialog and Wire build hidden
 * dialogs whose buttons call named methods, and Configure copies the constructor's settings onto
 * fields. Each factory assigns its hand-wired references first and runs Auto last, because Auto
 * leaves any field that already holds a value untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CameraTransitions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes and prefabs, as the Unity editor would have saved them: objects, their scripts and
/// the inspector's values. Plain UI fields get a blank placeholder object of their own.
/// </summary>
public partial class Host
{
    private void RegisterScenes()
    {
        SceneManager.scenes["splash"] = SplashScene;
        SceneManager.scenes["loading"] = LoadingScene;
        SceneManager.scenes["mainmenu"] = MainMenuScene;
        SceneManager.scenes["map"] = MapScene;
        SceneManager.scenes["level"] = LevelScene;
        SceneManager.scenes["crosspromotion"] = CrossPromotionScene;
        // Loading any of these names builds nothing, since their factories return null.
        foreach (var empty in new[] { "paywall", "demo", "credits", "editor" }) SceneManager.scenes[empty] = () => null;
        // Prefab factories are keyed by load path. The last two MakeDialog arguments name the
        // methods that Escape and Enter trigger; null leaves that key unbound.
        Resources.prefabs["Prefabs/formOptions"] = () => MakeDialog<formOptions>("formOptions", null, "Cancel", "Ok").gameObject;
        Resources.prefabs["Prefabs/formQuitGame"] = () => MakeDialog<formQuitGame>("formQuitGame", null, "CloseQuitGame", "QuitGame").gameObject;
        Resources.prefabs["Prefabs/formGameMode"] = () => MakeDialog<formGameMode>("formGameMode", null, null, null).gameObject;
        Resources.prefabs["Prefabs/formDifficulty"] = () => MakeDialog<formDifficulty>("formDifficulty", null, null, null).gameObject;
        Resources.prefabs["Prefabs/formExtras"] = () => MakeDialog<Dialog>("formExtras", null, "Close", null).gameObject;
        // The cursor gets no Auto pass, so none of its fields are filled here.
        Resources.prefabs["Prefabs/Cursor"] = () => Obj("Cursor", null).AddComponent<GameCursor>().gameObject;
        Resources.prefabs["Avatar"] = () => Script<crosspromotion_avatar>("Avatar", null).gameObject;
    }

    // ---- building blocks ----

    internal static GameObject Obj(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        // With false, SetParent keeps the new object's local position, rotation and scale rather
        // than preserving its world placement.
        if (parent != null) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    internal static T Add<T>(string name, Transform parent, bool active = true) where T : Component =>
        Obj(name, parent, active).AddComponent<T>();

    /// <summary>A script on its own object, its plain UI fields filled.</summary>
    internal static T Script<T>(string name, Transform parent, bool active = true) where T : Component => Auto(Add<T>(name, parent, active));

    /// <summary>Gives each empty field of a Unity type (and each Dialog) an object of its own; game scripts are wired by hand.</summary>
    internal static T Auto<T>(T c) where T : Component
    {
        // Once a field carries a Header of Runtime, in any letter case, it and the fields after it
        // are skipped until a field with a different header turns filling back on.
        bool runtime = false;
        foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var header = f.GetCustomAttribute<HeaderAttribute>();
            if (header != null) runtime = header.header.Equals("Runtime", StringComparison.OrdinalIgnoreCase);
            var value = f.GetValue(c);
            if (runtime) continue;
            // A Unity object counts as set only while it converts to true, so a destroyed
            // reference is filled again; any other non-null value, such as a list already made, is
            // kept.
            if (value is UnityEngine.Object o ? o : value != null) continue;
            // Components from the assembly that defines Main, the game's own scripts, are left
            // null for the scenes to wire by hand; fields of other types, such as strings and
            // numbers, are not touched.
            Type t = f.FieldType;
            // Each new child is named after its field: an empty Image field called Icon gets a
            // child Icon carrying an Image, and a TextMeshProUGUI field called Title gets Title
            // inside a TitlePanel object. Dialog fields get a hidden dialog whose Escape calls
            // Close.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
            else if (t == typeof(GameObject)) f.SetValue(c, Obj(f.Name, c.transform));
            else if (t == typeof(Transform) || t == typeof(RectTransform)) f.SetValue(c, Obj(f.Name, c.transform).transform);
            else if (t == typeof(Dialog)) f.SetValue(c, MakeDialog<Dialog>(f.Name, c.transform, "Close", null));
            else if (t == typeof(TextMeshProUGUI)) f.SetValue(c, Add<TextMeshProUGUI>(f.Name, Obj(f.Name + "Panel", c.transform).transform));
            else if (typeof(Component).IsAssignableFrom(t) && t.Assembly != typeof(Main).Assembly) f.SetValue(c, Obj(f.Name, c.transform).AddComponent(t));
        }
        return c;
    }

    /// <summary>A dialog, hidden, with its script; Escape and Enter press the buttons wired to the named methods.</summary>
    internal static T MakeDialog<T>(string name, Transform parent, string escape, string ok, Action<T> setup = null) where T : Component
    {
        // The dialog object starts inactive, so it stays hidden until the game shows it.
        var go = Obj(name, parent, false);
        var dialog = go.AddComponent<Dialog>();
        // When the script is Dialog itself, the one component serves both roles and no second
        // Dialog is added.
        T script = typeof(T) == typeof(Dialog) ? (T)(Component)dialog : go.AddComponent<T>();
        // Setup runs before Auto, so the fields it assigns are kept; it also runs before the
        // buttons are wired, so it can add its own.
        setup?.Invoke(script);
        Auto(script);
        // The buttons are named btEscape and btOk under the dialog; e.g. formQuitGame's Escape
        // calls CloseQuitGame and its Enter calls QuitGame.
        if (escape != null) dialog.EscapeButton = Wire(dialog, "btEscape", script, escape);
        if (ok != null) dialog.OkButton = Wire(dialog, "btOk", script, ok);
        return script;
    }

    /// <summary>A button whose click calls the method, as the inspector's persistent listener does.</summary>
    internal static Button Wire(Component owner, string name, Component target, string method)
    {
        var button = Add<Button>(name, owner.transform);
        var m = target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance);
        // When the target script has no such public method, the button calls Dialog's method of
        // that name on the same object, so a name like Close can reach Dialog.
        if (m == null) (target, m) = (target.GetComponent<Dialog>(), typeof(Dialog).GetMethod(method));
        // The method is invoked with no arguments, so every wired method must be parameterless.
        button.onClick.AddPersistentListener(() => m.Invoke(target, null));
        return button;
    }

    private void Configure(object target, params string[] names)
    {
        foreach (var name in names)
        {
            // A name missing from the settings leaves the field's current value. A listed name
            // must be a public field of the target, and its text is converted to the field's type,
            // e.g. CheatMode=true sets a bool.
            if (!settings.TryGetValue(name, out var value)) continue;
            var f = target.GetType().GetField(name);
            f.SetValue(target, Convert(value, f.FieldType));
        }
    }

    // ---- scenes ----

    private GameObject SplashScene()
    {
        var root = Obj("Main", null);
        var main = root.AddComponent<Main>();
        var config = root.AddComponent<MainConfig>();
        var rate = root.AddComponent<RateControl>();
        // Main gets its config and a new SaveData before any settings are applied.
        main.MainConfig = config;
        main.SaveData = new SaveData();
        // The free build: only a completed purchase unlocks the game.
        config.FullGame = false;
        // This runs after FullGame is set, and FullGame is not in the list, so no argument can
        // change it.
        Configure(config, "Publisher", "GameLanguage", "CheatMode", "ExternalTranslation", "LevelEditor", "Demo", "ShowBuildVersion", "UseAchievements");
        config.Canvas = Add<Canvas>("Canvas", root.transform);
        config.CanvasFront = Add<Canvas>("CanvasFront", root.transform);
        config.CanvasLoading = Add<Canvas>("CanvasLoading", root.transform);
        config.CanvasCursor = Add<Canvas>("CanvasCursor", root.transform);
        main.BlackFront = Add<Image>("BlackFront", config.CanvasFront.transform);
        var buildPanel = Obj("BuildPanel", config.CanvasFront.transform);
        config.BuildVersion = Add<TextMeshProUGUI>("BuildVersion", buildPanel.transform);
        config.BuildFPS = Add<TextMeshProUGUI>("BuildFPS", buildPanel.transform);
        // The event system becomes the current one as soon as it exists.
        EventSystem.current = Add<EventSystem>("EventSystem", root.transform);
        rate.formRate = MakeDialog<formRate>("formRate", config.Canvas.transform, "RemindLater", "RateNow");
        rate.LevelsToIgnore.AddRange(new[] { "splash", "loading", "level" });
        // Splash is a root of its own, not a child of Main.
        Script<Splash>("Splash", null);
        return root;
    }

    private GameObject LoadingScene()
    {
        // Loading and LoadingScreen are separate roots; only Loading's object is returned.
        var loading = Script<Loading>("Loading", null);
        Add<LoadingScreen>("LoadingScreen", null);
        return loading.gameObject;
    }

    private GameObject MainMenuScene()
    {
        var root = Obj("MainMenu", null);
        var menu = root.AddComponent<MainMenu>();
        // The create-player dialog binds only Enter through MakeDialog. Its setup adds btCancel,
        // wired to CloseNewPlayer, and the next line makes that button the Escape button.
        var create = MakeDialog<interfaceCreatePlayer>("formCreatePlayer", root.transform, null, "NewPlayerOk", form => form.btCancel = Wire(form, "btCancel", form, "CloseNewPlayer"));
        menu.formCreatePlayer = create.GetComponent<Dialog>();
        menu.formCreatePlayer.EscapeButton = create.btCancel;
        menu.formError = MakeDialog<formError>("formError", root.transform, "Close", "Close");
        menu.formPlayers = MakeDialog<formPlayers>("formPlayers", root.transform, "Close", null).GetComponent<RectTransform>();
        menu.btExtras = Obj("btExtras", root.transform).AddComponent<CanvasGroup>().GetComponent<RectTransform>();
        // Auto runs last so the references set above are kept.
        Auto(menu);
        return root;
    }

    /// <summary>
    /// Each item name becomes a SchoolScreen field name by capitalising its first letter, and its
    /// price goes on that item's store button.
    /// </summary>
    private static readonly (string item, int price)[] SchoolItems =
        { ("pumpkin", 500), ("skull", 1000), ("hat", 1500), ("hand", 2000), ("broom", 2500), ("cauldron", 3000), ("coffin", 4000) };

    private GameObject MapScene()
    {
        var root = Obj("Map", null);
        var map = root.AddComponent<Map>();
        var transition = root.AddComponent<CameraTransitionsAssistant>();
        map.CameraTransition = transition;
        map.MapCamera = Add<Camera>("MapCamera", root.transform);
        // The school camera starts inactive, so everything built under it starts hidden.
        map.SchoolCamera = Add<Camera>("SchoolCamera", root.transform, false);
        map.ScrollView = Obj("ScrollView", map.MapCamera.transform).GetComponent<RectTransform>();
        map.Content = Obj("Content", map.ScrollView).GetComponent<RectTransform>();
        map.ScrollView.gameObject.AddComponent<ScrollRect>().content = map.Content;
        // One button per level, 1 to 100, each starting with the disabled sprite.
        for (int level = 1; level <= 100; level++)
        {
            var button = Script<MapLevel>("MapLevel" + level, map.Content);
            button.Level = level;
            button.SpriteDisabled = Resources.Load<Sprite>("Map/level_disabled");
            button.SpriteSelected = Resources.Load<Sprite>("Map/level_selected");
            button.SpriteFinished = Resources.Load<Sprite>("Map/level_finished");
            button.LevelSprite.sprite = button.SpriteDisabled;
            // The buttons zigzag up the scroll content: odd levels at x -150, even levels at 150,
            // and y 40 per level, e.g. level 3 at (-150, 120) and level 100 at (150, 4000).
            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(level % 2 == 0 ? 150 : -150, 40 * level);
            button.gameObject.AddComponent<ScrollRectNoDrag>();
        }
        var spider = Add<Spider>("Spider", map.Content);
        spider.Teia = spider.gameObject.AddComponent<LineRenderer>();
        spider.TeiaPonto = Obj("TeiaPonto", map.Content);
        Add<Image>("Char04", map.Content).gameObject.AddComponent<Char04_Animate>();
        map.ArrowPlay = Script<ArrowHelp>("ArrowPlay", map.MapCamera.transform, false);
        map.ArrowPlay.gameObject.AddComponent<Image>();
        map.MapDialog = MakeDialog<MapDialog>("MapDialog", root.transform, "SkipDialog", "NextDialog");
        // Three character images, Char1 to Char3, start hidden inside the map dialog.
        for (int c = 1; c <= 3; c++) map.MapDialog.Personagens.Add(Add<Image>("Char" + c, map.MapDialog.transform, false));
        map.MapDialog.BoxDialog.gameObject.AddComponent<CanvasGroup>();
        map.InfoCanvasGroup = Add<CanvasGroup>("LevelInfo", map.MapCamera.transform, false);

        // The school screen and the map hold references to each other and share one camera
        // transition.
        var school = Script<SchoolScreen>("SchoolScreen", map.SchoolCamera.transform);
        map.SchoolScreen = school;
        school.MapScreen = map;
        school.MapCamera = map.MapCamera;
        school.SchoolCamera = map.SchoolCamera;
        school.CameraTransition = transition;
        school.formBuy = MakeDialog<formBuy>("formBuy", school.transform, "Close", "Buy");
        school.ArrowMap = Script<ArrowHelp>("ArrowMap", school.transform, false);
        school.ArrowFirstItem = Script<ArrowHelp>("ArrowFirstItem", school.transform, false);
        var store = Script<StoreButtons>("StoreButtons", school.transform);
        map.StoreButtons = store;
        // The list exists already because Script's Auto pass creates empty lists for fields that
        // are not under a Runtime header.
        for (int i = 0; i < 4; i++) store.SlotSprites.Add(Resources.Load<Sprite>("School/slot" + i));
        var items = Obj("Items", school.transform);
        foreach (var (item, price) in SchoolItems)
        {
            var button = Add<StoreButton>(item + "_Buy", store.transform);
            // The slot image is added before Auto, so Auto keeps it and fills only the button's
            // other empty fields.
            button.SlotSprite = Add<Image>("Slot", button.transform);
            Auto(button);
            // The item itself lives under Items, apart from its buy button under StoreButtons.
            button.SchoolItem = Add<School>(item, items.transform);
            button.SchoolItem.gameObject.AddComponent<Image>();
            button.SchoolItem.ItemName = item;
            button.Price = price;
            // Only the pumpkin is unlocked without buying.
            button.DefaultUnlocked = item == "pumpkin";
            store.StoreButtonsList.Add(button);
            // Sets the SchoolScreen field named after the item, e.g. broom fills Broom; each item
            // needs a public field of that name.
            typeof(SchoolScreen).GetField(char.ToUpper(item[0]) + item.Substring(1)).SetValue(school, button);
        }
        // The groups are filled after the loop, once Skull, Hat and the other fields hold their
        // buttons; Broom and Cauldron share group 4.
        school.Group1.Add(school.Skull);
        school.Group2.Add(school.Hat);
        school.Group3.Add(school.Hand);
        school.Group4.AddRange(new[] { school.Broom, school.Cauldron });
        school.Group5.Add(school.Coffin);
        // Auto runs last so every reference set above stays.
        Auto(map);
        return root;
    }

    private GameObject LevelScene()
    {
        var root = Obj("Level", null);
        var ui = root.AddComponent<LevelInterface>();
        var board = Add<Board>("Board", root.transform);
        // The score label is a text object that also carries AnimatedValue.
        ui.labelScore = Add<TextMeshProUGUI>("labelScore", root.transform).gameObject.AddComponent<AnimatedValue>();
        ui.formHelp = MakeDialog<formHelp>("formHelp", root.transform, "Close", "Close");
        ui.formHelp.gameObject.AddComponent<Button>();
        ui.ArrowHelp = Script<ArrowHelp>("ArrowHelp", root.transform, false);
        ui.ArrowHelp.gameObject.AddComponent<Image>();
        ui.HelpMask = Obj("HelpMask", root.transform, false).GetComponent<RectTransform>();
        ui.HelpMask.gameObject.AddComponent<ToJ.Mask>();
        ui.formPowerUpUnlocked = MakeDialog<PowerUpUnlocked>("formPowerUpUnlocked", root.transform, "Close", "Close");
        ui.formPowerUpUnlocked.Arrow = Script<ArrowHelp>("Arrow", ui.formPowerUpUnlocked.transform);
        ui.formPowerUpUnlocked.Arrow.gameObject.AddComponent<Image>();
        ui.formHelpBonusPowerUpCasual = MakeDialog<HelpBonusPowerUp>("formHelpBonusPowerUpCasual", root.transform, "Close", "Close").GetComponent<Dialog>();
        ui.formHelpBonusPowerUpExpert = MakeDialog<HelpBonusPowerUp>("formHelpBonusPowerUpExpert", root.transform, "Close", "Close").GetComponent<Dialog>();
        ui.HintArrow = Add<HintArrow>("HintArrow", root.transform, false);
        ui.formNoMovesLeft = MakeDialog<formOutOfMoves>("formNoMovesLeft", root.transform, null, "Buy").GetComponent<Dialog>();
        // The out-of-moves dialog, like the out-of-time one below, binds Enter to Buy; its Escape
        // is a btMap button that calls BackToMap on the level interface, not on the dialog script.
        ui.formNoMovesLeft.EscapeButton = Wire(ui.formNoMovesLeft, "btMap", ui, "BackToMap");
        ui.formTimeOver = MakeDialog<formOutOfTime>("formTimeOver", root.transform, null, "Buy").GetComponent<Dialog>();
        ui.formTimeOver.EscapeButton = Wire(ui.formTimeOver, "btMap", ui, "BackToMap");

        // Setup builds the continue button, stars and objective rows before Auto runs, so Auto
        // does not replace them; the continue button calls BackToMap on the level interface.
        var completed = MakeDialog<formLevelCompleted>("formLevelCompleted", root.transform, null, null, form =>
        {
            form.btContinue = Wire(form, "btContinue", ui, "BackToMap").gameObject;
            form.btContinue.AddComponent<CanvasGroup>();
            // Each star sits in its own holder object, e.g. Star1Holder/Star1.
            form.Star1 = Obj("Star1", Obj("Star1Holder", form.transform).transform).GetComponent<RectTransform>();
            form.Star2 = Obj("Star2", Obj("Star2Holder", form.transform).transform).GetComponent<RectTransform>();
            form.Star3 = Obj("Star3", Obj("Star3Holder", form.transform).transform).GetComponent<RectTransform>();
            // Four objective rows, Objective1 to Objective4.
            form.Objectives = Enumerable.Range(1, 4).Select(i => Script<ObjectiveCompleted>("Objective" + i, form.transform)).ToArray();
        });
        ui.formLevelCompleted = completed.GetComponent<Dialog>();
        // Enter presses the continue button, the one whose interactable state Board's completion
        // record waits for.
        ui.formLevelCompleted.OkButton = completed.btContinue.GetComponent<Button>();

        var bar = Script<LevelPowerUpBar>("LevelPowerUpBar", root.transform);
        // One power-up object per LevelPowerUps value, in enum order, each named after its value.
        foreach (LevelPowerUps kind in Enum.GetValues(typeof(LevelPowerUps)))
        {
            var powerUp = Add<LevelPowerUp>(kind.ToString(), bar.transform);
            powerUp.PowerUp = kind;
            bar.LevelPowerUpList.Add(powerUp);
        }
        Script<LevelObjectives>("LevelObjectives", root.transform);
        Script<LevelScore>("LevelScore", root.transform);
        Add<BoardCamera>("BoardCamera", root.transform);
        ui.CanvasFront = Obj("CanvasFront", root.transform).GetComponent<RectTransform>();
        // Auto runs last, keeping the references assigned above.
        Auto(ui);
        return root;
    }

    private GameObject CrossPromotionScene()
    {
        var root = Obj("CrossPromotion", null);
        Script<crosspromotion_games>("Games", root.transform);
        var cross = Script<crosspromotion>("crosspromotion", root.transform);
        // Only UpdateUrl can come from the settings; the contact fields below are fixed.
        Configure(cross, "UpdateUrl");
        cross.Email = "games@example.com";
        cross.FacebookURL = "https://facebook.example/games";
        cross.TwitterURL = "https://twitter.example/games";
        return root;
    }
}
