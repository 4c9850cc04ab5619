// The engine host's part: builds the scene as its scene file would (blank art, fields wired as the
// inspector would), runs frames and hands touches and clicks to the scripts.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds the wired scripts, the buttons by name and a log of popup texts; Build makes an instance,
/// and Start, Drop, Click and Wait then drive it frame by frame.
/// </summary>
public class Scene
{
    /// <summary>
    /// One frame is a sixtieth of a second of game time, so Wait(1) runs about 60 frames.
    /// </summary>
    public const float FrameStep = 1 / 60f;
    /// <summary>
    /// Print lists the buttons in this order; each name must be one that Build registers through
    /// Btn.
    /// </summary>
    public static readonly string[] GameButtons = { "undo", "add", "reset", "sound", "leaderboard", "rate", "removeads", "restore" };

    public Board board;
    public AudioManager audio;
    public AdManager ads;
    public ModalPanel modal;
    /// <summary>
    /// Keyed by the name given to Btn, so a repeated name replaces the earlier button; the dialog
    /// and tutorial buttons are here too, though not in GameButtons.
    /// </summary>
    public readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    /// <summary>Texts of the score popups and warnings seen since the list was last cleared.</summary>
    public readonly List<string> popups = new List<string>();
    /// <summary>
    /// A popup stays findable for many frames until it is destroyed; this set lets Frame log each
    /// one once.
    /// </summary>
    readonly HashSet<ScorePrefab> seenPopups = new HashSet<ScorePrefab>();

    /// <summary>
    /// On an object made inactive, scripts added later do not wake; their Awake waits until it or
    /// its parent is activated.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, bool active = true)
    {
        var go = new GameObject(name, active);
        go.transform.SetParent(parent?.transform);
        return go;
    }

    static T Add<T>(string name, GameObject parent) where T : Component => Obj(name, parent).AddComponent<T>();

    /// <summary>
    /// A null action leaves the button with no listener, as for yes and no, whose listeners
    /// ModalPanel.Choice adds each time it opens.
    /// </summary>
    Button Btn(string name, GameObject parent, UnityAction onClick)
    {
        var button = Add<Button>(name, parent);
        if (onClick != null)
            button.onClick.AddListener(onClick);
        buttons[name] = button;
        return button;
    }

