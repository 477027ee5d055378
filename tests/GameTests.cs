/*
 * Drives the game through the Host command interface and checks what it prints: each test starts a
 * scene, sends taps, button presses, waits and scene changes, then reads the text screen and the
 * log captured from Console. The constructor resets PlayerPrefs, the time scale and the current
 * level before every test, because all of them are static state that every test shares, which is
 * also why parallel runs are turned off. Play and WinLevelOne set up a level, Field and Group read
 * the printed field, and Count tallies the log lines for sounds, ads, analytics and social
 * reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each feature, then the rules they rest on. Each drives the scenes that the
/// example builds, from cleared PlayerPrefs and time scale 1, and reads the screen and the log.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Receives all Console output once the constructor redirects it, so every Debug.Log line can
    /// be counted by Count.
    /// </summary>
    private readonly StringWriter log = new StringWriter();

    public GameTests()
    {
        // Opening with no file gives empty prefs kept only in memory, so stars, unlocks and
        // settings saved by an earlier test do not carry over.
        PlayerPrefs.Open(null);
        Time.timeScale = 1;
        clGameState.getInstance().currentLevelId = 1;
        // Comes after the resets; from here on, output goes to this test's own log and not to the
        // previous test's.
        Console.SetOut(log);
    }

    private static string Run(params string[] commands)
    {
        // Commands run in order, and only the screen after the last one is returned.
        foreach (string command in commands)
        {
            Host.Command(command);
        }
        return Host.Screen();
    }

    private static clGameController Play(int levelId)
    {
        clGameState.getInstance().currentLevelId = levelId;
        // Starts the Game scene for the chosen level, then presses the tutorial button, which
        // closes the tutorial panel when it is shown (see TutorialShowsOnTheFirstGameOnly).
        Host.Start("Game");
        Host.Command("button tutorial");
        return Host.Find<clGameController>();
    }

    private static string WinLevelOne()
    {
        Play(1);
        // Level one's bottom rows are two red, two green and two blue, with the jewel in the top
        // blue row, so three double taps on row 0, column 0 clear red, then green, then blue; each
        // wait lets the columns fall, and the last one ends in the win the tests check.
        return Run("tap 0 0", "tap 0 0", "wait 2", "tap 0 0", "tap 0 0", "wait 2", "tap 0 0", "tap 0 0", "wait 3");
    }

    /// <summary>
    /// The field's rows as printed, the top row first.
    /// </summary>
    private static string[] Field(string screen)
    {
        // Rows start after the column header beginning "   0123" and stop at the "clouds" line;
        // each row is a two-character row number, a space and one character per column, so column
        // j sits at index 3 + j and '.' marks an empty cell.
        return screen.Split('\n').SkipWhile(line => !line.StartsWith("   0123")).Skip(1).TakeWhile(line => !line.StartsWith("clouds")).ToArray();
    }

    private static GameObject Sprite(clGameController game, int i, int j)
    {
        // Takes the first cell that GetCellsForRemove gives for (i, j); the tests treat it as the
        // cell at (i, j) and follow its sprite as it moves.
        return ((clFieldCell)game.GetCellsForRemove(i, j)[0]).sprite;
    }

    /// <summary>
    /// The top-most field cell whose group fits.
    /// </summary>
    private static (int, int) Group(clGameController game, Func<ArrayList, bool> fits)
    {
        string[] field = Field(Host.Screen());
        // Field row i is printed at index fieldHeight - 1 - i because the top row comes first: in
        // a field 20 rows tall, row 19 is field[0] and row 0 is field[19].
        for (int i = game.fieldHeight - 1; i >= 0; i--)
        {
            for (int j = 0; j < game.fieldWidth; j++)
            {
                // Empty cells are skipped before GetCellsForRemove is called; scanning top row
                // first and left to right returns the top-most, left-most match.
                if (field[game.fieldHeight - 1 - i][3 + j] != '.' && fits(game.GetCellsForRemove(i, j)))
                {
                    return (i, j);
                }
            }
        }
        throw new InvalidOperationException("no such group");
    }

    private int Count(string text)
    {
        // Splitting on the text gives one more piece than there are matches: a log holding
        // "[sound] click" twice splits into three pieces, so the count is 2.
        return log.ToString().Split(text).Length - 1;
    }

    [Fact]
    public void LevelOneStartsWithItsFixedField()
    {
        Play(1);
        string screen = Host.Screen();
        Assert.Contains("level 1  jewels 0/1  stars ---", screen);
        // Skip(14) keeps the last six printed rows, rows 5 down to 0; lower-case r, g and b are
        // unselected blobs, S a star and J the jewel.
        Assert.Equal(new[] { " 5 bbbbbJbbbb", " 4 bbbSbbbbbb", " 3 gggggggggg", " 2 gSgggggggg", " 1 rrrrrrrSrr", " 0 rrrrrrrrrr" }, Field(screen).Skip(14));
        Assert.Contains("[ad] banner", log.ToString());
    }

    [Fact]
    public void RandomLevelIsFullAndTheSameForTheSameId()
    {
        Play(7);
        string[] first = Field(Host.Screen());
        Assert.Contains("level 7  jewels 0/2", Host.Screen());
        // Starting a level stores its id under "lastActiveLevelId".
        Assert.Equal(7, PlayerPrefs.GetInt("lastActiveLevelId", 0));
        // A random level has no empty cell and uses all four colours; building level 7 twice gives
        // the same rows while level 8 differs, so the layout follows the level id.
        Assert.DoesNotContain(first, row => row.Contains('.'));
        Assert.All("rgby", colour => Assert.Contains(first, row => row.Contains(colour)));
        Play(7);
        Assert.Equal(first, Field(Host.Screen()));
        Play(8);
        Assert.NotEqual(first, Field(Host.Screen()));
    }

    [Fact]
    public void TutorialShowsOnTheFirstGameOnly()
    {
        Host.Start("Game");
        Assert.Contains("panels: tutorial\n", Host.Screen());
        // Time scale is 0 while the tutorial panel shows; closing it restores 1, and starting the
        // game again shows no panel.
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("panels:\n", Run("button tutorial"));
        Assert.Equal(1, Time.timeScale);
        Assert.Contains("panels:\n", Run("scene Game"));
    }

    [Fact]
    public void TapHighlightsAGroupAndClearsTheEarlierOne()
    {
        clGameController game = Play(1);
        GameObject red = Sprite(game, 0, 0);
        // Upper case marks the selected group: the first tap turns the reds upper case, while the
        // star S keeps its letter.
        Assert.Contains(" 1 RRRRRRRSRR", Run("tap 0 0"));
        Assert.True(red.GetComponent<clBlobController>().selectedEffect.activeSelf);
        Assert.True(red.renderer.material.GetFloat("_StartTimeGlow") > 0);

        // Tapping another group, the greens of row 2, moves the highlight: the reds go back to
        // lower case, their selection effect is hidden and their glow start time is set back to
        // -1.
        string screen = Run("tap 2 0");
        Assert.Contains(" 2 GSGGGGGGGG", screen);
        Assert.Contains(" 1 rrrrrrrSrr", screen);
        Assert.False(red.GetComponent<clBlobController>().selectedEffect.activeSelf);
        Assert.Equal(-1, red.renderer.material.GetFloat("_StartTimeGlow"));
    }

    [Fact]
    public void TapsOnAJewelAStarOrAGroupUnderThreeOnlyClick()
    {
        clGameController game = Play(1);
        string[] before = Field(Host.Screen());
        // Cell (5, 5) is the jewel, as index 3 + 5 of " 5 bbbbbJbbbb" is J, and (4, 3) is the star
        // of " 4 bbbSbbbbbb"; neither tap changes the field and each plays one click.
        Assert.Equal(before, Field(Run("tap 5 5", "tap 4 3")));
        Assert.Equal(2, Count("[sound] click"));

        game = Play(2);
        // On level 2, a blob group of one or two cells is tapped twice; after a second the field
        // is unchanged.
        var (i, j) = Group(game, cells => cells.Count < 3 && ((clFieldCell)cells[0]).type <= clFieldCell.CellType.BLOB3);
        before = Field(Host.Screen());
        Assert.Equal(before, Field(Run($"tap {i} {j}", $"tap {i} {j}", "wait 1")));
    }

    [Fact]
    public void SecondTapDissolvesTheGroupAndTheColumnsFall()
    {
        clGameController game = Play(1);
        GameObject red = Sprite(game, 0, 0);
        // The second tap on a selected group dissolves it: colliders switch off, the dissolve
        // start time is set and the dissolve effect replaces the selection effect.
        Run("tap 0 0", "tap 0 0");
        Assert.False(red.GetComponent<CircleCollider2D>().enabled);
        Assert.True(red.renderer.material.GetFloat("_StartTimeDissolve") > 0);
        Assert.True(red.GetComponent<clBlobController>().dissolveEffect.activeSelf);
        Assert.False(red.GetComponent<clBlobController>().selectedEffect.activeSelf);

        // Two seconds later the greens have fallen to row 0 while the red sprite still exists; one
        // more second and it is destroyed, so the same check fails.
        Assert.Contains(" 0 gggggggggg", Run("wait 2"));
        Assert.True(red);
        Run("wait 1");
        Assert.False(red);

        GameObject green = Sprite(game, 0, 0);
        float y = green.transform.position.y;
        // Moving a sprite to the y it already has leaves it in place after a second.
        green.GetComponent<clGameObjectMover>().MoveToY(y, 0, 0);
        Run("wait 1");
        Assert.Equal(y, green.transform.position.y);
    }

    [Fact]
    public void OnLevelTwoANewRowSlidesInAfterTheFall()
    {
        clGameController game = Play(2);
        var (i, j) = Group(game, cells => cells.Count >= 3);
        // The columns the group touches; free is the left-most column outside them, so only the
        // new row moves its bottom sprite.
        List<int> columns = game.GetCellsForRemove(i, j).Cast<clFieldCell>().Select(cell => cell.j).ToList();
        int free = Enumerable.Range(0, game.fieldWidth).First(column => !columns.Contains(column));
        GameObject bottom = Sprite(game, 0, free);

        string screen = Run($"tap {i} {j}", $"tap {i} {j}", "wait 2");
        // The new row pushes the untouched column up by one, so its old bottom sprite is now at
        // row 1, and the top printed row has no gap.
        Assert.Same(bottom, Sprite(game, 1, free));
        Assert.DoesNotContain('.', Field(screen)[game.fieldHeight - 1]);
    }

    [Fact]
    public void StarsInRowZeroFlyToTheHeaderAndCountASecondLater()
    {
        clGameController game = Play(1);
        // The star at row 2, column 1, index 3 + 1 of " 2 gSgggggggg"; once both red rows are
        // gone, it and the star of row 1 reach row 0.
        GameObject star = Sprite(game, 2, 1);
        // One second after the dissolve, neither star is counted and no catch sound has played.
        Assert.Contains("stars ---", Run("tap 0 0", "tap 0 0", "wait 1"));
        Assert.Equal(0, Count("[sound] catch"));

        // After the next second the header shows two stars and two catch sounds, and the star
        // stands at (-2.2, 5.8).
        Assert.Contains("stars **-", Run("wait 1"));
        Assert.Equal(2, Count("[sound] catch"));
        Assert.Equal(-2.2f, star.transform.position.x);
        Assert.Equal(5.8f, star.transform.position.y);
    }

    [Fact]
    public void CollectingTheLastJewelWinsAndSavesTheLevel()
    {
        string screen = WinLevelOne();
        // The win shows all three stars and the win panel fully in, and stops time.
        Assert.Contains("level 1  jewels 1/1  stars ***", screen);
        Assert.Contains("panels: win *** 100%", screen);
        Assert.Equal(0, Time.timeScale);
        // Reloads from PlayerPrefs to check what was saved: three stars for level 1 and level 2
        // unlocked.
        clGameState state = clGameState.getInstance().loadState();
        Assert.Equal(3, state.getLevelStars(1));
        Assert.Equal(2, state.getUnlockedLevelId());
        // Each appears exactly once: the win sound, the Win_1 event, a score of 3 to the
        // leaderboard and the Super achievement; one won level gives no Expert.
        Assert.All(new[] { "[sound] win", "Win_1 1", "[social] score 3 to LEADERBOARD_ID", "ACHIEVEMENT_SUPER_ID 1" }, hit => Assert.Equal(1, Count(hit)));
        Assert.Equal(0, Count("ACHIEVEMENT_EXPERT_ID"));
    }

    [Fact]
    public void WinningPastLevelEightyWithAllStarsGivesTheSpecialistAndExpertAchievements()
    {
        clGameState state = clGameState.getInstance().loadState();
        // Levels 2 to 80 get a score of 3 each, so with level 1's three stars the reported total
        // is 80 × 3 = 240.
        for (int levelId = 2; levelId <= 80; levelId++)
        {
            state.saveLevelScore(levelId, 3);
        }
        state.unlockLevelId(81);
        state.saveState();

        WinLevelOne();
        Assert.All(new[] { "score 240 to", "ACHIEVEMENT_SPECIALIST_ID 1", "ACHIEVEMENT_EXPERT_ID 1" }, hit => Assert.Equal(1, Count(hit)));
        // A win reports no Unfortunate.
        Assert.Equal(0, Count("ACHIEVEMENT_UNFORTUNATE_ID"));
    }

    [Fact]
    public void BestStarsAndScoresAreKeptAndTheUnlockedLevelNeverDrops()
    {
        clGameState state = clGameState.getInstance().loadState();
        // Lower values after higher ones are ignored: stars 3 then 1 stay 3, scores 3 then 1 leave
        // a total of 3, and unlocking 2 after 5 keeps 5.
        state.saveLevelStars(4, 3);
        state.saveLevelStars(4, 1);
        state.saveLevelScore(4, 3);
        state.saveLevelScore(4, 1);
        state.unlockLevelId(5);
        state.unlockLevelId(2);
        state.updateScore();
        state.saveState();

        // A fresh loadState reads back what saveState wrote.
        state = clGameState.getInstance().loadState();
        Assert.Equal(3, state.getLevelStars(4));
        Assert.Equal(3, state.getTotalScore());
        Assert.Equal(5, state.getUnlockedLevelId());
    }

    [Fact]
    public void AJewelPushedPastTheTopLosesTheLevel()
    {
        clGameController game = Play(2);
        // At most 40 turns, each clearing a group of three or more outside every column that holds
        // a jewel, so no jewel is lowered while new rows push the field up, until the lose sound
        // is logged.
        for (int turn = 0; turn < 40 && Count("[sound] lose") == 0; turn++)
        {
            string[] field = Field(Host.Screen());
            List<int> jewelColumns = Enumerable.Range(0, game.fieldWidth).Where(column => field.Any(row => row[3 + column] == 'J')).ToList();
            var (i, j) = Group(game, cells => cells.Count >= 3 && cells.Cast<clFieldCell>().All(cell => !jewelColumns.Contains(cell.j)));
            Run($"tap {i} {j}", $"tap {i} {j}", "wait 1");
        }
        Assert.Equal(1, Count("Lose_2 1"));
        // On a loss the blobs' rigid bodies stop being kinematic.
        Assert.False(Sprite(game, 0, 0).GetComponent<Rigidbody2D>().isKinematic);

        // Three seconds later the loss panel is fully shown and time is stopped.
        Assert.Contains("panels: loss 100%", Run("wait 3"));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void PauseButtonPausesAndResumes()
    {
        Play(1);
        Assert.Contains("panels: pause", Run("button pause"));
        Assert.Equal(0, Time.timeScale);
        // The pause panel reaches 100% within a second although the time scale is 0.
        Assert.Contains("panels: pause 100%", Run("wait 1"));
        Assert.Contains("panels:\n", Run("button pause"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void ReplayRestartsTheLevelAndTheHundredthGivesDiligent()
    {
        Play(1);
        string[] start = Field(Host.Screen());
        // After a group is dissolved, replay restores the starting field and saves one replay.
        Run("tap 0 0", "tap 0 0", "wait 1");
        Assert.Equal(start, Field(Run("button replay")));
        Assert.Equal(1, clGameState.getInstance().loadState().getReplays());

        // Replays 2 to 99 are 98 more presses, 99 in all, with no Diligent yet; the hundredth
        // reports it once.
        for (int replay = 2; replay < 100; replay++)
        {
            Host.Command("button replay");
        }
        Assert.Equal(0, Count("ACHIEVEMENT_DILIGENT_ID"));
        Run("button replay");
        Assert.Equal(1, Count("[social] achievement ACHIEVEMENT_DILIGENT_ID 1"));
    }

    [Fact]
    public void NextLevelAfterLevelOneShowsAnAdFirst()
    {
        Play(1);
        // Next after level one opens level 2 and first plays one "video default" ad.
        Assert.Contains("level 2  jewels 0/1", Run("button next"));
        Assert.Equal(1, Count("[ad] video default"));

        // Going on from level 2 shows exactly one ad, video or interstitial.
        Assert.Contains("level 3", Run("button next"));
        Assert.Equal(1, Count("[ad] video") + Count("[ad] interstitial"));
    }

    [Fact]
    public void HomeLevelsAndEscapeLeaveTheGame()
    {
        Play(1);
        // Home leads to the main menu and levels to the level select; escape while paused also
        // opens the level select and sets the time scale back to 1.
        Assert.StartsWith("== MainMenu", Run("button home"));
        Play(1);
        Assert.StartsWith("== SelectLevel", Run("button levels"));
        Play(1);
        Run("button pause");
        Assert.StartsWith("== SelectLevel", Run("escape"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void MusicAndSoundCheckboxesMuteAndAreSaved()
    {
        Play(1);
        // The music button mutes the background music source; with sound off a tap plays no click.
        Assert.Contains("music off  sound on", Run("button music"));
        Assert.True(clBackgroundMusicController.Instance.GetComponent<AudioSource>().mute);
        Assert.Contains("music off  sound off", Run("button sound", "tap 0 0"));
        Assert.Equal(0, Count("[sound] click"));

        // Both settings survive a scene reload; turning music back on is saved while sound stays
        // off.
        Assert.Contains("music off  sound off", Run("scene Game"));
        Assert.Contains("music on  sound off", Run("button music"));
        Assert.False(clBackgroundMusicController.Instance.GetComponent<AudioSource>().mute);
        Assert.True(clGameState.getInstance().loadState().isMusicOn());
        Assert.False(clGameState.getInstance().isSoundsOn());
    }

    [Fact]
    public void GlowAndDissolveAdvanceInTheBlobsOwnMaterial()
    {
        clGameController game = Play(1);
        GameObject red = Sprite(game, 0, 0);
        GameObject green = Sprite(game, 2, 0);
        // Only the tapped red blob's glow time advances and the green one stays 0, so each blob
        // advances its own material; the selection effect draws on the Foreground sorting layer.
        Run("tap 0 0", "wait 2.25");
        Assert.Equal(0.5f, red.renderer.material.GetFloat("_CurrentGlowTime"), 0.02f);
        Assert.Equal(0, green.renderer.material.GetFloat("_CurrentGlowTime"));
        Assert.Equal("Foreground", red.GetComponent<clBlobController>().selectedEffect.renderer.sortingLayerName);

        // Half a second after the second tap, the dissolve time has advanced to about 1.5.
        Run("tap 0 0", "wait 0.5");
        Assert.Equal(1.5f, red.renderer.material.GetFloat("_CurrentDissolveTime"), 0.1f);
    }

    [Fact]
    public void LevelPagesShowLocksStarsAndThePageIndicator()
    {
        // Levels up to 22 unlocked and two stars on level 1.
        clGameState state = clGameState.getInstance().loadState();
        state.unlockLevelId(22);
        state.saveLevelStars(1, 2);
        state.saveState();

        Host.Start("SelectLevel");
        // One indicator box per page, x on the current one; page 1's first row lists levels 1 to
        // 5.
        Assert.Contains("pages [x][ ][ ][ ]\n[ 1 **-] [ 2 ---] [ 3 ---] [ 4 ---] [ 5 ---]\n", Host.Screen());
        string screen = Run("page 2");
        Assert.Contains("pages [ ][x][ ][ ]\n[21 ---] [22 ---] [   lock] [   lock] [   lock]\n", screen);
        // Four rows of five make 20 levels a page, so page 2 starts at level 21 and levels past 22
        // show lock.
        Assert.Equal(4, screen.Split('\n').Count(line => line.StartsWith("[")));

        // The page index is clamped to a real page.
        Assert.Contains("pages [ ][ ][ ][x]", Run("page 9"));
        Assert.Contains("pages [x][ ][ ][ ]", Run("page 0"));
    }

    [Fact]
    public void TappingAnUnlockedLevelOpensItAndALockedOneDoesNothing()
    {
        clGameState.getInstance().loadState().unlockLevelId(3);
        clGameState.getInstance().saveState();
        Host.Start("SelectLevel");
        // Level 4 is still locked: the level select stays open and no Level_4 event is logged.
        Assert.StartsWith("== SelectLevel", Run("level 4"));
        Assert.Equal(0, Count("Level_4"));
        Assert.Contains("level 3  jewels", Run("level 3"));
    }

    [Fact]
    public void MenuButtonAndEscapeOpenTheMainMenuOnce()
    {
        Host.Start("SelectLevel");
        Assert.StartsWith("== MainMenu", Run("button menu"));
        Host.Start("SelectLevel");
        Assert.StartsWith("== MainMenu", Run("escape"));
        // Each route logs the main menu scene once, two in all.
        Assert.Equal(2, Count("[scene] MainMenu"));
    }

    [Fact]
    public void CloudsDriftToTheRightEdgeAndAreDestroyedThere()
    {
        Host.Start("MainMenu");
        // The main menu starts with 11 cloud objects.
        List<GameObject> first = EngineHost.Objects.Where(obj => obj.name.StartsWith("cloud")).ToList();
        Assert.Equal(11, first.Count);

        // After three seconds, between 1 and 4 clouds are listed, and every first cloud has been
        // destroyed at x = 5, where its last position stays readable.
        Assert.InRange(int.Parse(Run("wait 3").Split("clouds ")[1]), 1, 4);
        Assert.All(first, cloud => Assert.False(cloud));
        Assert.All(first, cloud => Assert.Equal(5, cloud.transform.position.x));
    }

    [Fact]
    public void ScreensAndActionsAreSentToAnalytics()
    {
        Host.Start("SelectLevel");
        Run("level 1", "button tutorial", "button pause", "button pause", "button replay", "button next", "button levels", "button menu", "scene Game", "button home");
        // Substring(12) drops the "[analytics] " prefix, eleven characters and a space.
        string[] hits = log.ToString().Split('\n').Where(line => line.StartsWith("[analytics] ")).Select(line => line.Substring(12)).ToArray();
        // The main menu logs no screen, the tutorial button and the second pause press, which
        // resumes, log nothing, and every game start, replay included, logs its screen.
        Assert.Equal(new[]
        {
            "screen Levels", "event Actions Levels Level_1 1", "screen Game_1", "event Actions Game Pause 1",
            "event Actions Game Repeat 1", "screen Game_1", "event Actions Game Next 1", "screen Game_2",
            "event Actions Game Levels 1", "screen Levels", "event Actions Levels MainMenu 1", "screen Game_1",
            "event Actions Game MainMenu 1",
        }, hits);

        Action game = EngineHost.scenes["Game"];
        // Rebuilds the Game scene with the analytics object retagged "Untagged" after it is built;
        // pausing must still open its panel.
        EngineHost.scenes["Game"] = () => { game(); Host.Find<CGoogleAnalytics>().gameObject.tag = "Untagged"; };
        Assert.Contains("panels: pause", Run("scene Game", "button pause"));
    }

    [Fact]
    public void BannerLoadsWithThePlatformsUnitId()
    {
        Host.Start("MainMenu");
        // On LinuxPlayer the Android banner unit loads; the platform is set back right after the
        // iPhone load so later scenes use Android again, and the next main menu load destroys the
        // iOS banner.
        Assert.Equal(1, Count("[ad] banner ca-app-pub-0000000000000000/ANDROID_BANNER_AD_UNIT_ID SmartBanner loaded at Bottom"));
        Application.platform = RuntimePlatform.IPhonePlayer;
        Run("scene MainMenu");
        Application.platform = RuntimePlatform.LinuxPlayer;
        Assert.Equal(1, Count("[ad] banner ca-app-pub-0000000000000000/IOS_BANNER_AD_UNIT_ID SmartBanner loaded at Bottom"));
        Run("scene MainMenu");
        Assert.Equal(1, Count("[ad] banner ca-app-pub-0000000000000000/IOS_BANNER_AD_UNIT_ID destroyed"));
    }
}
