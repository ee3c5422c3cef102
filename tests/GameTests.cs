/*
 * Plays the game end to end through Program.Start and Program.Run, which take text commands
 * (click, drag, ctrl-drag, middle-drag, scroll, touch, leave, wait, login) and return the screen
 * as text that the tests match. The game keeps its scores and sound flags in statics that outlive
 * a start, so the helpers reset them before each new start. Small helpers find objects by path,
 * read the cut count and progress bar, and list the halves that cuts leave behind. Each test then
 * follows one behaviour from the menus through cutting, joints, camera, level finish, portal
 * submission and scripted bodies.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// What the game does, through the example's scenes and commands, as the program runs them.
public class GameTests
{
    // Starts the program anew and opens the level select (0) or a level.
    static string Open(int level)
    {
        // Refilled because the statics keep earlier tests' values; the 400 per slot is the
        // starting score the HUD shows as "Score 400".
        ScoreManager.SCORE = Enumerable.Repeat(-1, 20).ToArray();
        ScoreManager.REMAINING_SCORE = Enumerable.Repeat(400, 20).ToArray();
        ScoreManager.TOTAL_SCORE = 0;
        SoundManager.bSFX = SoundManager.bMusic = true;
        // Only the last screen is returned: the level select for 0, else the level's first screen.
        string screen = Program.Start();
        screen = Program.Run("click Start");
        return level == 0 ? screen : Program.Run("click Level " + level);
    }

    static GameObject Find(string name) => GameObject.Find(name);
    static ProgressBar Bar => Find("ProgressBar").GetComponent<ProgressBar>();
    static int Cuts => Find("Managers").GetComponent<GameManager>().remainingCuts;
    /// <summary>
    /// Halves are found by the name a cut leaves on them.
    /// </summary>
    static GameObject[] Halves() => Host.objects.Where(o => o.name == "New Game Object").ToArray();
    /// <summary>
    /// A snapshot of every object and whether it is active; two equal snapshots mean a stroke
    /// created, removed and hid nothing.
    /// </summary>
    static string World() => string.Join(", ", Host.objects.Select(o => o.name + (o.active ? "" : " (inactive)")));

    [Fact]
    public void MainMenuBringsInTheSoundSceneAndOpensTheLevelSelect()
    {
        // Sets the statics itself rather than calling Open, which would go past the main menu.
        ScoreManager.TOTAL_SCORE = 0;
        SoundManager.bSFX = SoundManager.bMusic = true;
        string menu = Program.Start();
        Assert.StartsWith("scene 0", menu);
        Assert.True(Find("SoundManager") != null);
        Assert.Contains("controls: Start | SFX: on | Music: on", menu);
        // The two screens are joined, so the all-off controls line comes from the second click;
        // each click flips one flag.
        Assert.Contains("controls: Start | SFX: off | Music: off", Program.Run("click SFX") + Program.Run("click Music"));
        Assert.False(SoundManager.bSFX || SoundManager.bMusic);
        Assert.StartsWith("scene 1", Program.Run("click Start"));
    }

    [Fact]
    public void LevelSelectHasAButtonForEachLevelScene()
    {
        string select = Open(0);
        Assert.Contains("controls: Level 1 | Level 2\n", select);
        // With only two level buttons on screen, clicking a third gets the host's not-on-screen
        // reply.
        Assert.StartsWith("\"Level 3\" is not on screen", Program.Run("click Level 3"));
        string level = Program.Run("click Level 2");
        // Level n loads scene n + 2, so Level 2 is scene 4 and Level 1 is scene 3.
        Assert.StartsWith("scene 4", level);
        Assert.Contains("text: LEVEL 2 -------------", level);
    }

    [Fact]
    public void HudShowsTheLevelAndTheScoreDrainsOnePointEvery31StepsDownToZero()
    {
        Assert.Contains("text: Cuts 3\ntext: Score 400\ntext: Total Score 0\ntext: LEVEL 1 -------------\n", Open(1));
        int StepsToDrop()
        {
            int score = ScoreManager.REMAINING_SCORE[0], steps = 0;
            // Counts single-step waits until slot 0's score changes.
            for (; ScoreManager.REMAINING_SCORE[0] == score; steps++) Program.Run("wait 1");
            return steps;
        }
        // The first drop comes at an unknown point in the period, so only the second count
        // measures a whole period.
        StepsToDrop();
        Assert.Equal(31, StepsToDrop());
        // After two drops the score is 398, and one further step does not lower it.
        Assert.Contains("text: Score 398\n", Program.Run("wait 1"));
        ScoreManager.REMAINING_SCORE[0] = 1;
        // From 1, the 62 steps span two periods: one drop to 0, then none below it.
        Assert.Contains("text: Score 0\n", Program.Run("wait 62"));
        Assert.Equal(0, ScoreManager.REMAINING_SCORE[0]);
    }

    [Fact]
    public void LevelButtonsHideTheProgressBarAndLoadTheirScene()
    {
        // Each button starts from a fresh level 1 with the bar shown by touching a platform.
        foreach (var (button, scene) in new[] { ("Menu", 0), ("Levels", 1), ("Reset", 3) })
        {
            Open(1);
            // A cut is spent first, so the checks after the loop show that Reset, run last,
            // restored three cuts, the block and no halves.
            Program.Run("drag 100 404 300 404");
            Program.Run("touch Platform");
            Assert.True(Bar.bShow);
            string screen = Program.Run("click " + button);
            Assert.StartsWith("scene " + scene, screen);
            Assert.False(Bar.bShow);
        }
        Assert.Equal(3, Cuts);
        Assert.True(Find("Block") != null);
        Assert.Empty(Halves());
    }

    [Fact]
    public void SoundPlaysMusicOnTheChildAndFollowsTheToggles()
    {
        Open(1);
        // Music plays on the child Background; effects play on SoundManager itself.
        AudioSource music = Find("SoundManager/Background").audio, effects = Find("SoundManager").audio;
        Assert.True(music.isPlaying && music.loop);
        Assert.Equal("Background", music.clip.name);
        Program.Run("click SFX");
        Assert.Equal((0f, 1f), (effects.volume, music.volume));
        Program.Run("click Music");
        Program.Run("click SFX");
        // SFX off mutes only effects; Music off then SFX on gives effects 1 and music 0.
        Assert.Equal((1f, 0f), (effects.volume, music.volume));

        // Loading scene 2 again additively must leave one SoundManager and not stop the music.
        Application.LoadLevelAdditive(2);
        Program.Run("wait 2");
        Assert.Single(Host.objects, o => o.name == "SoundManager");
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void PersistentObjectsSurviveLoadsAndTheTextShowsFromScene2()
    {
        // The first two screens show no text; the level scene is the first that does.
        Assert.DoesNotContain("text:", Program.Start());
        GameObject credits = Find("Credits"), settings = Find("Settings");
        Assert.DoesNotContain("text:", Program.Run("click Start"));
        Assert.Contains("text: Slice the blocks", Program.Run("click Level 1"));
        // The same objects, by reference, after two scene loads.
        Assert.True(Find("Credits") == credits && Find("Settings") == settings);
    }

    [Fact]
    public void AStrokeAcrossABlockReplacesItWithTwoHalvesOnEitherSide()
    {
        Open(1);
        GameObject block = Find("Block");
        // Built before the drag through the test helper that mirrors how the game makes a stroke's
        // plane.
        Plane plane = CutMeshTests.Stroke(Camera.main, 100, 404, 300, 404);
        Assert.Contains("text: Cuts 2\n", Program.Run("drag 100 404 300 404"));
        Assert.True(block == null);
        Assert.Equal("Cut", Find("SoundManager").audio.clip.name);
        float[][] sides = Halves().Select(h => h.GetComponent<MeshFilter>().mesh.vertices
            .Select(v => CutMeshTests.Side(plane, v)).ToArray()).ToArray();
        Assert.Equal(2, sides.Length);
        Assert.All(Halves(), h => Assert.Equal("CutMe", h.tag));
        // The first half found must lie on the plane's positive side and the second on its
        // negative side.
        Assert.True(sides[0].All(d => d > -1e-4f) && sides[1].All(d => d < 1e-4f));
    }

    [Fact]
    public void OneStrokeCutsEveryKindItCrossesForOneCut()
    {
        Open(1);
        GameObject beam = Find("Beam"), rope = Find("Rope");
        // A stroke over the whole width spends one cut yet leaves four halves, with the beam
        // deactivated and the rope destroyed.
        Assert.Contains("text: Cuts 2\n", Program.Run("drag 100 404 700 404"));
        Assert.True(beam != null && !beam.active);
        Assert.True(rope == null);
        Assert.Equal(4, Halves().Length);
    }

    [Fact]
    public void StrokesThatCrossNothingWholeOrHoldControlOrHaveNoCutLeftChangeNothing()
    {
        Open(2);
        string world = World();
        // A zero-length stroke, two Control drags, a stroke below the blocks and one ending inside
        // a block must each leave the world and the single cut unchanged.
        foreach (string stroke in new[] { "drag 190 404 190 404", "ctrl-drag 100 404 300 404", "ctrl-drag 300 404 100 404", "drag 100 100 300 100", "drag 190 404 300 404" })
        {
            Program.Run(stroke);
            Assert.Equal((world, 1), (World(), Cuts));
        }
        // This cut spends the last one, so the next stroke across a block changes nothing.
        Program.Run("drag 560 404 660 404");
        world = World();
        Program.Run("drag 100 404 300 404");
        Assert.Equal((world, 0), (World(), Cuts));
    }

    [Fact]
    public void JointsMoveToTheHalvesNearestThem()
    {
        Open(1);
        GameObject weight = Find("Weight");
        Program.Run("drag 100 404 300 404");
        Program.Run("drag 400 440 400 370");
        // Halves are told apart by centre of mass; Single makes each condition match exactly one
        // half.
        GameObject Half(Func<Vector3, bool> where) => Halves().Single(h => where(h.rigidbody.centerOfMass));
        GameObject top = Half(c => c.x < -3 && c.y > 2), bottom = Half(c => c.x < -3 && c.y < 2);
        GameObject left = Half(c => c.x < 0 && c.x > -2), right = Half(c => c.x > 0);
        Assert.True(top.GetComponent<FixedJoint>().connectedBody == Find("Ceiling").rigidbody);
        Assert.Empty(bottom.GetComponents<Joint>());
        HingeJoint hinge = left.GetComponent<HingeJoint>();
        Assert.Equal((new Vector3(-1.2f, 2, 0), new Vector3(0, 0, 1)), (hinge.anchor, hinge.axis));
        Assert.Empty(right.GetComponents<Joint>());
        Assert.True(weight.GetComponent<FixedJoint>().connectedBody == right.rigidbody);
        Assert.True(right.GetComponent<ConnectList2>().rbs[0] == weight.rigidbody);
    }

    [Fact]
    public void ControlDragOrbitsMiddleDragPansAndScrollZooms()
    {
        Open(1);
        Transform camera = Camera.main.transform, center = Find("SceneCenter").transform;
        // A 100-pixel Control drag is expected to turn the camera 20 degrees about y around the
        // centre, from (0, 0, -10).
        Vector3 orbit = Quaternion.Euler(0, 20, 0) * new Vector3(0, 0, -10);
        // A click without a drag ends its stroke, so the Control drag after it turns the view.
        Program.Run("drag 400 300 400 300");
        Program.Run("ctrl-drag 400 300 500 300");
        // The step lets the turn take effect before the position is read.
        Program.Run("wait 1");
        Assert.Equal(orbit, camera.position);
        Program.Run("middle-drag 400 300 452 300");
        Assert.True(center.position.sqrMagnitude > 0.9f);
        // Panning moves the centre and the camera keeps its offset from it.
        Assert.Equal(orbit + center.position, camera.position);
        Program.Run("scroll 1");
        // One scroll step takes the distance from 10 to 10.5.
        Assert.Equal(10.5f, Mathf.Sqrt((camera.position - center.position).sqrMagnitude), 4);
    }

    [Fact]
    public void TouchingAPlatformFinishesTheLevelAndRecordsItsScoreOnce()
    {
        Open(1);
        Program.Run("touch Platform");
        Assert.Equal("StartCounting", Find("SoundManager").audio.clip.name);
        // Still level 1 after 198 steps; two more finish it, so the score read here is the one
        // recorded.
        Assert.StartsWith("scene 3", Program.Run("wait 198"));
        int remaining = ScoreManager.REMAINING_SCORE[0];
        Assert.StartsWith("scene 4", Program.Run("wait 2"));
        Assert.Equal((remaining, 0, remaining), (ScoreManager.SCORE[0], ScoreManager.REMAINING_SCORE[0], ScoreManager.TOTAL_SCORE));

        Program.Run("click Levels");
        Program.Run("click Level 1");
        // Replaying level 1 and finishing on Platform2 must not overwrite its recorded score.
        Program.Run("touch Platform2");
        Program.Run("wait 200");
        Assert.Equal(remaining, ScoreManager.SCORE[0]);
        Program.Run("touch Platform");
        // Finishing level 2 returns to scene 0, and the total adds both levels' scores.
        Assert.StartsWith("scene 0", Program.Run("wait 200"));
        Assert.Equal(remaining + ScoreManager.SCORE[1], ScoreManager.TOTAL_SCORE);
    }

    [Fact]
    public void LeavingEveryPlatformHidesTheBarAndStartsTheCountOver()
    {
        Open(1);
        AudioSource effects = Find("SoundManager").audio;
        Program.Run("touch Platform");
        Program.Run("wait 99");
        // After 99 counting steps the bar stands at half.
        Assert.Equal(0.5f, Bar.value, 3);
        // Cleared so the check below shows a second platform plays no sound while counting.
        effects.clip = null;
        Program.Run("touch Platform2");
        Program.Run("leave Platform");
        Assert.True(Bar.bShow && Bar.value > 0.5f);
        Assert.Null(effects.clip);
        Program.Run("leave Platform2");
        Assert.False(Bar.bShow);
        // Leaving every platform resets the bar to 0; touching again plays the sound and 150 steps
        // are not enough to finish.
        Assert.Equal(0, Bar.value);
        Program.Run("touch Platform");
        Assert.Equal("StartCounting", effects.clip.name);
        Assert.StartsWith("scene 3", Program.Run("wait 150"));
    }

    [Fact]
    public void ThePortalGetsTheTotalOnlyOnceSignedIn()
    {
        var page = new StringWriter();
        TextWriter console = Console.Out;
        // Page calls are written to the console, so it is captured here and restored in finally.
        Console.SetOut(page);
        try
        {
            Open(1);
            Assert.Contains("kongregateUnitySupport.initAPI('KongregateAPI', 'OnKongregateAPILoaded');", page.ToString());
            KongregateAPI api = Find("KongregateAPI").GetComponent<KongregateAPI>();
            Program.Run("touch Platform");
            Program.Run("wait 200");
            Assert.DoesNotContain("ExternalCall", page.ToString());
            // Before login nothing is sent and Submit reports false.
            Assert.False(api.Submit("Total Score", 1));
            // The login command carries id, name and token separated by bars.
            Program.Run("login 7|ann|token");
            Assert.Equal((7, "ann", "token"), (api.UserId, api.UserName, api.GameAuthToken));
            Program.Run("touch Platform");
            Program.Run("wait 200");
            Assert.Contains("ExternalCall kongregate.stats.submit(Total Score, " + ScoreManager.TOTAL_SCORE + ")", page.ToString());
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    [Fact]
    public void ProgressBarEasesByAHundredthAStepAndJumpsOnSetValue()
    {
        Open(0);
        ProgressBar bar = Bar;
        bar.SetNextValue(0.05f);
        Program.Run("wait 3");
        // Easing adds 0.01 a step: 3 steps give 0.03, and 5 more stop at the target 0.05.
        Assert.Equal(0.03f, bar.value, 4);
        Program.Run("wait 5");
        Assert.Equal(0.05f, bar.value, 4);
        bar.SetValue(0.8f);
        bar.SetNextValue(0.78f);
        bar.Show();
        // SetValue jumps to 0.8 and one step eases toward 0.78, giving 0.79; the foreground is
        // 0.79 x 200 = 158 wide inside a background 5 pixels larger on each side.
        Assert.Contains("progress 0.79: Foreground (300, 25, 158 x 20), Background (295, 20, 210 x 30)\n", Program.Run("wait 1"));
        Program.Run("click Level 1");
        // The bar is the same object after a level loads.
        Assert.True(Bar == bar);
    }

    [Fact]
    public void ScriptedBodiesDropAfterFiveSecondsAndSpin()
    {
        Open(1);
        Rigidbody dropper = Find("Dropper").rigidbody;
        // Gravity is still off after 245 steps and on by 255.
        Program.Run("wait 245");
        Assert.False(dropper.useGravity);
        Program.Run("wait 10");
        Assert.True(dropper.useGravity);
        Vector3[] Torques() => new[] { "Spinner", "Spinner13", "Spinner14" }.Select(n => Find(n).rigidbody.torque).ToArray();
        Vector3[] before = Torques();
        Program.Run("wait 10");
        // Ten steps add -50 torque on z to one spinner and 5000 to each of the others.
        Assert.Equal(new[] { new Vector3(0, 0, -50), new Vector3(0, 0, 5000), new Vector3(0, 0, 5000) }, Torques().Zip(before, (a, b) => a - b));
    }
}