    public static Scene Build()
    {
        // Clears the objects, coroutines and pending callbacks of any earlier scene and sets game
        // time to zero; saved preferences stay.
        PlayerLoop.Reset();
        var s = new Scene();
        // At the default orthographic size of 5 this gives 1920 / (2 × 5) = 192 pixels per world
        // unit.
        var camera = Add<Camera>("Main Camera", null);
        camera.pixelWidth = 1080;
        camera.pixelHeight = 1920;
        camera.gameObject.AddComponent<CameraContoller>();

        // The script goes on an active object, so its Awake runs right here, before the fields
        // below are assigned; its Start, run on the first frame, sees them all. Board and
        // ModalPanel are added the same way.
        var audio = s.audio = Add<AudioManager>("AudioManager", null);
        audio.aSource = audio.gameObject.AddComponent<AudioSource>();
        AudioClip Clip(string name) => new AudioClip { name = name };
        (audio.spawnC, audio.selectC, audio.dropC, audio.combineC, audio.undoSound, audio.addSound) = (Clip("spawn"), Clip("select"), Clip("drop"), Clip("combine"), Clip("undo"), Clip("add"));
        audio.audioOff = new Color(0.2f, 0.2f, 0.2f, 0.5f);

        // The ball prefab is made inactive so its own BallControl stays asleep; copies made from
        // it take these settings, with their references remapped to the copy's own components.
        var ball = Obj("Ball", null, false);
        var ballControl = ball.AddComponent<BallControl>();
        ballControl.sr = ball.AddComponent<SpriteRenderer>();
        ballControl.tm = ball.AddComponent<TextMeshPro>();
        ballControl.textMesh = ball.AddComponent<MeshRenderer>();
        ball.AddComponent<Collider2D>();
        ballControl.sr.enabled = ballControl.textMesh.enabled = ball.GetComponent<Collider2D>().enabled = false;
        // Index 0 of objectPrefabs is the prefab for Type.board.
        Add<ObjectPool>("ObjectPool", null).objectPrefabs = new[] { ball };

        var popup = Obj("ScorePopup", null, false);
        // Copies of the popup likewise get a text field pointing at their own TextMeshPro.
        popup.AddComponent<ScorePrefab>().text = popup.AddComponent<TextMeshPro>();

        var ads = s.ads = Add<AdManager>("AdManager", null);
        var purchases = Add<PurchaseManager>("PurchaseManager", null);

        var modalObj = Obj("ModalPanel", null);
        // The panel starts hidden while the ModalPanel object stays active, so the script wakes
        // and registers at once.
        var panel = Obj("Panel", modalObj, false);
        var modal = s.modal = modalObj.AddComponent<ModalPanel>();
        modal.modalPanelObject = panel;
        (modal.title, modal.question, modal.yesText, modal.noText) = (Add<TextMeshProUGUI>("Title", panel), Add<TextMeshProUGUI>("Question", panel), Add<TextMeshProUGUI>("YesText", panel), Add<TextMeshProUGUI>("NoText", panel));
        modal.iconImage = Add<Image>("Icon", panel);
        modal.yesButton = s.Btn("yes", panel, null);
        modal.noButton = s.Btn("no", panel, null);

        var boardObj = Obj("Board", null);
        var board = s.board = boardObj.AddComponent<Board>();
        board.ballPrefab = ball;
        board.scorePrefab = popup;
        board.pManager = purchases;
        // Fourteen colours, colour i being (i/13, (5i mod 14)/13, 1 - i/13): colour 0 is (0, 0, 1)
        // and colour 13 is (1, 9/13, 0).
        board.colors = Enumerable.Range(0, 14).Select(i => new Color(i / 13f, (i * 5 % 14) / 13f, 1 - i / 13f)).ToArray();
        (board.undoS, board.addS, board.resetS, board.removeAdsS) = (new Sprite { name = "undo" }, new Sprite { name = "add" }, new Sprite { name = "reset" }, new Sprite { name = "removeads" });
        board.splash = Obj("Splash", boardObj, false);
        board.disablerObj = Obj("Disabler", boardObj);

        // The menu starts hidden; Start runs frames until something activates it.
        var menu = board.mainMenu = Obj("MainMenu", boardObj, false);
        TextMeshProUGUI Text(string name, GameObject parent) => Add<TextMeshProUGUI>(name, parent);
        (board.scoreTitle, board.scoreText, board.highScoreTitle, board.highscoreText) = (Text("ScoreTitle", menu), Text("Score", menu), Text("HighScoreTitle", menu), Text("HighScore", menu));
        (board.connectionTitle, board.refundTitle) = (Text("ConnectionTitle", menu), Text("RefundTitle", menu));
        var undo = s.Btn("undo", menu, board.Undo);
        var add = s.Btn("add", menu, board.AddButtonPressed);
        (board.undoButton, board.addButton, ads.undoButton, ads.addButton) = (undo.gameObject, add.gameObject, undo, add);
        s.Btn("reset", menu, board.ResetGame);
        audio.audioImage = s.Btn("sound", menu, audio.SwitchAudio).gameObject.AddComponent<Image>();
        s.Btn("leaderboard", menu, ads.OpenLeaderBoard);
        board.rateTitle = Text("RateTitle", s.Btn("rate", menu, board.RateTheGame).gameObject);
        board.removeAds = s.Btn("removeads", menu, board.BuyRemoveAds).gameObject;
        board.restoreAds = s.Btn("restore", menu, board.RestorePurchase).gameObject;

        // Of the tutorial's two pages, only page one starts active.
        var tutorial = board.tutorial = Obj("Tutorial", boardObj, false);
        board.pageOne = Obj("PageOne", tutorial);
        board.pageTwo = Obj("PageTwo", tutorial, false);
        (board.undoTutorial, board.plusTutorial, board.resetTutorial) = (Text("UndoTutorial", board.pageOne), Text("PlusTutorial", board.pageOne), Text("ResetTutorial", board.pageOne));
        (board.removeadsTutorial, board.soundTutorial, board.leaderTutorial) = (Text("RemoveAdsTutorial", board.pageTwo), Text("SoundTutorial", board.pageTwo), Text("LeaderTutorial", board.pageTwo));
        s.Btn("next", tutorial, board.ChangePage);
        board.dontShowTutorial = Text("DontShowText", s.Btn("dontshow", tutorial, board.DontShowTutorial).gameObject);
        s.Btn("close", tutorial, board.DestroyTutorial);
        return s;
    }

