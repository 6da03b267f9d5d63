// The start: does the Unity player's part for the game in src/. It builds the three scenes in code,
// as the Unity scenes would hold them, and runs frames from typed commands.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// These are layer indices, not masks: the player's fields get masks built from them, so layer
    /// 6 becomes 1 &lt;&lt; 6 = 64 and layer 7 becomes 128.
    /// </summary>
    const int GroundLayer = 6;
    const int EnemyLayer = 7;

    /// <summary>
    /// Builds the first scene, then runs one command per input line until input ends (ReadLine
    /// gives null) or Host.quit is set. The quit check comes first, so no further line is read
    /// after a quit.
    /// </summary>
    static void Main()
    {
        Start();
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    /// <summary>Resets the engine, registers the scenes in build order and loads the main menu.</summary>
    public static void Start()
    {
        Host.Reset();
        // The order of these calls gives the scene indices: MainMenuScene is 0, the plain level
        // named "0" is 1 and the boss level named "1" is 2, and Load(0) opens the menu.
        Host.AddScene("MainMenuScene", MainMenu);
        Host.AddScene("0", () => Level(false));
        Host.AddScene("1", () => Level(true));
        Host.Load(0);
    }

    /// <summary>Runs one command: hold KEY, release KEY, press KEY, click NAME, wait N, show.</summary>
    public static void Run(string line)
    {
        // Splits into at most two parts, the command and the rest, which is trimmed again below;
        // an empty line, or one starting with #, does nothing.
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        string argument = words.Length > 1 ? words[1].Trim() : "";
        // Parsed for every command but used only by hold, release and press. Case is ignored, so
        // "space" and "Space" both give KeyCode.Space, and a number also parses, as the key with
        // that enum value.
        bool isKey = Enum.TryParse(argument, true, out KeyCode key);
        switch (words[0])
        {
            case "hold" when isKey:
                Host.Hold(key);
                break;
            case "release" when isKey:
                Host.Release(key);
                break;
            // The key is down for exactly one frame: the hold is applied inside this Frame, while
            // the queued release takes effect only when the next frame runs.
            case "press" when isKey:
                Host.Hold(key);
                Host.Frame();
                Host.Release(key);
                break;
            case "click":
                Host.Click(argument);
                Host.Frame();
                break;
            // Each frame is 0.02 s of game time at timeScale 1, so "wait 50" runs one second. A
            // quit stops the loop early, a negative count runs no frames, and a non-number falls
            // to the default branch.
            case "wait" when int.TryParse(argument, out int frames):
                for (int i = 0; i < frames && !Host.quit; i++) Host.Frame();
                break;
            case "show":
                Console.Write(Host.Show());
                break;
            default:
                Console.WriteLine("Unknown command: " + line.Trim());
                break;
        }
    }

    static void MainMenu()
    {
        new GameObject("GameData").AddComponent<GameData>();
        var mainMenu = Make("MainMenu", 0, 0);
        var optionMenu = Make("OptionMenu", 0, 0, null, false);
        // Fields are set right after AddComponent. While Host builds a scene it holds back Awake
        // and OnEnable until the build ends, so each component sees these values from its first
        // message.
        var menu = Make("MainMenuController", 0, 0).AddComponent<MainMenuController>();
        menu.MainMenu = mainMenu;
        menu.OptionMenu = optionMenu;
        Button("Play", mainMenu, menu.PlayGame);
        Button("Options", mainMenu, menu.ViewOption);
        Button("Quit", mainMenu, menu.QuitGame);
        Button("Back", optionMenu, menu.CancelOption);
        var title = Make("Title", 0, 3);
        title.AddComponent<RainbowText>().text = Label("TitleText", title, "Platformer");
    }

    static void Level(bool bossLevel)
    {
        // The ground is 140 wide about x = 40, so it spans x from -30 to 110, and its top lies at
        // y = 0 because the 1-high box is centred at -0.5.
        Box(Make("Ground", 40, -0.5f), 140, 1, false).gameObject.layer = GroundLayer;

        var player = Make("Player", 0, 0.5f);
        player.tag = "Player";
        Box(player, 1, 1, false);
        player.AddComponent<Rigidbody2D>();
        var animator = player.AddComponent<Animator>();
        animator.Clip("IsAttacking", "PerformAttack", 0.1f);
        animator.Clip("IsDead", "OnDeathAnimationEnd", 0.5f);
        player.AddComponent<SpriteRenderer>();
        // A prefab: Host wakes none of its behaviours and leaves it out of All, Find and Show, so
        // only copies made from it by Instantiate take part.
        var slash = Host.Prefab("Slash");
        slash.AddComponent<SpriteRenderer>();
        var controller = player.AddComponent<PlayerController>();
        // Children are placed by local offsets: GroundCheck ends up at the player's feet, world
        // (0, 0), and AttackPoint at its right edge, world (0.5, 0.5).
        controller.groundCheck = Make("GroundCheck", 0, -0.5f, player).transform;
        controller.attackPoint = Make("AttackPoint", 0.5f, 0, player).transform;
        controller.slashPrefab = slash;
        controller.groundLayer = 1 << GroundLayer;
        controller.enemyLayers = 1 << EnemyLayer;
        player.AddComponent<PlayerHealth>();
        player.AddComponent<PlayerCollision>();

        var canvas = Make("Canvas", 0, 0);
        var gameOver = Make("GameOver", 0, 0, canvas, false);
        var win = Make("Win", 0, 0, canvas, false);
        var messageBox = bossLevel ? Make("MessageBox", 0, 0, canvas) : null;
        // Set writes the fields by name, private ones included, and throws MissingFieldException
        // if a name matches no field of the class or its bases.
        var gameManager = Set(Make("GameManager", 0, 0).AddComponent<GameManager>(),
            ("scoreText", Label("Score", canvas, "0")), ("gameOverUI", gameOver), ("gamWinUI", win), ("messageBox", messageBox));
        Button("Restart", gameOver, gameManager.RestartGame);
        Button("NextLevel", win, gameManager.LoadNextLevel);
        Button("Menu", win, () => gameManager.LoadLevelByName("MainMenuScene"));

        var sound = Make("AudioManager", 0, 0);
        Set(sound.AddComponent<AudioManager>(), ("musicSource", sound.AddComponent<AudioSource>()), ("sfxSource", sound.AddComponent<AudioSource>()),
            ("backgroundMusic", Clip("music")), ("coinSound", Clip("coin")), ("jumpSound", Clip("jump")), ("loseSound", Clip("lose")), ("buySellSound", Clip("buy")));
        var healthBar = Make("HealthBar", 0, 0, canvas);
        Set(healthBar.AddComponent<HealthBar>(), ("slider", healthBar.AddComponent<Slider>()));

        if (!bossLevel)
        {
            // Walking right from the start: coins, the shop, the platform overhead, three hazards,
            // then the key. The trap lies behind the start, to the left.
            foreach (float x in new[] { 3f, 4f, 5f }) Thing("Coin", "Coin", x, 0.5f, 0.5f, 0.5f);
            // Thing's numbers are x, y, width and height. The enemy, slime and trap each have y
            // equal to half their height, so their boxes rest on the ground top; for example, the
            // slime at y 0.25 with height 0.5 spans y from 0 to 0.5.
            Thing("Enemy", "Enemy", 24, 0.5f, 1, 1);
            Thing("SlimeEnemy", "SlimeEnemy", 32, 0.25f, 1, 0.5f);
            Thing("Bullet", "Bullet", 40, 0.5f, 0.5f, 0.25f);
            Thing("Key", "Key", 46, 0.5f, 0.5f, 0.5f);
            Thing("Trap", "Trap", -6, 0.25f, 1, 0.5f);

            var shopPanel = Make("ShopPanel", 0, 0, canvas, false);
            var upgrades = shopPanel.AddComponent<UpgradeManager>();
            upgrades.attackCostText = Label("AttackCost", shopPanel, "");
            upgrades.speedCostText = Label("SpeedCost", shopPanel, "");
            upgrades.jumpCostText = Label("JumpCost", shopPanel, "");
            Button("BuyAttack", shopPanel, upgrades.UpgradeAttack);
            Button("BuySpeed", shopPanel, upgrades.UpgradeSpeed);
            Button("BuyJump", shopPanel, upgrades.UpgradeJump);
            // The shop's 2 by 2 trigger, centred at (8, 1), covers x from 7 to 9, and its hidden
            // PressE marker sits at y 2.5, above the trigger's top.
            Set(Thing("Shop", "Untagged", 8, 1, 2, 2).AddComponent<ShopInteractable>(),
                ("shopUI", shopPanel), ("pressEIndicator", Make("PressE", 8, 2.5f, null, false)), ("playerMovementScript", controller));

            var platform = Make("Platform", 14, 1.5f);
            platform.layer = GroundLayer;
            Box(platform, 3, 0.5f, false);
            Set(platform.AddComponent<MovingPlatform>(), ("pointA", Make("PointA", 14, 1.5f).transform), ("pointB", Make("PointB", 20, 1.5f).transform));
        }
        else
        {
            var boss = Thing("Boss", "Enemy", 8, 0.5f, 1, 1);
            // The boss is the only object these scenes put on EnemyLayer, the layer that the
            // player's enemyLayers mask (128) selects.
            boss.layer = EnemyLayer;
            boss.AddComponent<Animator>();
            var bossController = boss.AddComponent<BossController>();
            // These are set before the deferred Awake runs, so Awake copies 60 into the starting
            // health. At 0.5 units per second the boss moves 0.01 units a frame.
            bossController.maxHealth = 60;
            bossController.moveSpeed = 0.5f;

            var dialog = Make("DialogSystem", 0, 0).AddComponent<DialogSystem>();
            dialog.messageText = Label("Message", messageBox, "");
            dialog.messageBox = messageBox;
            dialog.gameWinUI = win;
            dialog.nextButton = Button("Next", messageBox, null);
            dialog.skipButton = Button("Skip", messageBox, null);
            dialog.messages = new[] { "You made it to the hall.", "The guardian wakes. Strike with J!" };
            dialog.playerController = controller;
            dialog.bossController = bossController;

            var priestess = Thing("Priestess", "Untagged", -5, 1, 2, 2).AddComponent<PriestessController>();
            priestess.promptUI = Make("PressUp", -5, 2.5f, null, false);
            priestess.markerUI = Make("Marker", -5, 2.5f);
        }
    }

    /// <summary>
    /// Parents first and sets the local position after, so x and y are offsets from the parent, or
    /// world coordinates when parent is null; activation comes last.
    /// </summary>
    static GameObject Make(string name, float x, float y, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent?.transform);
        g.transform.localPosition = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    static GameObject Thing(string name, string tag, float x, float y, float width, float height)
    {
        var g = Make(name, x, y);
        g.tag = tag;
        Box(g, width, height, true);
        return g;
    }

    static BoxCollider2D Box(GameObject g, float width, float height, bool trigger)
    {
        var box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    static T Set<T>(T component, params (string field, object value)[] fields) where T : Component
    {
        foreach (var (field, value) in fields) Host.Set(component, field, value);
        return component;
    }

    static TextMeshProUGUI Label(string name, GameObject parent, string text)
    {
        var label = Make(name, 0, 0, parent).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static Button Button(string name, GameObject parent, UnityAction onClick)
    {
        var button = Make(name, 0, 0, parent).AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// A one-sample, one-channel clip at 44100 Hz, not streamed: enough to give the AudioSource
    /// calls a clip to hold.
    /// </summary>
    static AudioClip Clip(string name) => AudioClip.Create(name, 1, 1, 44100, false);
}
