// The scenes, built the way Unity would load their scene files (which are not part of this
// project): objects, components, serialized field values and event wiring. Art and materials are
// blank placeholders. The host and the tests both build the scenes from here.
using System;
using System.Collections.Generic;
using System.Reflection;
using MoreMountains.FeedbacksForThirdParty;
using MoreMountains.Tools;
using MoreMountains.TopDownEngine;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The game time of every frame the host runs; 50 frames make one second.
    /// </summary>
    public const float FrameLength = 0.02f;

    /// <summary>The pointer's actions, fed by the host.</summary>
    public static readonly InputAction Click = new InputAction("Click");
    /// <summary>
    /// The same two action instances go into the player's input asset in BuildBasicScene, so values
    /// the host sets here are what the scripts read.
    /// </summary>
    public static readonly InputAction ClickPosition = new InputAction("ClickPosition");

    /// <summary>The current scene's buttons by name, with their wired action.</summary>
    public static readonly Dictionary<string, (GameObject button, UnityAction press)> Buttons = new Dictionary<string, (GameObject, UnityAction)>();

    /// <summary>The world point of tile (3, 0), where the player starts.</summary>
    public static readonly Vector3 StartTile = new Vector3(-42.75f, 0, -34.5f);

    /// <summary>The player's condition that the pause replaced, given back on Resume.</summary>
    private static CharacterStates.CharacterConditions s_conditionBeforePause;

    /// <summary>
    /// Only registers builders; none of them runs until Engine.LoadScene picks its scene. For that
    /// reason this must be called before the first load.
    /// </summary>
    public static void Register()
    {
        Scene("Intro", () => New("IntroWaiter").AddComponent<IntroWaiter>());
        Scene("MainMenu", () =>
        {
            MainMenuManager menu = New("MainMenuManager").AddComponent<MainMenuManager>();
            Button("Start", menu.StartGame);
            Button("Credits", menu.Credits);
            Button("Quit", menu.Quit);
        });
        Scene("CreditsScene", () => Button("Back", New("MainMenuManager").AddComponent<MainMenuManager>().BackToMenu));
        Scene("HighscoreScene", () =>
        {
            New("HighscoreText", typeof(TextMeshProUGUI), typeof(HighscoreUpdate));
            MainMenuManager menu = New("MainMenuManager").AddComponent<MainMenuManager>();
            Button("Menu", menu.BackToMenu);
            Button("Again", menu.StartGame);
        });
        Scene("BasicScene", BuildBasicScene);
    }

    private static void Scene(string name, Action build)
    {
        Engine.RegisterScene(name, () =>
        {
            // Emptied first so that buttons of the previous scene cannot be pressed; the list
            // printed after the build shows only this scene's buttons.
            Buttons.Clear();
            build();
            Console.WriteLine($"Scene {name}; buttons: {string.Join(", ", Buttons.Keys)}");
        });
    }

    private static void BuildBasicScene()
    {
        // The templates below are kept under this inactive parent, so they are never active in the
        // hierarchy and their scripts neither wake nor update. Copies made by Instantiate have no
        // parent and so are active.
        GameObject prefabs = New("Prefabs");
        prefabs.SetActive(false);

        GameObject mainCamera = New("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0, 50, 0);
        // The camera's pixel size of 1000 by 800 is the screen that the host's pixel coordinates
        // refer to.
        Camera camera = With<Camera>(mainCamera, ("orthographicSize", 40f), ("pixelWidth", 1000), ("pixelHeight", 800));
        // A flat box collider 200 by 200 units wide and 0.1 high, with no script of its own.
        With<BoxCollider>(New("Water"), ("size", new Vector3(200, 0.1f, 200)));

        GameObject fog = New("Fog");
        fog.AddComponent<ParticleSystem>().Play();
        GameObject bottomLeftCorner = New("BottomLeftCorner");
        GameObject topRightCorner = New("TopRightCorner");
        GameObject startPosition = New("StartPosition", StartTile);

        // Prefabs.
        GameObject island = New("Island", Vector3.zero, prefabs, typeof(MeshRenderer));
        GameObject rocks = New("Rocks", Vector3.zero, prefabs, typeof(MeshRenderer));
        GameObject startPlatform = New("StartPlatform", Vector3.zero, prefabs, typeof(MeshRenderer));
        GameObject endPlatform = New("EndPlatform", Vector3.zero, prefabs, typeof(MeshRenderer));
        // WinArea, Portal and PortalFog are children of EndPlatform, so each copy of the end
        // platform brings its own trigger, portal and fog.
        GameObject winArea = New("WinArea", Vector3.zero, endPlatform);
        GameObject portal = New("Portal", Vector3.zero, endPlatform, typeof(ParticleSystem), typeof(Portal));
        New("PortalLight", Vector3.zero, portal).SetActive(false);
        GameObject portalFog = New("PortalFog", Vector3.zero, endPlatform, typeof(ParticleSystem));
        portalFog.SetActive(false);
        // A trigger 1.5 wide, 3 high and 1.5 deep, with its centre 1.5 above the platform; it
        // spans heights 0 to 3.
        With<BoxCollider>(winArea, ("isTrigger", true), ("center", new Vector3(0, 1.5f, 0)), ("size", new Vector3(1.5f, 3, 1.5f)));
        With<WinArea>(winArea, ("m_portalFog", portalFog));
        With<LevelSelector>(winArea, ("LevelName", "HighscoreScene"));
        GameObject collectible = New("Collectible", Vector3.zero, prefabs, typeof(Collectible), typeof(CollectiblesHover));
        collectible.tag = "Collectible";
        With<BoxCollider>(collectible, ("isTrigger", true), ("size", new Vector3(0.5f, 0.5f, 0.5f)));
        // A screen-space template 30 by 30 pixels. SpawnArrows gets it below as m_arrowPrefab.
        GameObject arrow = Rect("Arrow", prefabs, new Vector2(0, 0), new Vector2(30, 30));
        arrow.AddComponent<DirectionalArrow>();
        Rect("ArrowImage", arrow, new Vector2(0, 0), new Vector2(30, 30)).AddComponent<Image>();
        GameObject block = New("Block", Vector3.zero, prefabs, typeof(MoveBlock), typeof(MeshRenderer));
        block.transform.localScale = new Vector3(1.3f, 1, 1.3f);

        // Interface.
        GameObject uiCamera = New("UICamera", typeof(Camera));
        // The canvas is centred at (500, 400) and sized 1000 by 800, matching the camera's pixels.
        // The rects below are placed in the same screen pixels the host's click command uses; for
        // example, Tutorial sits at (40, 760) near the top left.
        GameObject canvas = Rect("Canvas", uiCamera, new Vector2(500, 400), new Vector2(1000, 800));
        GameObject arrowSpawner = Rect("ArrowSpawner", canvas, new Vector2(500, 400), new Vector2(1000, 800));
        With<SpawnArrows>(arrowSpawner, ("m_arrowPrefab", arrow), ("m_bottomLeftCorner", bottomLeftCorner), ("m_topRightCorner", topRightCorner));
        MainMenuManager menu = New("MainMenuManager").AddComponent<MainMenuManager>();
        GameObject tutorialMessage = Rect("TutorialMessage", canvas, new Vector2(500, 400), new Vector2(600, 400));
        tutorialMessage.SetActive(false);
        GameObject tutorial = Rect("Tutorial", canvas, new Vector2(40, 760), new Vector2(80, 40));
        // This is the only Button call that also passes its object. Pressing it by name calls
        // TutorialPopup on the component that holds the hidden message.
        Button("Tutorial", With<TutorialButton>(tutorial, ("m_tutorialMessage", tutorialMessage)).TutorialPopup, tutorial);
        // Pause and Resume sit at the same spot, (960, 20), and SetPaused keeps just one of them
        // active at a time.
        GameObject pause = Rect("Pause", canvas, new Vector2(960, 20), new Vector2(80, 30));
        GameObject resume = Rect("Resume", canvas, new Vector2(960, 20), new Vector2(80, 30));
        resume.SetActive(false);
        GameObject restart = Rect("Restart", canvas, new Vector2(870, 20), new Vector2(80, 30));
        Button("Restart", menu.StartGame, restart);
        GameObject menuButton = Rect("Menu", canvas, new Vector2(780, 20), new Vector2(80, 30));
        Button("Menu", menu.BackToMenu, menuButton);
        // Not placed under the canvas; the collectibles handler and the pickup event below both
        // refer to it.
        GameObject collectibleText = New("CollectibleText", typeof(TextMeshProUGUI), typeof(UpdateCollectibleDisplayText));

        // Level.
        GameObject hexGrid = New("HexGrid");
        GameObject collectibles = New("Collectibles", Vector3.zero, hexGrid);
        With<CollectiblesHandler>(collectibles, ("m_collectible", collectible), ("m_arrowSpawner", arrowSpawner), ("m_collectibleDisplayText", collectibleText));

        // The player starts one unit above the start tile, (-42.75, 1, -34.5).
        GameObject player = New("Player", StartTile + new Vector3(0, 1, 0));
        player.tag = "Player";
        // Every reference is set by With before any Awake runs, because Engine.LoadScene defers
        // Awake until this builder has finished.
        GridCreator gridCreator = With<GridCreator>(hexGrid, ("m_island", island), ("m_rocks", rocks), ("m_startPlatform", startPlatform),
            ("m_endPlatform", endPlatform), ("m_player", player), ("m_bottomLeftCorner", bottomLeftCorner), ("m_topRightCorner", topRightCorner),
            ("m_arrowSpawner", arrowSpawner), ("m_hexagonMaterial", new Material { name = "Hexagon" }),
            ("m_highlightMaterial", new Material { name = "Highlight" }), ("m_fogEffect", fog.GetComponent<ParticleSystem>()), ("m_Camera", camera));

        GameObject timer = New("Timer");
        timer.tag = "Timer";
        // The countdown starts at 180 seconds. The timer object is tagged so it can be found by
        // tag.
        MMCountdown countdown = With<MMCountdown>(timer, ("CurrentTime", 180f));
        AlterTime alterTime = timer.AddComponent<AlterTime>();
        timer.AddComponent<Image>();
        TimerBoxColourChange timerBox = With<TimerBoxColourChange>(timer, ("m_newColor", Color.red));
        GameObject postProcessing = New("PostProcessing");
        With<MMVignetteShaker>(postProcessing, ("ShakeDuration", 1.5f));

        GameObject fogRemover = New("FogRemover");
        // The fog is cleared within a distance of 3; the value is an int, so the field it sets
        // must accept an int.
        RemoveFog removeFog = With<RemoveFog>(fogRemover, ("player", player), ("startPosition", startPosition), ("gridCreator", gridCreator), ("fogClearDistance", 3));
        // This input asset wraps the same Click and ClickPosition actions the host feeds.
        PlayerInput input = With<PlayerInput>(New("PlayerInput"), ("actions", new InputActionAsset(Click, ClickPosition)));

        // Components are added in this order, and that order is the order in which the stub engine
        // sends their Awake, Start and Update.
        Character character = player.AddComponent<Character>();
        player.AddComponent<TopDownController>();
        CharacterHexGridPointAndClickMovement movement = With<CharacterHexGridPointAndClickMovement>(player,
            ("m_hexGrid", hexGrid), ("heightOffset", 1f), ("removeFog", removeFog), ("m_squashStretch", player.AddComponent<Animator>()));
        UpdateCollectibleDisplayText counter = collectibleText.GetComponent<UpdateCollectibleDisplayText>();
        // A pickup first updates the counter text and then adds time, in that order.
        With<CollectiblesPickup>(player, ("m_collectiblesHandler", collectibles),
            ("m_collectSound", player.AddComponent<AudioSource>()), ("m_pickedUpCollectible", Event(counter.UpdateCollectedAmount, () => alterTime.AddTime())));
        GameObject landingEffect = New("LandingEffect", player.transform.position, player, typeof(ParticleSystem));
        SimpleCharacterClickMovement clickMovement = With<SimpleCharacterClickMovement>(player, ("m_jumpSound", player.AddComponent<AudioSource>()),
            ("m_movement", movement), ("m_landingEffect", landingEffect.GetComponent<ParticleSystem>()), ("m_playerInput", input));
        With<CharacterJumpDistanceIndicator>(player, ("m_hexGrid", gridCreator), ("m_height", 0.05f));
        With<BoxCollider>(player, ("center", new Vector3(0, 1.5f, 0)), ("size", new Vector3(1, 3, 1)));
        With<LevelManager>(New("LevelManager"), ("Players", new List<Character> { character }));

        HexHighlight highlight = With<HexHighlight>(New("HexHighlight"), ("m_Camera", camera), ("m_highlightHeight", 0.2f), ("m_hexGrid", hexGrid), ("m_playerInput", input));
        GameObject damageNumber = New("DamageNumber", typeof(ParticleSystem));
        SpawnBlock spawnBlock = With<SpawnBlock>(New("BlockSpawner"), ("m_fog", removeFog),
            ("m_darkestIce", new Material { name = "DarkestIce" }), ("m_ice2", new Material { name = "Ice2" }), ("m_ice3", new Material { name = "Ice3" }),
            ("m_ice4", new Material { name = "Ice4" }), ("m_sinkingIce", new Material { name = "SinkingIce" }), ("m_block", block), ("m_hexGrid", hexGrid),
            ("m_tutorialButton", tutorial), ("m_pauseButton", pause), ("m_resumeButton", resume), ("m_restartButton", restart), ("m_menuButton", menuButton),
            ("m_playerInput", input), ("m_damageNumber", damageNumber.GetComponent<ParticleSystem>()), ("m_uICamera", uiCamera.GetComponent<Camera>()));
        // Set after With, but still before any Awake, so the script sees the event when it wakes.
        // Each spawned block changes colour, takes time off and plays the damage particles, in
        // that order.
        spawnBlock.m_blockSpawned = Event(spawnBlock.ColourChange, () => alterTime.SubtractTime(), damageNumber.GetComponent<ParticleSystem>().Play);
        // The name must match the field as declared, since With finds it by reflection.
        With<UpdateControl>(New("UpdateControl"), ("sripts", new ControlledMonoBehaviour[] { highlight, clickMovement, spawnBlock }));

        // The two limits, 30 and 10 seconds, bound the range that the running-out and back-up
        // events react to.
        TimeRunningOutEvents timeEvents = With<TimeRunningOutEvents>(New("TimeEvents"), ("m_timer", timer), ("m_postProcessing", postProcessing),
            ("m_upperTimeLimit", 30f), ("m_lowerTimeLimit", 10f));
        timeEvents.m_timeIsRunningOut = Event(timerBox.TurnRed, timeEvents.StartVignetteLoop);
        timeEvents.m_timeWentBackUp = Event(timerBox.ReturnToInitialColor, timeEvents.ResetVignetteValues);

        // The kit's pause: it holds the player's condition and the countdown until Resume.
        Button("Pause", () => SetPaused(character, countdown, pause, resume, true), pause);
        Button("Resume", () => SetPaused(character, countdown, pause, resume, false), resume);
        // The kit's game over: the player's condition becomes Dead when the countdown ends.
        countdown.CountdownEnded = Event(() => character.ConditionState.ChangeState(CharacterStates.CharacterConditions.Dead));
    }

    /// <summary>
    /// Called by the Pause and Resume buttons. It saves the player's condition only when pausing,
    /// so Resume gives back whatever the player had before. Pause is hidden while paused and the
    /// host refuses inactive buttons, so the saved condition cannot be overwritten with Paused
    /// itself.
    /// </summary>
    private static void SetPaused(Character character, MMCountdown countdown, GameObject pause, GameObject resume, bool paused)
    {
        if (paused)
        {
            s_conditionBeforePause = character.ConditionState.CurrentState;
        }
        character.ConditionState.ChangeState(paused ? CharacterStates.CharacterConditions.Paused : s_conditionBeforePause);
        // Disabling the countdown stops its Update calls, so time stands still during the pause.
        countdown.enabled = !paused;
        MMPersistentSingleton<GameManager>.Instance.Paused = paused;
        pause.SetActive(!paused);
        resume.SetActive(paused);
    }

    /// <summary>
    /// Listeners are added, and so invoked, in the order given.
    /// </summary>
    private static UnityEvent Event(params UnityAction[] listeners)
    {
        UnityEvent unityEvent = new UnityEvent();
        foreach (UnityAction listener in listeners)
        {
            unityEvent.AddListener(listener);
        }
        return unityEvent;
    }

    private static GameObject New(string name, params Type[] components) => new GameObject(name, components);

    private static GameObject New(string name, Vector3 position, GameObject parent = null, params Type[] components)
    {
        GameObject gameObject = new GameObject(name, components);
        gameObject.transform.position = position;
        gameObject.transform.SetParent(parent?.transform);
        return gameObject;
    }

    /// <summary>
    /// The object is made with a RectTransform from the start; its position is a screen point in
    /// pixels.
    /// </summary>
    private static GameObject Rect(string name, GameObject parent, Vector2 screenPosition, Vector2 size)
    {
        GameObject gameObject = New(name, typeof(RectTransform));
        RectTransform rect = (RectTransform)gameObject.transform;
        rect.position = screenPosition;
        rect.sizeDelta = size;
        rect.SetParent(parent.transform);
        return gameObject;
    }

    private static void Button(string name, UnityAction press, GameObject button = null)
    {
        // Without a given object, this makes a plain, active object named after the button, so the
        // host's active check passes for it.
        Buttons[name] = (button ?? New(name), press);
    }

    /// <summary>
    /// Adds a component and sets its fields by name, public or private, as a scene file does.
    /// </summary>
    private static T With<T>(GameObject gameObject, params (string name, object value)[] fields) where T : Component
    {
        T component = gameObject.AddComponent<T>();
        foreach ((string name, object value) in fields)
        {
            for (Type type = typeof(T); ; type = type.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                FieldInfo field = type.GetField(name, flags);
                PropertyInfo property = type.GetProperty(name, flags);
                if (field != null || property != null)
                {
                    field?.SetValue(component, value);
                    property?.SetValue(component, value);
                    break;
                }
            }
        }
        return component;
    }
}