    /// <summary>Runs one frame and notes the popups that have appeared, once they show their text.</summary>
    public void Frame(float step = FrameStep)
    {
        PlayerLoop.RunFrame(step);
        // Only active objects are found, and a popup whose text is still null is passed over until
        // a frame in which its Start has set it.
        foreach (var p in Object.FindObjectsOfType<ScorePrefab>())
            if (p.text.text != null && seenPopups.Add(p))
                popups.Add(p.text.text);
    }

    /// <summary>
    /// Runs frames until the splash gives way to the menu, in real time since the connection check
    /// is a real request, or until the time is up; then lets the first moves finish.
    /// </summary>
    public bool Start(int milliseconds = 5000)
    {
        var clock = Stopwatch.StartNew();
        // Each pass advances game time by a sixtieth of a second but sleeps only about a
        // millisecond, so game time runs well ahead of the clock while the real request finishes.
        while (!board.mainMenu.activeSelf && clock.ElapsedMilliseconds < milliseconds)
        {
            Frame();
            Thread.Sleep(1);
        }
        // Settles even after a timeout; the result tells whether the menu came up, and Program
        // ignores it.
        Settle();
        return board.mainMenu.activeSelf;
    }

    /// <summary>Runs frames until no ball has moved for ten frames.</summary>
    public void Settle()
    {
        var last = "";
        // Stops after ten unchanged frames in a row, or after 3600 frames, a minute of game time,
        // if balls keep moving.
        for (int still = 0, frames = 0; still < 10 && frames < 3600; frames++)
        {
            Frame();
            // Positions are compared as text with two decimals, so a move too small to change that
            // text counts as still.
            var now = string.Join(";", Object.FindObjectsOfType<BallControl>().Select(b => b.transform.position));
            still = now == last ? still + 1 : 0;
            last = now;
        }
    }

    public void Wait(float seconds)
    {
        // Wait(0.5) runs about 30 frames; zero or a negative time runs none.
        for (var t = 0f; t < seconds; t += FrameStep)
            Frame();
    }

    /// <summary>
    /// The first active ball whose selectable flag is set, or null when there is none.
    /// </summary>
    public BallControl CentreBall => Object.FindObjectsOfType<BallControl>().FirstOrDefault(b => b.selectable);

    /// <summary>
    /// Touches the centre ball, drags it to the point at that angle and radius (world units) and lets
    /// go, the touch given in screen pixels as a finger would. False when nothing takes the touch.
    /// </summary>
    public bool Drop(float degrees, float radius = 2)
    {
        var ball = CentreBall;
        if (ball == null || !ball.GetComponent<Collider2D>().enabled || board.disablerObj.activeInHierarchy)
            return false;
        var camera = Camera.main;
        // For "drop 90 2" the touch goes from (540, 960) to about (540, 960 + 2 × 192) = (540,
        // 1344).
        var pixelsPerUnit = camera.pixelHeight / (2 * camera.orthographicSize);
        var e = new PointerEventData();
        // Screen centre, which this camera maps to world origin.
        Input.touchPosition = new Vector2(camera.pixelWidth / 2f, camera.pixelHeight / 2f);
        // Down, drag and up come in this order with no frame run between them.
        ball.OnPointerDown(e);
        Input.touchPosition = new Vector2(camera.pixelWidth / 2f + radius * Mathf.Cos(degrees * Mathf.Deg2Rad) * pixelsPerUnit, camera.pixelHeight / 2f + radius * Mathf.Sin(degrees * Mathf.Deg2Rad) * pixelsPerUnit);
        ball.OnDrag(e);
        ball.OnPointerUp(e);
        // Lets the dropped ball and anything it sets moving come to rest before the caller prints.
        Settle();
        return true;
    }

    /// <summary>Clicks a button as a screen would: a hidden or non-interactable one takes no click.</summary>
    public bool Click(string name)
    {
        // An unknown name throws KeyNotFoundException here.
        var button = buttons[name];
        if (!button.gameObject.activeInHierarchy || !button.interactable)
            return false;
        // Listeners run at once, in the order they were added.
        button.onClick.Invoke();
        Settle();
        return true;
    }
}
