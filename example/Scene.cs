// The game's scene, built in code in one place: what Unity would load from the scene file (objects, their wiring,
// the prefabs and the data), with blank placeholder sprites. Buttons call what the scene wires them to.
// The example and the tests load it.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Like the other statics here, these are set anew by each Load, and Program reads them
    /// directly.
    /// </summary>
    public static InputField nameField;
    public static FreePackManager freePack;
    public static MoveJoystick moveJoystick;
    public static FireJoystick boost;
    /// <summary>
    /// Maps each command word to two things: the object whose activeInHierarchy decides whether the
    /// button is on screen, and the action a press runs. It is filled by Button and by the direct
    /// entries in Build.
    /// </summary>
    static Dictionary<string, KeyValuePair<GameObject, Action>> buttons;
    /// <summary>
    /// Tracks whether the move joystick is held. The first Drag sends OnPointerDown, later ones
    /// send OnDrag, and "release" clears this flag.
    /// </summary>
    static bool touching;

    /// <summary>Loads the scene anew; its TimeManager asks the time server at timeServer.</summary>
    public static void Load(string timeServer = "127.0.0.1")
    {
        // Build is handed to Engine.LoadScene as a callback, with timeServer captured, rather than
        // being called here.
        Engine.LoadScene(() => Build(timeServer));
    }

    static void Build(string timeServer)
    {
        // Both are reset so that a second Load keeps no button or touch from the previous scene.
        buttons = new Dictionary<string, KeyValuePair<GameObject, Action>>();
        touching = false;
        new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
        new GameObject("TimeManager").AddComponent<TimeManager>().timeServer = timeServer;
        var camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0f, 0f, -10f);

        // data
        var skins = new List<Skin> { NewSkin(1, UnlockType.defaultOpen, RarenessPersentage.percent100), NewSkin(2, UnlockType.twitterLike, RarenessPersentage.percent100),
            NewSkin(3, UnlockType.youtubeLike, RarenessPersentage.percent100), NewSkin(4, UnlockType.faceLike, RarenessPersentage.percent100) };
        // After the four social skins (ids 1 to 4) comes one skin per RarenessPersentage value,
        // starting at id 5. Even positions get freePack and odd ones anyWay, and with N values the
        // empty skin gets id 5 + N.
        var rarenesses = (RarenessPersentage[])Enum.GetValues(typeof(RarenessPersentage));
        for (int i = 0; i < rarenesses.Length; i++)
            skins.Add(NewSkin(5 + i, i % 2 == 0 ? UnlockType.freePack : UnlockType.anyWay, rarenesses[i]));
        skins.Add(NewSkin(5 + rarenesses.Length, UnlockType.empty, RarenessPersentage.percent100));
        // These sprites are taken before Reverse. So SkinManager gets the sprites of ids 1 to 5 in
        // rising order, while SkinController's list runs backwards, with the empty skin first and
        // id 1 last.
        var skinSprites = skins.Take(5).Select(s => s.sprite).ToList();
        skins.Reverse();
        var missions = new List<Mission> { new Mission { type = MissionType.LifeTime, value = 10 }, new Mission { type = MissionType.RPM, value = 200 },
            new Mission { type = MissionType.SpinCount, value = 30 }, new Mission { type = MissionType.KillCount, value = 1 } };

        // prefabs, kept under an inactive holder as templates
        var prefabs = new GameObject("Prefabs");
        // Because the holder is inactive, nothing under it is activeInHierarchy. The templates are
        // not found by FindObjectsOfType, are not printed, and their buttons never count as on
        // screen.
        prefabs.SetActive(false);
        var spinner = Ui("spinner", prefabs);
        Ui("spinnerSprite", spinner).AddComponent<SpriteRenderer>();
        Ui("nameTxt", spinner).AddComponent<TextMeshPro>();
        Ui("rpmTxt", spinner).AddComponent<TextMeshPro>();
        var dot = Ui("dot", prefabs);
        dot.AddComponent<SpriteRenderer>();
        var deadMass = Ui("deadMass", prefabs);
        deadMass.AddComponent<SpriteRenderer>();
        // Its child objects are the buttons that AllButtons lists for each item in the skin grid.
        var item = Ui("skinGridItem", prefabs).AddComponent<SkinGridItem>();
        item.faceBtn = Ui("faceBtn", item.gameObject);
        item.twitterBtn = Ui("twitterBtn", item.gameObject);
        item.youtubeBtn = Ui("youtubeBtn", item.gameObject);
        item.lockImage = Ui("lockImage", item.gameObject);
        item.selectBtn = Ui("selectBtn", item.gameObject);
        item.rarenessFillImage = Img("rarenessFillImage", item.gameObject);
        item.spinnerImage = Img("spinnerImage", item.gameObject);

        // canvas
        var canvas = Ui("Canvas", null);
        // The loading panel starts active with its text, so the first screen prints it.
        var loadingPanel = Txt("loadingPanel", canvas, "Loading...").gameObject;
        var mainMenu = Ui("mainMenuPanel", canvas);
        var higheScore = Txt("higheScoreEndGameTxt", mainMenu);
        nameField = Ui("nameField", mainMenu).AddComponent<InputField>();
        var names = nameField.gameObject.AddComponent<nameScript>();
        names.nameField = nameField;
        var videoBtn = Button("video", "videoBtn", mainMenu, () => adController.current.showIncentivizedAd());
        // It is hidden at start, so "video" is not pressable until something activates it.
        videoBtn.SetActive(false);
        // The lambda reads the static field when pressed, by which time this statement has stored
        // the new FreePackManager in it. The boost button below works the same way.
        freePack = Button("freepack", "freePackBtn", mainMenu, () => freePack.OpenPack()).AddComponent<FreePackManager>();
        freePack.infoText = Txt("infoText", freePack.gameObject);
        Button("play", "playBtn", mainMenu, () => GameManager.instance.StartGame(false));
        Button("facebook", "facebookBtn", mainMenu, () => GUiManager.instance.OpenFace());
        Button("restore", "restoreBtn", mainMenu, () => iCloudUse.instance.RestoreSkins());
        Button("testads", "testAdsBtn", mainMenu, () => adController.current.TestHeyzap());
        Button("nextskin", "nextSkinBtn", mainMenu, () => SkinManager.instance.ChangeSkin(1));
        Button("prevskin", "prevSkinBtn", mainMenu, () => SkinManager.instance.ChangeSkin(-1));
        var skinImageOnMenu = Img("skinImageOnMenu", mainMenu);
        var skinShadowImageOnMenu = Img("skinShadowImageOnMenu", mainMenu);
        var skinImage = Img("skinImage", mainMenu);
        var skinShadowImage = Img("skinShadowImage", mainMenu);
        // The cast holds because Ui added a RectTransform, which took the place of the plain
        // Transform.
        var skinGrid = (RectTransform)Ui("skinGrid", mainMenu).transform;

        var statisticsBg = Ui("statisticsBg", canvas);
        var statisticsPanel = Ui("statisticsPanel", canvas);
        var lifeTimeGO = Ui("lifeTimeGO", statisticsPanel);
        var lifeTimeTxt = Txt("lifeTimeTxt", lifeTimeGO);
        var maxRpmTxt = Txt("maxRpmTxt", statisticsPanel);
        var rpmGo = Ui("rpmGo", statisticsPanel);
        var spinCountTxt = Txt("spinCountTxt", rpmGo);

        var inGame = Ui("InGameMenuPanel", canvas);
        var scoreInGameTxt = Txt("scoreInGameTxt", inGame);
        var killCountTxt = Txt("killCountTxt", inGame);
        var leaderboard = Txt("leaderList", inGame).gameObject.AddComponent<LeaderboardManager>();
        // The leaderboard is given the Text on its own object.
        leaderboard.leaderList = leaderboard.GetComponent<Text>();
        moveJoystick = Ui("moveJoystick", inGame).AddComponent<MoveJoystick>();
        // Drag offsets are measured from buttonBack, which is placed at (250, 250) with the knob
        // starting on it.
        moveJoystick.movementRange = 100;
        moveJoystick.buttonBack = (RectTransform)Ui("buttonBack", moveJoystick.gameObject).transform;
        moveJoystick.buttonBack.position = new Vector3(250f, 250f);
        moveJoystick.buttonKnob = (RectTransform)Ui("buttonKnob", moveJoystick.gameObject).transform;
        moveJoystick.buttonKnob.position = moveJoystick.buttonBack.position;
        // "release" is tied to the joystick's object, so it is on screen whenever the joystick is.
        // touching is cleared before OnPointerUp so that the next Drag starts with a fresh
        // OnPointerDown.
        buttons["release"] = new KeyValuePair<GameObject, Action>(moveJoystick.gameObject, () => { touching = false; moveJoystick.OnPointerUp(new PointerEventData()); });
        boost = Button("boost", "boostBtn", inGame, () => boost.OnPointerDown(new PointerEventData())).AddComponent<FireJoystick>();
        // "boost" and "unboost" share the boost object, so they are always pressable together.
        buttons["unboost"] = new KeyValuePair<GameObject, Action>(boost.gameObject, () => boost.OnPointerUp(new PointerEventData()));
        boost.isJusrPress = true;
        boost.movementRange = 100;
        boost.buttonBack = (RectTransform)Ui("buttonBack", boost.gameObject).transform;
        boost.buttonKnob = (RectTransform)Ui("buttonKnob", boost.gameObject).transform;

        // The popup is created inactive, so it and every child stay hidden until something
        // activates it.
        var chestPopUp = Ui("chestPopUp", canvas, false);
        var chestSubtitle = Txt("chestSubtitle", chestPopUp, "Mission completed!").gameObject;
        var chestCompleteTxt = Txt("chestCompleteTxt", chestPopUp);
        var chestClose = Ui("chestClose", chestPopUp);
        var chestOpenBtn = Button("openchest", "chestOpenBtn", chestPopUp, () => GUiManager.instance.OpenChest());
        var spinnerInChest = Img("spinnerInChest", chestPopUp);
        var chestRareBar = Ui("chestRareBar", chestPopUp);
        var chestRareFillImage = Img("chestRareFillImage", chestRareBar);
        var chestRareTxt = Txt("chestRareTxt", chestRareBar);
        var unlockedAllTxt = Txt("unlockedAllTxt", chestPopUp, "You unlocked all skins!");
        // Collect hides the popup directly.
        var collectBtn = Button("collect", "collectBtn", chestPopUp, () => chestPopUp.SetActive(false));

        var missionPopUp = Ui("showCurrentMissionPopUp", canvas, false);
        var showCurrentMissionTxt = Txt("showCurrentMissionTxt", missionPopUp);
        Button("ok", "okBtn", missionPopUp, () => missionPopUp.SetActive(false));

        // The panel and both popups start inactive, and a popup shows only once it and the panel
        // are both active.
        var rateUsPanel = Ui("RateUsPanel", canvas, false);
        var androidPopUp = Ui("androidPopUp", rateUsPanel, false);
        var iosPopUp = Ui("iosPopUp", rateUsPanel, false);

        // managers
        var collisionSystem = new GameObject("CollisionSystem").AddComponent<CollisionSystem>();
        collisionSystem.staticEatablePrefab = dot;
        collisionSystem.staticEatableColors = new List<Color> { new Color(1f, 0.3f, 0.3f), new Color(0.3f, 1f, 0.3f), new Color(0.3f, 0.5f, 1f), new Color(1f, 0.9f, 0.2f) };
        new GameObject("PoolManager").AddComponent<PoolManager>().deadEatablePrefab = deadMass;
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.myCamera = camera;
        gameManager.aiPrefab = spinner;
        gameManager.names = names;
        gameManager.leaderboard = leaderboard;
        new GameObject("MissionManager").AddComponent<MissionManager>().missions = missions;
        new GameObject("adController").AddComponent<adController>();
        new GameObject("NotificationManager").AddComponent<NotificationManager>();
        new GameObject("NotificationController").AddComponent<NotificationController>();
        new GameObject("iCloudUse").AddComponent<iCloudUse>();
        var rateUs = new GameObject("RateUs").AddComponent<RateUs>();
        rateUs.RateUsPanel = rateUsPanel;
        rateUs.androidPopUp = androidPopUp;
        rateUs.iosPopUp = iosPopUp;
        rateUs.androidTitle = Txt("androidTitle", androidPopUp);
        rateUs.androidBody = Txt("androidBody", androidPopUp);
        rateUs.androidYes = Txt("androidYes", androidPopUp);
        rateUs.androidNo = Txt("androidNo", androidPopUp);
        rateUs.androidLater = Txt("androidLater", androidPopUp);
        rateUs.iosTitle = Txt("iosTitle", iosPopUp);
        rateUs.iosBody = Txt("iosBody", iosPopUp);
        rateUs.iosYes = Txt("iosYes", iosPopUp);
        rateUs.iosNo = Txt("iosNo", iosPopUp);
        rateUs.iosLater = Txt("iosLater", iosPopUp);
        // These three are tied to the Android popup's text objects, so they are on screen only
        // while RateUsPanel and androidPopUp are both active. They pass 1, 0 and -1 to
        // OnRatePopUpClose.
        buttons["rateyes"] = new KeyValuePair<GameObject, Action>(rateUs.androidYes.gameObject, () => rateUs.OnRatePopUpClose(1));
        buttons["rateno"] = new KeyValuePair<GameObject, Action>(rateUs.androidNo.gameObject, () => rateUs.OnRatePopUpClose(0));
        buttons["ratelater"] = new KeyValuePair<GameObject, Action>(rateUs.androidLater.gameObject, () => rateUs.OnRatePopUpClose(-1));
        var skinController = new GameObject("SkinController").AddComponent<SkinController>();
        // This is the reversed list, with the empty skin first.
        skinController.skins = skins;
        skinController.skinGridItemPrefab = item.gameObject;
        skinController.skinGridTransform = skinGrid;
        skinController.skinImageOnMenu = skinImageOnMenu;
        skinController.skinShadowImageOnMenu = skinShadowImageOnMenu;
        var skinManager = new GameObject("SkinManager").AddComponent<SkinManager>();
        skinManager.skins = skinSprites;
        skinManager.skinImage = skinImage;
        skinManager.skinShadowImage = skinShadowImage;

        var gui = new GameObject("GUiManager").AddComponent<GUiManager>();
        gui.mainMenuPanel = mainMenu;
        gui.InGameMenuPanel = inGame;
        gui.loadingPanel = loadingPanel;
        gui.scoreInGameTxt = scoreInGameTxt;
        gui.higheScoreEndGameTxt = higheScore;
        gui.killCountTxt = killCountTxt;
        gui.videoBtn = videoBtn;
        gui.statisticsPanel = statisticsPanel;
        gui.statisticsBg = statisticsBg;
        gui.lifeTimeGO = lifeTimeGO;
        gui.rpmGo = rpmGo;
        gui.lifeTimeTxt = lifeTimeTxt;
        gui.maxRpmTxt = maxRpmTxt;
        gui.spinCountTxt = spinCountTxt;
        gui.chestPopUp = chestPopUp;
        gui.chestOpenBtn = chestOpenBtn;
        gui.chestClose = chestClose;
        gui.collectBtn = collectBtn;
        gui.spinnerInChest = spinnerInChest;
        gui.chestRareFillImage = chestRareFillImage;
        gui.chestRareTxt = chestRareTxt;
        gui.unlockedAllTxt = unlockedAllTxt;
        gui.chestCompleteTxt = chestCompleteTxt;
        gui.chestSubtitle = chestSubtitle;
        gui.showCurrentMissionTxt = showCurrentMissionTxt;
        gui.showCurrentMissionPopUp = missionPopUp;
        // The Animator is added to chestPopUp itself.
        gui.chestOpenAnim = chestPopUp.AddComponent<Animator>();
    }

    static Skin NewSkin(int id, UnlockType unlockType, RarenessPersentage rareness)
    {
        // The sprite is named "skin" plus the id, which is what PrintScreen shows, for example
        // "skin3".
        return new Skin { skinId = id, unlockType = unlockType, rareness = rareness, sprite = new Sprite { name = "skin" + id } };
    }

    /// <summary>
    /// The RectTransform is added before parenting so that SetParent moves it rather than the
    /// Transform it replaces. The active state is set last.
    /// </summary>
    static GameObject Ui(string name, GameObject parent, bool active = true)
    {
        var o = new GameObject(name);
        o.AddComponent<RectTransform>();
        o.transform.SetParent(parent?.transform);
        o.SetActive(active);
        return o;
    }

    static Text Txt(string name, GameObject parent, string text = "")
    {
        var t = Ui(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Img(string name, GameObject parent)
    {
        var image = Ui(name, parent).AddComponent<Image>();
        // The name "blank" makes PrintScreen leave the image out until a real sprite is set.
        image.sprite = new Sprite { name = "blank" };
        return image;
    }

    /// <summary>
    /// Registers the command for this object; a later call with the same command replaces the
    /// entry. The object is returned so the caller can add components to it.
    /// </summary>
    static GameObject Button(string command, string name, GameObject parent, Action press)
    {
        var o = Ui(name, parent);
        buttons[command] = new KeyValuePair<GameObject, Action>(o, press);
        return o;
    }

    /// <summary>
    /// Rebuilt on every call: first the fixed buttons, then four per current skin grid item
    /// numbered from 1, so "skin 1 select" is the first item. A null list yields no items.
    /// </summary>
    static IEnumerable<KeyValuePair<string, KeyValuePair<GameObject, Action>>> AllButtons()
    {
        foreach (var b in buttons) yield return b;
        var items = SkinController.instance.skinGridItemList ?? new List<SkinGridItem>();
        for (int i = 0; i < items.Count; i++)
        {
            var it = items[i];
            // it.Select and the three unlock methods are bound to this item when the entry is
            // built.
            yield return Entry("skin " + (i + 1) + " select", it.selectBtn, it.Select);
            yield return Entry("skin " + (i + 1) + " facebook", it.faceBtn, it.UnlockFace);
            yield return Entry("skin " + (i + 1) + " twitter", it.twitterBtn, it.UnlockTwitter);
            yield return Entry("skin " + (i + 1) + " youtube", it.youtubeBtn, it.UnlockYoutube);
        }
    }

    static KeyValuePair<string, KeyValuePair<GameObject, Action>> Entry(string command, GameObject button, Action press)
    {
        return new KeyValuePair<string, KeyValuePair<GameObject, Action>>(command, new KeyValuePair<GameObject, Action>(button, press));
    }

    /// <summary>The buttons on screen now, in the example's words.</summary>
    public static IEnumerable<string> Pressable()
    {
        // "release" is listed as "drag, release", since a drag starts the touch that it ends.
        return AllButtons().Where(b => b.Value.Key.activeInHierarchy).Select(b => b.Key == "release" ? "drag, release" : b.Key);
    }

    /// <summary>Presses a button if it is on screen; false if it is not.</summary>
    public static bool Click(string command)
    {
        // With no match, FirstOrDefault gives a default pair whose Key is null, which the next
        // line tests. For a duplicate name the first match wins, so fixed buttons come before grid
        // items.
        var b = AllButtons().FirstOrDefault(x => x.Key == command);
        if (b.Key == null || !b.Value.Key.activeInHierarchy) return false;
        b.Value.Value();
        return true;
    }

    /// <summary>Touches the move joystick (or keeps dragging) at (x, y) pixels from its centre.</summary>
    public static bool Drag(float x, float y)
    {
        if (!moveJoystick.gameObject.activeInHierarchy) return false;
        // The pointer lands at buttonBack plus the offset: with the back at (250, 250), "drag 30
        // -40" touches (280, 210).
        var data = new PointerEventData { position = (Vector2)moveJoystick.buttonBack.position + new Vector2(x, y) };
        if (touching) moveJoystick.OnDrag(data);
        else moveJoystick.OnPointerDown(data);
        touching = true;
        return true;
    }
}
