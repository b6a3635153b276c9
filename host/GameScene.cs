// The engine's part: builds the scene objects the scripts expect, wires the few references the
// scene would share, sets the lists the code indexes and the sizes positions depend on, then
// loads. Everything else is the blank scene (see stubs/UnityEngine/Engine.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Mgr;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds the three objects the host keeps reaching after loading: the root canvas, the
/// OverallScript and the UIScript. Start builds one, and Program keeps it for every later command.
/// </summary>
public class GameScene
{
    public GameObject canvas;
    public OverallScript overall;
    public UIScript uis;

    /// <summary>Popup types in UIPopup order (UIScript indexes popups by those values).</summary>
    static readonly Type[] popupTypes =
    {
        typeof(PopupLevelComplete), typeof(PopupShop), typeof(Popup_DailyBonus), typeof(PopupSetting),
        typeof(Popup_StarterKit), typeof(PopupInfo), typeof(Popup_Intro), typeof(PopupLevelUp),
        typeof(PopupSetting), typeof(PopupBase), typeof(Popup_ExtraWord), typeof(Popup_ExtraWordBook),
        typeof(PopupBase), typeof(PopupRate), typeof(PopupBase), typeof(PopupQuit),
        typeof(PopupBase), typeof(PopupRewardAdDone), typeof(PopupFreeHint), typeof(PopupBase),
        typeof(PopupSetting)
    };

    /// <summary>
    /// Object names for the popups, paired by index with popupTypes. Build reads popupNames[i] for
    /// each type, so both arrays must keep the same length (21). Slots that share a type, such as
    /// Paused and DailyPause on PopupSetting, differ only by these names.
    /// </summary>
    static readonly string[] popupNames =
    {
        "LevelComplete", "Shop", "DailyBonus", "Setting", "StarterKit", "Info", "Intro", "LevelUp",
        "Paused", "Help", "ExtraWord", "ExtraWordBook", "ExtraWordHelp", "Rate", "Share", "Quit",
        "ButterflyHelp", "RewardAdDone", "FreeHint", "DailyHelp", "DailyPause"
    };

    /// <summary>A new run of the program: the engine starts over, the scene loads and its first frame (every Start) runs.</summary>
    public static GameScene Start()
    {
        Engine.Reset();
        Engine.BeginLoad();
        var scene = new GameScene();
        // The scene is built between BeginLoad and EndLoad, and the finished canvas is handed to
        // EndLoad. Only then is one frame stepped, so every reference Build wires is in place
        // before any script's Start runs.
        scene.Build();
        Engine.EndLoad(scene.canvas);
        Engine.Step();
        return scene;
    }

    /// <summary>The program ends: OnApplicationQuit, then PlayerPrefs are written, as the player does on quit.</summary>
    public void Quit()
    {
        Engine.Quit();
    }

    /// <summary>Pointer events ("down", "drag", "up") at a screen point, to the active game panel.</summary>
    public void Pointer(string kind, Vector2 position)
    {
        var data = new PointerEventData { position = position };
        // Checks the main, grid and PVE panels in that order and takes the first one active in the
        // hierarchy. Build creates all three inactive, so a pointer event needs the game to have
        // shown one first.
        MonoBehaviour panel = new MonoBehaviour[] { overall.mainGame, overall.gridGame, overall.pvpGame }
            .FirstOrDefault(p => p.gameObject.activeInHierarchy);
        if (panel == null) throw new ArgumentException("no game panel is active");
        // Any kind other than "down" or "drag" is delivered as an up; Program passes only these
        // three words.
        if (kind == "down") ((IPointerDownHandler)panel).OnPointerDown(data);
        else if (kind == "drag") ((IDragHandler)panel).OnDrag(data);
        else ((IPointerUpHandler)panel).OnPointerUp(data);
    }

