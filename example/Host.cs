// The start. Unity scenes are not written, so this console host does the engine's part: it builds
// each scene in code from the game's components, runs frames through the engine stand-in, feeds
// typed commands as taps and keys, and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using GoogleMobileAds.Api;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// One frame's length in seconds. The wait command converts seconds to frames at 60 per second.
    /// </summary>
    private const float FRAME = 1 / 60f;

    public static void Main(string[] args)
    {
        // Saved progress is opened before any scene is built, because scripts such as the music
        // controller read saved settings from PlayerPrefs in Awake.
        PlayerPrefs.Open("playerprefs.txt");
        // The first argument names the starting scene. Without one, the level select screen opens.
        Start(args.Length > 0 ? args[0] : clScenes.SELECT_LEVEL_SCENE);
        Console.WriteLine(Screen());
        // Reading stops at end of input or at a line that is quit, with surrounding spaces
        // allowed.
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            try
            {
                // A bad command is reported and the loop goes on. This covers an unknown word, a
                // failed parse, a missing word (an empty line fails at words[0]) and a controller
                // that is absent from the current scene.
                Command(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("? " + e.Message + " (commands: scene, wait, tap, level, page, button, escape, quit)");
            }
            Console.WriteLine(Screen());
        }
    }

    /// <summary>
    /// Registers the scene builders and loads the named scene.
    /// </summary>
    public static void Start(string scene)
    {
        // The main menu scene gets only the shared objects. Each builder must be registered before
        // the load runs, because the frame that carries out a load calls the builder for that
        // name.
        EngineHost.scenes[clScenes.MAIN_MENU_SCENE] = BuildShared;
        EngineHost.scenes[clScenes.SELECT_LEVEL_SCENE] = BuildSelectLevel;
        EngineHost.scenes[clScenes.GAME_SCENE] = BuildGame;
        // Going through Command makes the load request and runs the frames that build and start
        // the scene. An unregistered name reaches the default case and throws.
        Command("scene " + scene);
    }

    /// <summary>
    /// Runs one typed command, then one frame (two where the frame loaded a scene, so that it starts).
    /// </summary>
    public static void Command(string line)
    {
        // Runs of spaces count as one separator, so "tap  3 4" reads as tap 3 4.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each controller is null when its scene is not loaded. A command that needs the missing
        // one then throws NullReferenceException, which Main reports.
        clGameController game = Find<clGameController>();
        clSelectLevelController levels = Find<clSelectLevelController>();
        switch (words[0])
        {
            // A name missing from the table falls through to default and throws. The Step at the
            // end runs the frame that carries out the pending load.
            case "scene" when EngineHost.scenes.ContainsKey(words[1]):
                Application.LoadLevel(words[1]);
                break;
            case "wait":
                // With the final Step below, this gives seconds × 60 frames in all. For "wait 2",
                // the loop runs frames 1 to 119 and Step adds the 120th.
                for (int frame = 1; frame < float.Parse(words[1]) * 60; frame++)
                {
                    Step();
                }
                break;
            case "tap":
                // The cell's world position becomes a tap for the next frame. That tap reaches the
                // blob whose collider (radius 0.25, see FieldPrefab) holds the point.
                Vector2 cell = game.GetCellPosition(int.Parse(words[1]), int.Parse(words[2]));
                EngineHost.Tap(new Vector3(cell.x, cell.y, 0));
                break;
            case "level":
                // First throws when no live level item has that id. The handler receives the
                // item's dfPanel as the clicked control.
                clSelectLevelItem item = All<clSelectLevelItem>().First(i => i.levelId == int.Parse(words[1]));
                levels.OnSelectLevel(item.GetComponent<dfPanel>(), new dfMouseEventArgs());
                break;
            case "page":
                // Pages are numbered from 1 in commands and from 0 in the coverflow, so "page 2"
                // selects index 1. No range check is made here.
                levels.scroller.selectedIndex = int.Parse(words[1]) - 1;
                break;
            case "button":
                Button(words[1], game, levels);
                break;
            case "escape":
                // The key counts as held for the next frame only, because Frame clears held keys
                // at its end.
                EngineHost.Hold(KeyCode.Escape);
                break;
            default:
                throw new InvalidOperationException(line);
        }
        // Every command, including a plain key or button press, is followed by at least one frame
        // so that its effects show on the printed screen.
        Step();
    }

    private static void Button(string name, clGameController game, clSelectLevelController levels)
    {
        // The table is built on each call, so a null controller only fails when its handler runs.
        // Each handler gets a null sender. An unknown name throws KeyNotFoundException.
        var args = new dfMouseEventArgs();
        var handlers = new Dictionary<string, Action>
        {
            ["pause"] = () => game.OnPauseGame(null, args),
            ["replay"] = () => game.OnReplay(null, args),
            ["next"] = () => game.OnNextLevel(null, args),
            ["home"] = () => game.OnHome(null, args),
            ["levels"] = () => game.OnLevels(null, args),
            ["music"] = () => game.OnMusicClick(null, args),
            ["sound"] = () => game.OnSoundClick(null, args),
            ["tutorial"] = () => game.OnCloseTutorial(null, args),
            ["menu"] = () => levels.OnMainMenu(null, args),
        };
        handlers[name]();
    }

    private static void Step()
    {
        // Frame returns true when it has just built a new scene. The second frame sends Start to
        // that scene's scripts before the screen is printed.
        if (EngineHost.Frame(FRAME))
        {
            EngineHost.Frame(FRAME);
        }
    }

    public static IEnumerable<T> All<T>() where T : Component
    {
        // Only objects in the running scene count, since destroyed, inactive and prefab objects
        // are left out. Each object contributes only its first component of type T.
        return EngineHost.Objects.Select(obj => obj.GetComponent<T>()).Where(component => component != null);
    }

    public static T Find<T>() where T : Component
    {
        // Null when no live object carries a T.
        return All<T>().FirstOrDefault();
    }

    public static string Screen()
    {
        var screen = new StringBuilder("== " + Application.loadedLevelName + "\n");
        clSelectLevelController levels = Find<clSelectLevelController>();
        clGameController game = Find<clGameController>();
        if (levels != null)
        {
            // Page indicators in ZOrder; the first checked one gives the page shown. With none
            // checked, page is -1, no page panel matches, and only items without a parent would be
            // listed.
            List<dfCheckbox> indicators = All<dfCheckbox>().OrderBy(c => c.ZOrder).ToList();
            screen.AppendLine("pages " + string.Concat(indicators.Select(c => c.IsChecked ? "[x]" : "[ ]")));
            int page = indicators.FindIndex(c => c.IsChecked);
            dfPanel pagePanel = All<dfPanelFlowLayout>().Select(p => p.GetComponent<dfPanel>()).FirstOrDefault(p => p.ZOrder == page);
            var items = All<clSelectLevelItem>().Where(i => i.transform.parent == pagePanel?.transform).Select(i => i.GetComponent<dfPanel>());
            // Rows are grouped by layout y and ordered by x. With a page 5 wide and items 1 wide,
            // as BuildSelectLevel sets them, a laid-out row holds up to five levels.
            foreach (var row in items.GroupBy(p => p.RelativePosition.y).OrderBy(row => row.Key))
            {
                screen.AppendLine(string.Join(" ", row.OrderBy(p => p.RelativePosition.x).Select(p => LevelText(p.GetComponent<clSelectLevelItem>()))));
            }
        }
        if (game != null)
        {
            screen.AppendLine("level " + game.levelIdLabel.Text + "  jewels " + game.jewelsLabel.Text + "  stars " + StarsText(game.uiHeaderStars));
            // Only active panels are listed, always in this order.
            var panels = new[] { game.uiTutorialPanel, game.uiPausePanel, game.uiLossPanel, game.uiWinPanel }.Where(p => p.activeSelf);
            screen.AppendLine("panels:" + string.Concat(panels.Select(PanelText)));
            // A visible check icon is printed as the setting being off.
            screen.AppendLine("music " + (game.musicButton.checkIcon.activeSelf ? "off" : "on") + "  sound " + (game.soundButton.checkIcon.activeSelf ? "off" : "on"));
            // Reads the controller's private field by reflection. It is null before the level is
            // built, and then the loop below prints no rows.
            var field = (clFieldCell[][])typeof(clGameController).GetField("field", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
            screen.AppendLine("   0123456789");
            // Rows are printed from the highest index down, so row 0 is at the bottom. The column
            // header has digits for ten columns.
            for (int i = field == null ? -1 : field.Length - 1; i >= 0; i--)
            {
                screen.AppendLine($"{i,2} " + string.Concat(field[i].Select(CellText)));
            }
        }
        // Clones are counted too, since Instantiate names a copy "cloud(Clone)".
        screen.Append("clouds " + EngineHost.Objects.Count(obj => obj.name.StartsWith("cloud")));
        return screen.ToString();
    }

    private static string LevelText(clSelectLevelItem item)
    {
        // A hidden number label prints as blank. The locked background sprite adds "lock".
        string number = item.levelIdLabel.gameObject.activeSelf ? item.levelIdLabel.Text : "";
        string locked = item.GetComponent<dfPanel>().BackgroundSprite == "sl_level_bg_locked" ? "lock" : "";
        // The first active child among "0 stars" to "3 stars" gives the count. If "2 stars" is
        // active, index 2 prints as **-. If none is active and the level is locked, the result is
        // "[   lock]".
        int stars = Array.FindIndex(item.stars, star => star.activeSelf);
        return $"[{number,2} {(stars < 0 ? "" : new string('*', stars).PadRight(3, '-'))}{locked}]";
    }

    private static string StarsText(clStarsController stars)
    {
        // Counts the active star objects and pads to three, so two lit stars print as **-.
        return new string('*', stars.stars.Count(star => star.activeSelf)).PadRight(3, '-');
    }

    private static string PanelText(GameObject panel)
    {
        clStarsController stars = panel.GetComponent<clStarsController>();
        // The "stars ?" check uses Object's bool conversion, so a panel without a stars controller
        // adds nothing. A tween value above 0 is shown as a percentage, so 0.5 prints as 50%.
        return " " + panel.name + (stars ? " " + StarsText(stars) : "") + (panel.GetComponent<dfTweenFloat>().Value > 0 ? $" {panel.GetComponent<dfTweenFloat>().Value * 100:0}%" : "");
    }

    private static char CellText(clFieldCell cell)
    {
        if (cell == null)
        {
            return '.';
        }
        // Any type ordered after BLOB3 prints J when it is JEWEL and S otherwise. Types up to
        // BLOB3 index "rgby" by value, and a selected cell prints in upper case, so value 2 prints
        // as b, or B when selected.
        if (cell.type > clFieldCell.CellType.BLOB3)
        {
            return cell.type == clFieldCell.CellType.JEWEL ? 'J' : 'S';
        }
        char colour = "rgby"[(int)cell.type];
        return cell.selected ? char.ToUpper(colour) : colour;
    }

    private static void BuildShared()
    {
        // Built into every scene. The sounds, music and utils scripts keep their first instance
        // across loads, so on a later load the new copies destroy themselves in Awake.
        var analytics = new GameObject("analytics") { tag = clTags.GOOGLE_ANALYTICS };
        analytics.AddComponent<CGoogleAnalytics>();

        var sounds = new GameObject("sounds");
        sounds.AddComponent<AudioSource>();
        clSoundsController soundsController = sounds.AddComponent<clSoundsController>();
        soundsController.clickSound = new AudioClip { name = "click" };
        soundsController.catchSound = new AudioClip { name = "catch" };
        soundsController.winSound = new AudioClip { name = "win" };
        soundsController.loseSound = new AudioClip { name = "lose" };

        var music = new GameObject("music");
        music.AddComponent<AudioSource>().clip = new AudioClip { name = "music" };
        music.AddComponent<clBackgroundMusicController>();

        new GameObject("utils").AddComponent<clUtils>();

        var sky = new GameObject("sky");
        sky.transform.position = new Vector3(-5, 0, 0);
        clBackgroundCloudsSpawner spawner = sky.AddComponent<clBackgroundCloudsSpawner>();
        // Prefab objects stay out of the running scene; the spawner receives two of them.
        spawner.cloudsPrefabs = new[] { EngineHost.Prefab("cloud"), EngineHost.Prefab("cloud") };
        spawner.spawnMinY = 2;
        spawner.spawnMaxY = 5;

        new GameObject("banner").AddComponent<clAdmobController>().adPosition = AdPosition.Bottom;
    }

    private static void BuildSelectLevel()
    {
        BuildShared();
        // Page, level and indicator are kept out of the running scene and handed to the
        // controller.
        GameObject page = EngineHost.Prefab("page");
        page.AddComponent<dfPanel>().Width = 5;
        page.AddComponent<dfPanelFlowLayout>();

        GameObject level = EngineHost.Prefab("level");
        dfPanel levelPanel = level.AddComponent<dfPanel>();
        levelPanel.Width = levelPanel.Height = 1;
        levelPanel.BackgroundSprite = "sl_level_bg";
        clSelectLevelItem item = level.AddComponent<clSelectLevelItem>();
        // Child i is named "i stars" and sits at index i, which LevelText relies on when it turns
        // the first active index into a star count.
        item.stars = Enumerable.Range(0, 4).Select(stars => Child(level, stars + " stars")).ToArray();
        item.levelIdLabel = Child(level, "number").AddComponent<dfLabel>();

        GameObject indicator = EngineHost.Prefab("indicator");
        indicator.AddComponent<dfCheckbox>();

        // AddComponent runs Awake at once on this live object, before the fields below are set.
        // Start, in the next frame, sees them set.
        clSelectLevelController controller = new GameObject("select level").AddComponent<clSelectLevelController>();
        controller.scroller = new GameObject("coverflow").AddComponent<dfCoverflow>();
        controller.levelPagePref = page;
        controller.levelItemPref = level;
        controller.pageIndicatorPanel = new GameObject("indicators");
        controller.pageIndicatorItemPref = indicator;
    }

    private static void BuildGame()
    {
        BuildShared();
        // The tag is set before AddComponent, so the object can already be found by tag when the
        // controller's Awake runs.
        clGameController game = new GameObject("game") { tag = clTags.GAME_CONTROLLER }.AddComponent<clGameController>();
        game.blobsPrefabs = new[] { "red", "green", "blue", "yellow" }.Select(colour => FieldPrefab(colour + " blob", true)).ToArray();
        game.jewelsPrefabs = new[] { FieldPrefab("jewel", false) };
        game.starsPrefabs = new[] { FieldPrefab("star", false) };

        // Panels start inactive, so Screen lists none until the game activates them.
        game.uiTutorialPanel = Panel("tutorial");
        game.uiPausePanel = Panel("pause");
        game.uiLossPanel = Panel("loss");
        game.uiWinPanel = Panel("win");
        game.uiWinPanel.AddComponent<clStarsController>().stars = Stars(game.uiWinPanel);
        game.uiHeaderStars = new GameObject("header stars").AddComponent<clStarsController>();
        game.uiHeaderStars.stars = Stars(game.uiHeaderStars.gameObject);
        game.levelIdLabel = new GameObject("level").AddComponent<dfLabel>();
        game.jewelsLabel = new GameObject("jewels").AddComponent<dfLabel>();
        game.musicButton = Checkbox("music");
        game.soundButton = Checkbox("sound");
    }

    /// <summary>
    /// A blob, jewel or star; a blob also has its selected and dissolve effects.
    /// </summary>
    private static GameObject FieldPrefab(string name, bool blob)
    {
        GameObject prefab = EngineHost.Prefab(name);
        prefab.AddComponent<SpriteRenderer>();
        // This radius is how near a tap must land to the blob's position for it to hit.
        prefab.AddComponent<CircleCollider2D>().radius = 0.25f;
        prefab.AddComponent<Rigidbody2D>().isKinematic = true;
        prefab.AddComponent<clGameObjectMover>();
        clBlobController controller = prefab.AddComponent<clBlobController>();
        if (blob)
        {
            controller.selectedEffect = Effect(prefab, "selected");
            controller.dissolveEffect = Effect(prefab, "dissolve");
        }
        return prefab;
    }

    private static GameObject Effect(GameObject blob, string name)
    {
        GameObject effect = Child(blob, name);
        // Copy keeps activeSelf, so each cloned blob also starts with its effect switched off.
        effect.SetActive(false);
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<Renderer>();
        effect.AddComponent<clAbstractParticleController>();
        return effect;
    }

    private static GameObject Panel(string name)
    {
        var panel = new GameObject(name);
        // Deactivated before its components are added, so their Awake waits until the panel is
        // switched on.
        panel.SetActive(false);
        panel.AddComponent<dfPanel>();
        panel.AddComponent<dfTweenFloat>();
        return panel;
    }

    private static GameObject[] Stars(GameObject parent)
    {
        // Three children, all named "star".
        return Enumerable.Range(0, 3).Select(star => Child(parent, "star")).ToArray();
    }

    private static clCheckbox Checkbox(string name)
    {
        clCheckbox checkbox = new GameObject(name).AddComponent<clCheckbox>();
        // Screen reads this icon's activeSelf to print the setting.
        checkbox.checkIcon = Child(checkbox.gameObject, "icon");
        return checkbox;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        // Setting parent also adds the child to the parent's children, which Copy, Wake and Kill
        // all walk.
        child.transform.parent = parent.transform;
        return child;
    }
}
