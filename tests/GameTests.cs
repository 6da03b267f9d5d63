/*
 * Plays the game from outside through Game.Run commands such as click, hold, release, press and
 * wait, then checks scenes, positions, texts, health, coins, saved preferences and console lines.
 * xUnit builds a new GameTests for each test, so the constructor sends console output to a fresh
 * writer and calls Game.Start before any command runs. Heard reads audio lines back from that
 * writer. Until steps frames one at a time up to a limit. BossLevel brings a test to the second
 * level.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so the tests run one after another, each from a reset engine.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// It is new for each test instance, so counts taken from it cover only the current test.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // Output is redirected before Game.Start so that anything printed while the game starts is
        // captured as well.
        Console.SetOut(output);
        Game.Start();
    }

    static void Play(params string[] commands) => Array.ForEach(commands, Game.Run);
    static GameObject Find(string name) => Host.Find(name);
    static string Text(string name) => Find(name).GetComponent<TMP_Text>().text;
    static Vector3 At(string name) => Find(name).transform.position;
    /// <summary>
    /// This uses activeInHierarchy, so an object under an inactive parent also counts as hidden.
    /// </summary>
    static bool Shown(string name) => Find(name).activeInHierarchy;
    static GameData Data => GameData.Instance;
    static string Scene => SceneManager.GetActiveScene().name;
    static T Get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>();
    /// <summary>
    /// Counts console lines of "[audio] " plus the clip name up to the line end. The escape keeps
    /// characters in names literal. The line end stops "lose" from matching "[audio] lose (loop)".
    /// Heard("stop music") counts AudioSource.Stop lines for a clip named music.
    /// </summary>
    int Heard(string clip) => Regex.Matches(output.ToString(), Regex.Escape("[audio] " + clip) + "\\r?\\n").Count;

    static void Until(Func<bool> done)
    {
        // Stops after 1000 frames even if the condition never holds and returns quietly, so the
        // assertion that follows reports the failure.
        for (int i = 0; i < 1000 && !done(); i++) Host.Frame();
    }

    // The boss level, loaded as the first level's Next Level button loads it.
    static void BossLevel()
    {
        Play("click Play");
        // The stub's LoadScene only records the index in Host.pending, which is why a wait follows
        // before the new scene is used.
        SceneManager.LoadScene("1");
        Play("wait 2");
    }

    [Fact]
    public void MainMenuSwitchesPanelsQuitsAndStartsARunWithNoCoins()
    {
        Play("click Options");
        Assert.False(Shown("MainMenu"));
        Assert.True(Shown("OptionMenu"));
        Play("click Back");
        Assert.True(Shown("MainMenu"));
        Assert.False(Shown("OptionMenu"));
        Play("click Quit");
        Assert.True(Host.quit);

        // Coins gained before Play must not reach the run: the count and the Score text both read
        // 0 once the first level is on.
        Data.AddCoin(4);
        Play("click Play", "wait 1");
        Assert.Equal("0", Scene);
        Assert.Equal(0, Data.coin);
        Assert.Equal("0", Text("Score"));
    }

    [Fact]
    public void PlayerRunsFacesItsWayAndJumpsOnlyFromTheGround()
    {
        Play("click Play", "hold D", "wait 25");
        var player = Get<PlayerController>();
        var animator = player.GetComponent<Animator>();
        Assert.InRange(At("Player").x, 3.6f, 4.2f);
        // Facing is read from the sign of localScale.x: positive after running right, negative
        // after holding A.
        Assert.True(player.transform.localScale.x > 0);
        Assert.True(animator.GetBool("IsRunning"));
        Play("release D", "hold A", "wait 5");
        Assert.True(player.transform.localScale.x < 0);
        Play("release A", "wait 2");
        Assert.False(animator.GetBool("IsRunning"));

        var body = player.GetComponent<Rigidbody2D>();
        Play("press Space", "wait 10");
        Assert.True(At("Player").y > 1.5f);
        Assert.True(animator.GetBool("IsJumping"));
        // A second Space in the air must not lift the player again: the upward speed only drops,
        // and just one jump sound is heard.
        float rising = body.linearVelocity.y;
        Play("press Space");
        Assert.True(body.linearVelocity.y < rising);
        Assert.Equal(1, Heard("jump"));

        Play("wait 120");
        // The player must come to rest at exactly 0.5, because Physics2D.Step puts a landing box
        // at the solid top plus half its own height.
        Assert.Equal(0.5f, At("Player").y, 3);
        Assert.False(animator.GetBool("IsJumping"));
    }

    [Fact]
    public void AttackSpawnsASlashTheWayThePlayerFacesAndWaitsForItsCooldown()
    {
        BossLevel();
        // Skip ends the dialog so the player can act; one press of A turns it left, so the slash
        // must appear mirrored and on the left.
        Play("click Skip", "press A", "press J", "wait 10");
        var slash = Find("Slash(Clone)");
        Assert.True(slash.transform.localScale.x < 0);
        Assert.True(slash.transform.position.x < At("Player").x);

        // Slashes are counted by name in the Host.Show listing; the press only five waits after
        // another is the one the cooldown has to refuse.
        Play("hold D", "wait 35", "release D", "wait 20", "press J", "wait 5", "press J", "wait 10");
        Assert.Equal(2, Regex.Matches(Host.Show(), "Slash\\(Clone\\)").Count);
        Play("wait 20", "press J", "wait 10");
        Assert.Equal(3, Regex.Matches(Host.Show(), "Slash\\(Clone\\)").Count);
        // Two hits of 20 leave the 60-health boss standing, and a third fells it.
        Assert.False(Get<BossController>().IsDead());
        Play("wait 20", "press J", "wait 10");
        Assert.True(Get<BossController>().IsDead());
    }

    [Fact]
    public void HazardsCostHealthKnockBackBlinkAndGiveOneSecondOfSafety()
    {
        Play("click Play", "hold D");
        Until(() => Data.currentHealth < 100);
        // The first hazard on the way right costs 20 of the 100 points, and the health bar shows
        // the same value.
        Assert.Equal(80, Data.currentHealth);
        Assert.Equal(80, Find("HealthBar").GetComponent<Slider>().value);
        float hitAt = At("Player").x;
        Play("wait 3");
        // Within three waits of the hit, the player has been pushed back more than 0.2 to the left
        // and its sprite is off while it blinks.
        Assert.True(At("Player").x < hitAt - 0.2f);
        Assert.False(Find("Player").GetComponent<SpriteRenderer>().enabled);

        // Walking back through the enemy within a second of the hit costs nothing.
        Until(() => At("Player").x > 26);
        Assert.Equal(80, Data.currentHealth);
        Until(() => At("Player").x > 36);
        // Hazards further on cost 10 each: 80 falls to 70, then to 60.
        Assert.Equal(70, Data.currentHealth);
        Until(() => Data.currentHealth < 70);
        Assert.Equal(60, Data.currentHealth);
        Play("wait 1");
        Assert.Null(Find("Bullet"));
    }

    [Fact]
    public void TrapEndsTheGameAtOnceAndRestartRefillsHealth()
    {
        Play("click Play", "hold A", "wait 40", "release A");
        // Walking left into the trap empties health in one go rather than by a fixed cost.
        Assert.Equal(0, Data.currentHealth);
        Assert.True(Shown("GameOver"));
        Assert.Equal(0f, Time.timeScale);
        // The music is stopped once and the lose clip is played once, with no repeats.
        Assert.Equal(1, Heard("stop music"));
        Assert.Equal(1, Heard("lose"));

        Play("click Restart", "wait 1");
        Assert.Equal("0", Scene);
        Assert.Equal(1f, Time.timeScale);
        // Restart goes back to scene 0 with time running, and both the health value and its bar
        // are refilled to 100.
        Assert.Equal(100, Data.currentHealth);
        Assert.Equal(100, Find("HealthBar").GetComponent<Slider>().value);
        Assert.False(Shown("GameOver"));
    }

    [Fact]
    public void DeathByDamageShowsGameOverAfterTheDeathClip()
    {
        // With 20 health left, the first 20-point hazard is fatal.
        Data.SetHealth(20);
        Play("click Play", "hold D");
        Until(() => Data.currentHealth <= 0);
        Assert.False(Get<PlayerController>().enabled);
        // GameOver waits for the death clip: it is still hidden 40 waits after the fatal hit and
        // shown 20 waits later.
        Play("wait 40");
        Assert.False(Shown("GameOver"));
        Play("wait 20");
        Assert.True(Shown("GameOver"));
        Assert.Equal(1, Heard("lose"));
    }

    [Fact]
    public void CoinsRaiseTheScoreWhichStartsFromSavedCoinsAndStopsAfterALoss()
    {
        Play("click Play", "hold D", "wait 40");
        // Three coins lie within 40 waits of the start. Each one raises the score and plays the
        // coin sound once, and none named Coin is left.
        Assert.Equal("3", Text("Score"));
        Assert.Equal(3, Data.coin);
        Assert.Equal(3, Heard("coin"));
        Assert.Null(Find("Coin"));

        SceneManager.LoadScene("1");
        Play("wait 2");
        // The score text in level 1 starts from the coins already gathered.
        Assert.Equal("3", Text("Score"));

        var gameManager = Get<GameManager>();
        gameManager.GameOver();
        // After GameOver, AddScore must change neither the text nor the count.
        gameManager.AddScore(1);
        Assert.Equal("3", Text("Score"));
        Assert.Equal(3, Data.coin);
    }

    [Fact]
    public void KeyWinsAndLevelsLoadByOrderAndByName()
    {
        Play("click Play", "hold D", "wait 400", "release D");
        // Reaching the key shows Win and stops time; NextLevel then loads the next scene by build
        // order with time running again.
        Assert.True(Shown("Win"));
        Assert.Equal(0f, Time.timeScale);
        Play("click NextLevel", "wait 1");
        Assert.Equal("1", Scene);
        Assert.Equal(1f, Time.timeScale);

        Get<GameManager>().LoadLevelByName("Nowhere");
        Play("wait 1");
        // An unknown scene name only logs an error, and the current scene stays.
        Assert.Contains("Error: Scene 'Nowhere' is not found", output.ToString());
        Assert.Equal("1", Scene);

        // After the last level Next Level leads to the menu, and time runs again there.
        Get<GameManager>().GameWin();
        Play("click NextLevel", "wait 1");
        Assert.Equal("MainMenuScene", Scene);
        Assert.Equal(1f, Time.timeScale);
        // Level 1 is reached again from the menu to check that the Menu button on the Win panel
        // also leads to the main menu.
        Play("click Play", "wait 1");
        SceneManager.LoadScene("1");
        Play("wait 2");
        Get<GameManager>().GameWin();
        Play("click Menu", "wait 1");
        Assert.Equal("MainMenuScene", Scene);
    }

    [Fact]
    public void DialogTypesItsLinesAndFreezesPlayerAndBossUntilItEnds()
    {
        BossLevel();
        var lines = Get<DialogSystem>().messages;
        // Right after loading, the first line is only partly typed: it has at least one character,
        // fewer than all of them, and is a start of that line.
        Assert.InRange(Text("Message").Length, 1, lines[0].Length - 1);
        Assert.StartsWith(Text("Message"), lines[0]);
        // Space while a line is typing shows all of it; the next Space moves to the following
        // line, which types again from its start.
        Play("press Space");
        Assert.Equal(lines[0], Text("Message"));
        Play("press Space", "wait 4");
        Assert.InRange(Text("Message").Length, 1, lines[1].Length - 1);
        Assert.StartsWith(Text("Message"), lines[1]);

        Play("hold D", "wait 30", "release D");
        // While the dialog is up, holding D moves nobody: the player stays at 0 and the boss at 8.
        Assert.Equal(0f, At("Player").x);
        Assert.Equal(8f, At("Boss").x);
        Play("click Next", "click Next");
        // Two Next clicks end the dialog and hide its box, after which both the player and the
        // boss can move.
        Assert.False(Shown("MessageBox"));
        Play("hold D", "wait 10");
        Assert.True(At("Player").x > 1);
        Assert.True(At("Boss").x < 8);
    }

    [Fact]
    public void BossComesForThePlayerAndItsDeathWinsTheLevel()
    {
        BossLevel();
        Play("wait 50");
        Assert.Equal(8f, At("Boss").x);
        Play("click Skip", "hold D", "wait 35", "release D");
        // Once the player walks toward it, the boss steps toward the player and ends between 7.6
        // and 7.7.
        Assert.InRange(At("Boss").x, 7.6f, 7.7f);

        // Three strikes thirty waits apart kill the boss, which shows Win and stops time.
        Play("press J", "wait 30", "press J", "wait 30", "press J", "wait 10");
        Assert.True(Get<BossController>().IsDead());
        Assert.True(Shown("Win"));
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void ShopOpensWithEAndClosesWithEscape()
    {
        // The cursor is hidden first, so the check below proves that opening the shop shows it.
        Cursor.visible = false;
        Play("click Play", "hold D", "wait 44", "release D", "wait 1");
        Assert.True(Shown("PressE"));
        // Switching the shop off and on again must not stop E from opening it.
        Find("Shop").SetActive(false);
        Find("Shop").SetActive(true);
        Play("wait 1", "press E");
        Assert.True(Shown("ShopPanel"));
        Assert.False(Shown("PressE"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Get<PlayerController>().enabled);
        Assert.True(Cursor.visible);

        Play("press Escape");
        Assert.False(Shown("ShopPanel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Get<PlayerController>().enabled);
        Play("hold D", "wait 20");
        // Walking on past the shop must hide the E prompt again.
        Assert.True(At("Player").x > 9.5f);
        Assert.False(Shown("PressE"));
    }

    [Fact]
    public void UpgradesSpendCoinsApplyAtOnceAndNeedEnoughCoins()
    {
        Play("click Play", "hold D", "wait 44", "release D", "press E", "click BuyAttack");
        // The three coins gathered on the way pay the first attack upgrade exactly: 3 - 3 leaves 0
        // coins, damage goes from 20 to 25, and the next attack cost reads 6.
        Assert.Equal(0, Data.coin);
        Assert.Equal(1, Data.attackLevel);
        Assert.Equal(25, Get<PlayerController>().attackDamage);
        Assert.Equal("Cost: 6", Text("AttackCost"));
        Assert.Equal("0", Text("Score"));
        Assert.Equal(1, Heard("buy"));

        Play("click BuySpeed");
        // With no coins left, BuySpeed changes nothing: level 0, speed 8, cost 3 and no second buy
        // sound.
        Assert.Equal(0, Data.speedLevel);
        Assert.Equal(8f, Get<PlayerController>().moveSpeed);
        Assert.Equal("Cost: 3", Text("SpeedCost"));
        Assert.Equal(1, Heard("buy"));
    }

    [Fact]
    public void PlatformShuttlesAndCarriesThePlayerUntilItStepsOff()
    {
        Play("click Play", "hold D", "wait 100", "release D");
        // The platform is near x 18 when the player arrives, and the later jump lands the player
        // on it.
        Assert.InRange(At("Platform").x, 17.9f, 18.1f);
        Play("wait 20", "press Space", "wait 110");
        var platform = Find("Platform").transform;
        // Standing on the platform makes the player its child, so the offset between them stays
        // the same to three decimals while the platform moves to between 14 and 15.
        Assert.True(Find("Player").transform.parent == platform);
        float offset = At("Player").x - platform.position.x;
        Play("wait 50");
        Assert.InRange(platform.position.x, 14, 15);
        Assert.Equal(offset, At("Player").x - platform.position.x, 3);

        Play("hold A", "wait 30", "release A", "wait 30");
        // Walking off undoes the parenting, and the player falls back to the ground at y 0.5.
        Assert.True(Find("Player").transform.parent == null);
        Assert.Equal(0.5f, At("Player").y, 3);
    }

    [Fact]
    public void PriestessPromptFollowsThePlayerAndUpArrowLeadsToTheMenu()
    {
        BossLevel();
        // Pressing Up far from the priestess does nothing, and the scene stays 1.
        Play("click Skip", "press UpArrow", "wait 1");
        Assert.Equal("1", Scene);
        Play("hold A", "wait 30", "release A", "wait 1");
        // Near her the PressUp prompt shows and Marker hides; walking away swaps them back.
        Assert.True(Shown("PressUp"));
        Assert.False(Shown("Marker"));
        Play("hold D", "wait 20", "release D", "wait 1");
        Assert.False(Shown("PressUp"));
        Assert.True(Shown("Marker"));

        Play("hold A", "wait 20", "release A", "press UpArrow", "wait 1");
        Assert.Equal("MainMenuScene", Scene);
    }

    [Fact]
    public void TitleColourRunsThroughTheHues()
    {
        Play("wait 1");
        Color first = Find("TitleText").GetComponent<TMP_Text>().color;
        Play("wait 5");
        Color later = Find("TitleText").GetComponent<TMP_Text>().color;
        // Colours are compared as text with two decimals per channel, so only a visible change
        // counts.
        Assert.NotEqual(first.ToString(), later.ToString());
        // In the stub's HSVToRGB every case returns V in one channel, so a colour made with value
        // 1 has a largest channel of 1.
        Assert.Equal(1f, Math.Max(later.r, Math.Max(later.g, later.b)), 3);
    }

    [Fact]
    public void ProgressIsSavedAndOutlivesSceneLoadsAndRestarts()
    {
        Play("click Play", "hold D", "wait 44", "release D", "press E", "click BuyAttack", "press Escape");
        Play("hold D");
        Until(() => Data.currentHealth < 100);
        // Losing health saves at once: PlayerPrefs already hold 80 health and the bought attack
        // level 1.
        Assert.Equal(80, PlayerPrefs.GetInt("currentHealth", 0));
        Assert.Equal(1, PlayerPrefs.GetInt("attackLevel", 0));

        SceneManager.LoadScene("1");
        Play("release D", "wait 2");
        // Level 1 starts from the saved health and damage rather than fresh values.
        Assert.Equal(80, Find("HealthBar").GetComponent<Slider>().value);
        Assert.Equal(25, Get<PlayerController>().attackDamage);

        Get<GameManager>().GameOver();
        Play("click Restart", "wait 1");
        // Restart refills health to 100 but keeps the attack level.
        Assert.Equal(100, Data.currentHealth);
        Assert.Equal(1, Data.attackLevel);

        // Back in the menu its own GameData gives way to the one kept across loads.
        Get<GameManager>().LoadLevelByName("MainMenuScene");
        Play("wait 2");
        Assert.Single(Regex.Matches(Host.Show(), "GameData"));
        Assert.Equal(1, Data.attackLevel);

        PlayerPrefs.SetInt("coin", 7);
        // LoadData reads the stored coin value back into GameData.
        Data.LoadData();
        Assert.Equal(7, Data.coin);
    }
}