    static GameObject Child(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        // Passing false to SetParent keeps the new object's local values instead of keeping its
        // world position. The active flag is set only after the object is parented.
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Child(name, parent, active).AddComponent<T>();
    }

    static T[] Blanks<T>(int count, string name) where T : UnityEngine.Object, new()
    {
        // Makes count blank assets named with a running index. For example, Blanks<Sprite>(6,
        // "photo") gives photo0 to photo5, so scripts that index these arrays see exactly these
        // sizes.
        return Enumerable.Range(0, count).Select(i => new T { name = name + i }).ToArray();
    }

    void Build()
    {
        canvas = new GameObject("Canvas");
        // Centres the canvas on the screen; integer division drops the half on odd sizes, so a
        // width of 1081 gives 540.
        canvas.transform.localPosition = new Vector3(Screen.width / 2, Screen.height / 2);
        Transform root = canvas.transform;

        var sfx = Add<SFXManager>("SFXManager", root);
        // SFXManager gets 29 blank clips, so only clip indices 0 to 28 exist.
        sfx.acs = Blanks<AudioClip>(29, "sfx").ToList();
        Add<AnalyticManager>("AnalyticManager", root);

        overall = Add<OverallScript>("OverallScript", root);
        overall.debug = overall.gameObject.AddComponent<DebugSetting>();
        // Letters and lines each get the same five colours, so any colour index used by the
        // scripts must be below 5.
        overall.letter_colors = new List<Color> { Color.green, Color.yellow, Color.red, Color.blue, Color.white };
        overall.line_colors = new List<Color> { Color.green, Color.yellow, Color.red, Color.blue, Color.white };

        uis = Add<UIScript>("UIScript", root);
        // OverallScript reaches the UI through this reference, so it must be set before the first
        // frame.
        overall.uis = uis;
        Transform ui = uis.transform;

        uis.panelMain = Add<PanelMain>("PanelMain", ui);
        uis.panelMain.UserPhoto = Blanks<Sprite>(6, "photo");
        // Stores the new NovicesParent object on PanelMain and uses its transform as the parent of
        // the novices button and label.
        Transform novices = (uis.panelMain.NovicesParent = Child("NovicesParent", uis.panelMain.transform)).transform;
        uis.panelMain.NovicesBtn = Add<Button>("NovicesBtn", novices);
        uis.panelMain.NovicesCDLabel = Add<Text>("NovicesCDLabel", novices);
        uis.panelLevelGroup = Add<PanelLevelGroup>("PanelLevelGroup", ui, false);
        uis.panelDaily = Add<Panel_Daily>("PanelDaily", ui, false);
        // Each game panel is assigned to both UIScript and OverallScript in one statement, so both
        // scripts hold the same instance.
        uis.panelGameMain = overall.mainGame = BuildMainGame(ui);
        uis.panelGameGrid = overall.gridGame = BuildGridGame(ui);
        uis.panelGamePVE = overall.pvpGame = BuildPVEGame(ui);

        var lobby = Add<PVPPanel>("PVPPanel", ui, false);
        lobby.userPhoto = Blanks<Sprite>(6, "photo");
        lobby.emoticons = Blanks<Sprite>(8, "emoticon");
        // PanelMain gets the lobby's GameObject, not the PVPPanel component.
        uis.panelMain.PVPPanel = lobby.gameObject;

        var result = Add<PVPResultPanel>("PVPResultPanel", ui, false);
        result.UserPhotos = Blanks<Sprite>(6, "photo").ToList();
        // Four empty seats; the array holds nulls until something fills them.
        result.PlayerGroup = new GameObject[4];
        overall.pvpGame.resultPanel = result;

        Transform popupRoot = Child("Popups", ui).transform;
        uis.popups = new List<PopupBase>();
        // Popups are added in index order, so the list position equals the UIPopup value and the
        // numbers UIScript uses directly. Each popup starts inactive.
        for (int i = 0; i < popupTypes.Length; i++)
        {
            uis.popups.Add((PopupBase)Child(popupNames[i], popupRoot, false).AddComponent(popupTypes[i]));
        }

        // A line of the hidden-word book holds up to four words.
        var book = (Popup_ExtraWordBook)uis.popups[(int)UIPopup.ExtraWordBook];
        var line = Add<ExtraBook_LineItem>("tp_wordItem", book.transform);
        line.items = new List<Text>(new Text[4]);
        book.tp_wordItem = line.gameObject;

        overall.NoticeManager = Add<NotificationMgr>("NotificationMgr", root);
        // Slot 3 is the "Setting" popup; UIPopup has no name for it, so it is taken by number.
        overall.NoticeManager.settingPanel = (PopupSetting)uis.popups[3];

        overall.AchievementMgr = Add<AchievementManager>("AchievementManager", ui, false);
        // Eight null labels and nine blank sprites set the sizes the achievement code can index.
        overall.AchievementMgr.AvatarAttributeLabel = new Text[8];
        overall.AchievementMgr.ArchievementSprite = Blanks<Sprite>(9, "achievement");

        overall.cover = Add<BlackCover>("BlackCover", root, false);
    }

