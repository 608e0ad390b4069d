/*
 * Each test drives Host through the action lines a user would type, then checks the scene, the
 * saved files and the printed output. Tests run one at a time because Host.scene, Input, Console
 * and GAME_DATA_DIR are shared by the whole process. Restart copies the saved files into a new
 * folder, so what comes back after it must have been written to disk; PlayerPrefs re-reads its
 * file once the folder path changes.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example's scene as it delivers a user's actions; each test has its own data folder.
public class GameTests
{
    /// <summary>
    /// Collects everything printed, such as save messages and play lines, for a test to search.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xunit makes a new instance for each test, so every test gets its own folder and a released
    /// button, which Input would otherwise keep from the last test.
    /// </summary>
    public GameTests()
    {
        NewDataFolder();
        Input.primaryButtonHeld = false;
        Console.SetOut(output);
    }

    static string NewDataFolder()
    {
        string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        // Application.persistentDataPath reads this variable on every access, so saving and
        // loading move to the new folder at once.
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", folder);
        return folder;
    }

    /// <summary>
    /// Starts again as a new process would, with only the saved files of the data folder.
    /// </summary>
    static void Restart()
    {
        // Read before NewDataFolder changes the variable; afterwards it names the new folder.
        string saved = Application.persistentDataPath;
        string folder = NewDataFolder();
        foreach (string file in Directory.GetFiles(saved))
            File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        // Values kept only in memory, such as PlayerPrefs set but not saved, are left behind with
        // the old folder.
        Host.Start();
    }

    static void Do(params string[] actions)
    {
        foreach (string action in actions)
            Host.Do(action);
    }

    static T Get<T>(string name) => Host.scene[name].GetComponent<T>();

    static Transform[] Children(string name) => Host.scene[name].transform.Cast<Transform>().ToArray();

    /// <summary>
    /// Single also checks that the cell occurs exactly once; Grid fails the type pattern and is
    /// skipped.
    /// </summary>
    static Transform Cell(int i, int j) => Children("StageParent").Single(t => t.GetComponent<StageChipInfo>() is StageChipInfo c && c.i == i && c.j == j);

    static string Art(Transform t) => (t.GetComponent<SVGImage>()?.vectorGraphics ?? t.GetComponent<SVGRenderer>().vectorGraphics).name;

    static string[] StarTimes() => Enumerable.Range(0, 3).Select(i => Get<InputField>("StarTime" + i).text).ToArray();

    static float Turn(Component c) => c.transform.localRotation.eulerAngles.z;

    /// <summary>
    /// null is the fallback, so an index never saved gives null.
    /// </summary>
    static StageDataToSave Saved(int index) => SaveJson.Load<StageDataToSave>(null, "StageData_" + index);

    /// <summary>
    /// Saves a stage with panel chip chips[k], turned once, at cell (k, 0) and candy candies[k] at cell (k, 9).
    /// </summary>
    static void SaveStage(int index, int[] chips, int[] candies)
    {
        StageDataToSave data = new StageDataToSave();
        for (int k = 0; k < chips.Length; ++k)
        {
            // The flat index is row * 10 + column, as StartGame reads it, so chip k lands at cell
            // (k, 0), index 20 for k = 2; ang 1 is one quarter turn.
            data.chipIndex[k * 10] = chips[k];
            data.ang[k * 10] = 1;
        }
        for (int k = 0; k < candies.Length; ++k)
        {
            // type 1 marks a candy cell, with the candy in chipIndex; candy k lands at cell (k,
            // 9), index k * 10 + 9.
            data.type[k * 10 + 9] = 1;
            data.chipIndex[k * 10 + 9] = candies[k];
        }
        SaveJson.Save(data, "StageData_" + index);
    }

    [Fact]
    public void MusicPlaysFromTheStartAndItsVolumeFollowsTheSwitchEachFrame()
    {
        Host.Start();
        AudioSource bgm = Get<AudioSource>("BGM");
        Assert.True(bgm.isPlaying);
        Assert.Equal(1, bgm.volume);
        Get<SoundController>("SoundController").BGMswitch = false;
        // show is used only for its frame: the volume follows BGMswitch on Update, not on the
        // assignment.
        Do("show BGM");
        Assert.Equal(0, bgm.volume);
    }

    [Fact]
    public void MusicToggleIsSavedAndReadBackOnTheNextStart()
    {
        Host.Start();
        // The toggle starts on, so this turns music off through ToggleBGM.
        Do("toggle BGMToggle");
        Assert.Equal(0, Get<AudioSource>("BGM").volume);
        // The choice can only come back from the saved file, so it must have been saved when
        // toggled.
        Restart();
        Assert.False(Get<SoundController>("SoundController").BGMswitch_);
        Assert.Equal(0, Get<AudioSource>("BGM").volume);
    }

    [Fact]
    public void EffectsPlayOnlyWhileSwitchedOnAndTheChoiceIsSaved()
    {
        Host.Start();
        Do("toggle SEToggle", "click SoundController GameClear", "click SoundController GameOver", "click SoundController Button");
        Assert.False(Get<AudioSource>("GameClear").isPlaying);
        Assert.False(Get<AudioSource>("GameOver").isPlaying);
        Assert.False(Get<AudioSource>("Button").isPlaying);
        Restart();
        Assert.False(Get<SoundController>("SoundController").SEswitch_);
        // Turned on again after the restart, the same click now plays.
        Do("toggle SEToggle", "click SoundController Button");
        Assert.True(Get<AudioSource>("Button").isPlaying);
    }

    [Fact]
    public void SettingsShowTheSavedChoicesAndTheLiveSwitchesFollow()
    {
        // Written before Start into this test's folder, so Start reads music off (0) and effects
        // on (1).
        PlayerPrefs.SetInt("BGM", 0);
        PlayerPrefs.SetInt("SE", 1);
        PlayerPrefs.Save();
        Host.Start();
        SoundController SC = Get<SoundController>("SoundController");
        Assert.False(Get<Toggle>("BGMToggle").isOn);
        Assert.False(SC.BGMswitch);
        Assert.True(Get<Toggle>("SEToggle").isOn);
        Assert.True(SC.SEswitch);
    }

    [Fact]
    public void EditorShowsTheGridAndTheStarTimes()
    {
        Host.Start();
        Assert.Equal(101, Children("StageParent").Length);
        Assert.Equal("Grid", Children("StageParent")[0].gameObject.name);
        // The corners are 450 apart over nine steps, so neighbouring cells are 50 units apart.
        Assert.Equal((-225f, 225f), (Cell(0, 0).localPosition.x, Cell(0, 0).localPosition.y));
        Assert.Equal((225f, -225f), (Cell(9, 9).localPosition.x, Cell(9, 9).localPosition.y));
        Assert.Equal("panel0", Art(Cell(0, 0)));
        Assert.Equal(new[] { "30", "20", "10" }, StarTimes());
    }

    [Fact]
    public void PaintingChangesCellsOnlyWhileTheButtonIsHeld()
    {
        Host.Start();
        // Traced: move 4 5 comes before press and changes nothing; 4 6 gets panel 3; after
        // selectCandy 2, cell 4 7 gets candy 2 at size 70; after release, 4 8 stays panel 0.
        Do("click Editor SelectStageChip 3", "move 4 5", "press", "move 4 6", "click Editor selectCandy 2", "move 4 7", "release", "move 4 8");
        Assert.Equal("panel0", Art(Cell(4, 5)));
        Assert.Equal("panel3", Art(Cell(4, 6)));
        Assert.Equal("candy2", Art(Cell(4, 7)));
        Assert.Equal(70, ((RectTransform)Cell(4, 7)).sizeDelta.x);
        Assert.Equal("panel0", Art(Cell(4, 8)));
    }

    [Fact]
    public void TurningAChipShowsOnItsButtonAndPaintsTurned()
    {
        Host.Start();
        // One quarter turn shows as 90 degrees on the selected palette button and on the painted
        // cell.
        Do("click Editor SelectStageChip 4", "click Editor SetStageChipAngle 1", "press", "move 0 0");
        Assert.Equal(90, Turn(Get<StageEditorController>("Editor").stageChipBtns[0].obj[4].transform));
        Assert.Equal(90, Turn(Cell(0, 0)));
    }

    [Fact]
    public void QuarterTurnsWrapAndCandiesAndChipsZeroAndOneDoNotTurn()
    {
        Host.Start();
        GameObject2[] buttons = Get<StageEditorController>("Editor").stageChipBtns;
        // Three quarter turns give 270, and one more wraps to 0, not 360.
        Do("click Editor SelectStageChip 2", "click Editor SetStageChipAngle 3");
        Assert.Equal(270, Turn(buttons[0].obj[2].transform));
        Do("click Editor SetStageChipAngle 1");
        Assert.Equal(0, Turn(buttons[0].obj[2].transform));
        // Chips 0 and 1 and candy buttons stay at 0 however they are turned.
        Do("click Editor SelectStageChip 0", "click Editor SetStageChipAngle 1", "click Editor SelectStageChip 1", "click Editor SetStageChipAngle 1", "click Editor selectCandy 3", "click Editor SetStageChipAngle 1");
        Assert.Equal(0, Turn(buttons[0].obj[0].transform));
        Assert.Equal(0, Turn(buttons[0].obj[1].transform));
        Assert.Equal(0, Turn(buttons[1].obj[3].transform));
    }

    [Fact]
    public void AStarTimeIsSetAndSaved()
    {
        Host.Start();
        // 5 stays below 20, so it is kept; with no index typed the stage goes to index 0.
        Do("type StarTime2 5", "click Editor SaveStageData");
        Assert.Equal("5", Get<InputField>("StarTime2").text);
        Assert.Equal(new[] { 30, 20, 5 }, Saved(0).time);
    }

    [Fact]
    public void StarTimesOutOfOrderAreRejectedAndTheOldTextComesBack()
    {
        Host.Start();
        // Each value would break the strictly falling order: 20 in slot 0 equals slot 1, 30 in
        // slot 1 equals slot 0, and 25 in slot 2 is above slot 1's 20.
        Do("type StarTime0 20", "type StarTime1 30", "type StarTime2 25");
        Assert.Equal(new[] { "30", "20", "10" }, StarTimes());
        // 10 equals slot 2, so this is refused too and the field shows 20 again.
        Do("type StarTime1 10");
        Assert.Equal("20", Get<InputField>("StarTime1").text);
    }

    [Fact]
    public void SavingWritesTheStageUnderTheTypedIndexAndChecksIt()
    {
        Host.Start();
        // Cell (2, 3) is flat index 23; a sum of 3 shows no other chip was saved.
        Do("click Editor SelectStageChip 3", "press", "move 2 3", "type StageIndexInput 4", "click Editor SaveStageData");
        Assert.Contains("Save Successful", output.ToString());
        StageDataToSave saved = Saved(4);
        Assert.Equal(3, saved.chipIndex[23]);
        Assert.Equal(3, saved.chipIndex.Sum());
        Assert.NotEqual(0, saved.hash);
    }

    [Fact]
    public void TheHashChangesWithTheIndexAndAnUnsavedKeyLoadsTheGivenData()
    {
        Host.Start();
        // Same contents under two indices, so the hash must depend on the index.
        Do("type StageIndexInput 1", "click Editor SaveStageData", "type StageIndexInput 2", "click Editor SaveStageData");
        Assert.NotEqual(Saved(1).hash, Saved(2).hash);
        StageDataToSave given = new StageDataToSave();
        // Load hands back the very object given when no file exists.
        Assert.Same(given, SaveJson.Load(given, "StageData_3"));
    }

    [Fact]
    public void LoadingPutsASavedStageIntoTheEditor()
    {
        Host.Start();
        Do("click Editor SelectStageChip 6", "press", "move 5 5", "type StarTime2 5", "type StageIndexInput 2", "click Editor SaveStageData");
        // A fresh start in the same folder gives a blank editor, so the panel and star time can
        // only come from the load.
        Host.Start();
        Do("type StageIndexToLoadInput 2", "click Editor ReLoadStage");
        Assert.Equal(101, Children("StageParent").Length);
        Assert.Equal("panel6", Art(Cell(5, 5)));
        Assert.Equal("5", Get<InputField>("StarTime2").text);
    }

    [Fact]
    public void AStageIconPlaysItsSavedStageInTheThemeColours()
    {
        SaveStage(1, new[] { 1, 2, 3, 5, 6, 7, 8 }, new[] { 2 });
        Host.Start();
        // Clicked twice, yet the counts and children below are those of one stage.
        Do("set ProjectController colorThemeIndex 1", "click StageIcon2 OnClick", "click StageIcon2 OnClick");
        Transform[] can = Children("Can");
        UIController UIC = Get<UIController>("UIController");
        Assert.Equal((4, 1, 2), (UIC.color1_obj.Count, UIC.color2_obj.Count, UIC.color_sand_obj.Count));
        // Chip k of SaveStage lands in row k; switches 5 and 7 are each followed by their door.
        Assert.Equal(new[] { "CandyChecker", "wall1(Clone)", "arrow2(Clone)", "sand3(Clone)", "switch5(Clone)", "door6(Clone)", "switch7(Clone)", "door8(Clone)" }, can.Select(t => t.gameObject.name));
        Assert.Equal(-4.05, can[2].localPosition.x, 0.001);
        Assert.Equal(3.15, can[2].localPosition.y, 0.001);
        Assert.Equal(90, Turn(can[2]));
        // Theme 1 colours: color1 blue for the arrow chip, color2 cyan for its arrow, sand grey.
        Assert.Equal(new Color(0, 0, 1), can[2].GetComponent<SVGRenderer>().color);
        Assert.Equal(new Color(0, 1, 1), can[2].GetComponent<ArrowChipController>().arrow.GetComponent<SVGRenderer>().color);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f), can[3].Cast<Transform>().First().GetComponent<SVGRenderer>().color);
        Assert.Equal(new Color(0, 0, 1), can[4].GetComponent<SwitchChipParent>().obj.GetComponent<SVGRenderer>().color);
        GameController GC = Get<GameController>("GameController");
        // Switch 5 and door 6 form group 0, switch 7 and door 8 group 1; each group holds its one
        // door.
        Assert.Same(can[5].gameObject, GC.doors[0].Single());
        Assert.Same(can[7].gameObject, GC.doors[1].Single());
        Assert.Equal(0, can[4].GetComponent<SwitchChipParent>().col.GetComponent<SwitchChip>().type);
        Assert.Equal(1, can[6].GetComponent<SwitchChipParent>().col.GetComponent<SwitchChip>().type);
        Transform candy = Children("CandyHolder").Single();
        Assert.Same(GC, candy.GetComponent<CandyController>().GC);
        // candyThemeIndex is still 0, so candy 2 draws theme0candy2.
        Assert.Equal("theme0candy2", Art(candy));
    }

    [Fact]
    public void GeneratingAgainKeepsTheCandyCheckerAndCandiesTwoAndThreeAloneGetACircle()
    {
        SaveStage(0, new[] { 1 }, new[] { 2, 3, 4 });
        Host.Start();
        Do("click StageIcon1 OnClick", "click StageIcon1 OnClick");
        // Generated twice, yet the can holds CandyChecker and one wall: old chips and candies go
        // while CandyChecker stays.
        Assert.Equal(new[] { "CandyChecker", "wall1(Clone)" }, Children("Can").Select(t => t.gameObject.name));
        Transform[] candies = Children("CandyHolder");
        // Candies 2 and 3 get an enabled circle and candy 4 a box, each with the other collider
        // disabled.
        Assert.Equal(new[] { true, true, false }, candies.Select(c => c.GetComponent<CircleCollider2D>().enabled));
        Assert.Equal(new[] { false, false, true }, candies.Select(c => c.GetComponent<BoxCollider2D>().enabled));
    }

    [Fact]
    public void TheSampleShowsTheSavedFirstStageOnStart()
    {
        SaveStage(0, new[] { 4 }, new[] { 1 });
        Host.Start();
        // No click: the sample generator shows stage 0 during Start, and its candy gets no
        // GameController.
        Assert.Equal(new[] { "CandyChecker", "wall4(Clone)" }, Children("SampleCan").Select(t => t.gameObject.name));
        Assert.Null(Children("SampleCandyHolder").Single().GetComponent<CandyController>().GC);
    }

    [Fact]
    public void ChangingTheCandyThemeRedrawsTheCandies()
    {
        // No chips, and one candy 2 at cell (0, 9).
        SaveStage(0, new int[0], new[] { 2 });
        Host.Start();
        // Changing the theme on the live stage redraws the existing candy with theme 1's art.
        Do("click StageIcon1 OnClick", "set ProjectController candyThemeIndex 1", "click StageGenerator ChangeCandyTheme");
        Assert.Equal("theme1candy2", Art(Children("CandyHolder").Single()));
    }
}