    static T Sized<T>(string name, Transform parent, float y, float width, float height) where T : Component
    {
        // Places the component at height y on the parent's centre line and sets its size. The cast
        // relies on the object's transform being a RectTransform.
        T c = Add<T>(name, parent);
        c.transform.localPosition = new Vector3(0, y);
        ((RectTransform)c.transform).sizeDelta = new Vector2(width, height);
        return c;
    }

    /// <summary>The letter template carries a Letter whose Text is its own.</summary>
    static Text LetterTemplate(RectTransform container)
    {
        Text text = Add<Text>("tp_letter", container);
        // The Letter's text field points to the Text on the same object, so a clone of the
        // template keeps that pairing.
        text.gameObject.AddComponent<Letter>().text = text;
        return text;
    }

    static MainGame BuildMainGame(Transform ui)
    {
        var game = Add<MainGame>("MainGame", ui, false);
        // AnswerGroup divides this 900 by 700 area into cells. With five answers whose longest has
        // six letters, the cell size is min(190, 900/6, 700/5) = 140.
        game.answerGroup = Sized<AnswerGroup>("answerGroup", game.transform, 350, 900, 700);
        game.letter_container = Sized<RectTransform>("letter_container", game.transform, -450, 500, 500);
        game.tp_letter = LetterTemplate(game.letter_container);
        return game;
    }

    static GridGame BuildGridGame(Transform ui)
    {
        var game = Add<GridGame>("GridGame", ui, false);
        game.answerGroup = Sized<AnswerGroup>("answerGroup", game.transform, 450, 900, 500);
        game.letter_container = Sized<RectTransform>("letter_container", game.transform, -400, 600, 600);
        // The grid game's template field holds the Letter component, while the main and PVE games
        // hold the Text of the same kind of template.
        game.tp_letter = LetterTemplate(game.letter_container).GetComponent<Letter>();
        return game;
    }

    static PVEGame BuildPVEGame(Transform ui)
    {
        var game = Add<PVEGame>("PVEGame", ui, false);
        game.answerGroup = Sized<AnswerGroup>("answerGroup", game.transform, 250, 900, 600);
        game.letter_container = Sized<RectTransform>("letter_container", game.transform, -500, 500, 500);
        game.tp_letter = LetterTemplate(game.letter_container);
        // The near-end alert label sits on its own panel, which the game shows and hides.
        game.AlertLabel = Add<Text>("AlertLabel", Child("Alert", game.transform).transform);
        // Each progress bar sits in its own seat with the Name, t_center and crown beside it.
        game.PlayerProgress = Enumerable.Range(0, 4).Select(i => Add<Image>("progress", Child("Seat" + i, game.transform).transform)).ToList();
        return game;
    }
}
