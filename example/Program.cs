// The start: plays Unity's part. It builds the scenes' objects as the scene files would, sends
// Awake and Start, then reads one user action a line from standard input, each followed by a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SVGImporter;

/// <summary>
/// Keeps the whole run in static state: scene is refilled by each Start, and Do acts only on
/// objects registered there, so names in input lines must be ones passed to Add.
/// </summary>
public static class Host
{
    /// <summary>
    /// The scene's objects by name; prefabs are not in it.
    /// </summary>
    public static Dictionary<string, GameObject> scene = new Dictionary<string, GameObject>();

    /// <summary>
    /// Console.ReadLine returns null only when input ends, so an empty line still goes to Do, where
    /// it is reported as unreadable and still costs a frame.
    /// </summary>
    static void Main()
    {
        Start();
        string line;
        while ((line = Console.ReadLine()) != null)
            Do(line);
    }

    /// <summary>
    /// Public so that tests can begin again in one process; each call builds every object anew, so
    /// state held in the old components is not carried over.
    /// </summary>
    public static void Start()
    {
        // Build wires every reference before any component runs, and Awake reaches all registered
        // objects before any gets Start, so Start code can use what another object's Awake set up.
        Build();
        Send("Awake");
        Send("Start");
    }

    /// <summary>
    /// requireReceiver is false, so registered objects with no such method, such as StageParent,
    /// are passed over instead of throwing. Objects made with Make alone, such as the palette
    /// buttons, CandyChecker and the templates, get no message.
    /// </summary>
    static void Send(string message)
    {
        foreach (GameObject g in scene.Values)
            g.SendMessage(message, null, false);
    }

    /// <summary>
    /// Leaves the object out of scene; with a parent it is added last among that parent's children,
    /// which fixes the child order that tests read.
    /// </summary>
    static GameObject Make(string name, GameObject parent)
    {
        GameObject g = new GameObject(name);
        if (parent != null)
            g.transform.parent = parent.transform;
        return g;
    }

    static GameObject Add(string name, GameObject parent = null)
    {
        // Registers the object under its name, replacing an earlier one of the same name, and
        // returns it through the assignment.
        return scene[name] = Make(name, parent);
    }

    static GameObject Drawn(GameObject g)
    {
        // The art is named after the object, and Describe and the tests tell what is drawn by that
        // name alone.
        g.AddComponent<SVGRenderer>().vectorGraphics = new SVGAsset(g.name);
        return g;
    }

    static void Build()
    {
        // Start may run several times, so the old names are dropped before the new objects take
        // them.
        scene.Clear();
        GameObject sound = Add("SoundController");
        SoundController SC = sound.AddComponent<SoundController>();
        SC.BGM = Add("BGM", sound).AddComponent<AudioSource>();
        SC.gameClear = Add("GameClear", sound).AddComponent<AudioSource>();
        SC.gameOver = Add("GameOver", sound).AddComponent<AudioSource>();
        SC.button = Add("Button", sound).AddComponent<AudioSource>();
        SettingController setting = Add("SettingController").AddComponent<SettingController>();
        setting.SC = SC;
        // The handler ignores the new value and calls SC's toggle, so each change of isOn flips
        // the sound switch once.
        setting.BGM = AddToggle("BGMToggle", on => SC.ToggleBGM());
        setting.SE = AddToggle("SEToggle", on => SC.ToggleSE());

        StageEditorController editor = Add("Editor").AddComponent<StageEditorController>();
        editor.stageParent = Add("StageParent");
        // Made before any cell, so Grid is child 0 of StageParent; the tests expect it there,
        // followed by 100 cells, 101 children in all.
        Make("Grid", editor.stageParent).tag = "Grid";
        // The cell template is neither registered nor parented, so it gets no messages and stays
        // out of the tree; its RectTransform replaces the plain Transform.
        editor.emptyPanel = new GameObject("Cell");
        editor.emptyPanel.AddComponent<RectTransform>();
        editor.emptyPanel.AddComponent<SVGImage>();
        editor.emptyPanel.AddComponent<StageChipInfo>();
        GameObject palette = Add("Palette");
        // Row 0 holds the nine panel buttons and row 1 the five candy buttons; the type passed to
        // Buttons equals the row.
        editor.stageChipBtns = new[] { Buttons(palette, 0, 9), Buttons(palette, 1, 5) };
        editor.panelImages = Enumerable.Range(0, 9).Select(k => new SVGAsset("panel" + k)).ToList();
        editor.candyImages = Enumerable.Range(0, 5).Select(k => new SVGAsset("candy" + k)).ToList();
        editor.stageIndexInput = AddInput("StageIndexInput", text => editor.SetStageIndex());
        editor.stageIndexToLoadInput = AddInput("StageIndexToLoadInput", null);
        for (int i = 0; i < 3; ++i)
        {
            // Copied on each pass because a for loop has one shared variable: capturing i would
            // give every handler 3, its value after the loop.
            int slot = i;
            editor.starTimeInput[i] = AddInput("StarTime" + i, text => editor.ChangeStarTime(slot));
        }

        ProjectController PC = Add("ProjectController").AddComponent<ProjectController>();
        PC.UIC = Add("UIController").AddComponent<UIController>();
        // Index 0 and 1 are the two colour themes, picked by colorThemeIndex in SetTheme, so that
        // index must be 0 or 1; with 1, color1 is blue (0, 0, 1), color2 cyan and sand grey.
        PC.color1 = new[] { new Color(1, 0, 0), new Color(0, 0, 1) };
        PC.color2 = new[] { new Color(1, 1, 0), new Color(0, 1, 1) };
        PC.color_sand = new[] { new Color(1, 0.8f, 0.5f), new Color(0.5f, 0.5f, 0.5f) };
        GameController GC = Add("GameController").AddComponent<GameController>();
        StageGenerator generator = AddGenerator("StageGenerator", "Can", "CandyHolder", PC, GC);
        StageSelectController select = Add("StageSelectController").AddComponent<StageSelectController>();
        select.GC = GC;
        select.stageGenerator = generator;
        // Icon k carries index k; the tests expect icon k to play the stage saved as StageData_ k
        // - 1, so StageIcon1 plays stage 0.
        for (int k = 1; k <= 3; ++k)
        {
            StageIconInfo icon = Add("StageIcon" + k).AddComponent<StageIconInfo>();
            icon.index = k;
            icon.stageSelectController = select;
        }
        StageGenerator sample = AddGenerator("SampleGenerator", "SampleCan", "SampleCandyHolder", PC, GC);
        sample.isSample = true;
    }

    static Toggle AddToggle(string name, Action<bool> onValueChanged)
    {
        Toggle toggle = Add(name).AddComponent<Toggle>();
        // Set while onValueChanged is still null: isOn starts false, so this is a change, and an
        // attached handler would run during building.
        toggle.isOn = true;
        toggle.onValueChanged = onValueChanged;
        return toggle;
    }

    static InputField AddInput(string name, Action<string> onEndEdit)
    {
        InputField input = Add(name).AddComponent<InputField>();
        input.onEndEdit = onEndEdit;
        return input;
    }

    static GameObject2 Buttons(GameObject palette, int type, int count)
    {
        GameObject2 buttons = new GameObject2 { obj = new GameObject[count] };
        for (int k = 0; k < count; ++k)
        {
            buttons.obj[k] = Make((type == 0 ? "PanelButton" : "CandyButton") + k, palette);
            // The RectTransform takes over the Transform's parent but moves to the end of
            // palette's children; each button is finished before the next, so the order stays by
            // index.
            buttons.obj[k].AddComponent<RectTransform>();
            StageChipBtnInfo info = buttons.obj[k].AddComponent<StageChipBtnInfo>();
            info.type = type;
            info.index = k;
        }
        return buttons;
    }

    static StageGenerator AddGenerator(string name, string can, string candyHolder, ProjectController PC, GameController GC)
    {
        StageGenerator generator = Add(name).AddComponent<StageGenerator>();
        generator.PC = PC;
        generator.GC = GC;
        generator.can = Add(can);
        // Made right after the can, so CandyChecker is the can's first child; the tests expect it
        // still first after a stage is generated twice.
        Make("CandyChecker", generator.can).tag = "CandyChecker";
        generator.candyHolder = Add(candyHolder);
        generator.defaultCandy = Drawn(new GameObject("Candy"));
        generator.defaultCandy.AddComponent<CandyController>();
        // The candy template is drawn but unregistered; both colliders start disabled, and the
        // tests expect candies 2 and 3 to get an enabled circle, candy 4 a box.
        generator.defaultCandy.AddComponent<CircleCollider2D>().enabled = false;
        generator.defaultCandy.AddComponent<BoxCollider2D>().enabled = false;
        for (int theme = 0; theme < 2; ++theme)
            generator.candyImage.Add(new candyThemeUnit { candies = Enumerable.Range(0, 5).Select(k => new SVGAsset("theme" + theme + "candy" + k)).ToList() });
        // A null at 0 keeps list positions equal to chip indices, so stageChips[k] is the chip for
        // index k from 1 to 8.
        generator.stageChips.Add(null);
        for (int k = 1; k < 9; ++k)
            generator.stageChips.Add(Chip(k));
        return generator;
    }

    /// <summary>
    /// 2 is an arrow and 3 sand; from 5 on, odd indices are switches and even ones doors, so that
    /// each switch shares its group with the door after it. The rest are plain chips.
    /// </summary>
    static GameObject Chip(int index)
    {
        // Traced: 2 gives arrow, 3 sand, 1 and 4 wall (below 5), 5 and 7 switch (odd), 6 and 8
        // door; the name adds the index, as in door6.
        string type = index == 2 ? "arrow" : index == 3 ? "sand" : index < 5 ? "wall" : index % 2 == 1 ? "switch" : "door";
        GameObject chip = new GameObject(type + index);
        chip.AddComponent<WallInfo>().type = type;
        if (type == "switch")
        {
            // A switch root has no renderer or collider: its drawn part is the obj child and its
            // SwitchChip sits on the col child.
            SwitchChipParent parent = chip.AddComponent<SwitchChipParent>();
            parent.obj = Drawn(Make("switch", chip));
            parent.col = Make("col", chip);
            parent.col.AddComponent<SwitchChip>();
        }
        else if (type == "sand")
        {
            Drawn(Make("sand", chip));
            Drawn(Make("sandEdge", chip));
        }
        else
        {
            // Walls, doors and arrows draw the root itself and give it a collider; an arrow also
            // gets a drawn arrow child.
            Drawn(chip).AddComponent<SVGCollider2D>();
            if (type == "arrow")
                chip.AddComponent<ArrowChipController>().arrow = Drawn(Make("arrow", chip));
        }
        return chip;
    }

    /// <summary>
    /// Carries out one user action, then runs a frame.
    /// </summary>
    public static void Do(string line)
    {
        // RemoveEmptyEntries drops the empty words that repeated spaces would leave; an empty line
        // gives no words, so word[0] throws and the catch reports it.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (word[0])
            {
                case "click":
                    // A fourth word is parsed and passed as the one argument, as in click Editor
                    // SelectStageChip 3; without it the method gets none, as in click StageIcon2
                    // OnClick. An unknown method throws MissingMethodException.
                    scene[word[1]].SendMessage(word[2], word.Length > 3 ? int.Parse(word[3]) : null);
                    break;
                case "type":
                    InputField input = scene[word[1]].GetComponent<InputField>();
                    input.text = string.Join(" ", word.Skip(2));
                    // Calling the handler after setting the text acts as the end of an edit; a
                    // field with no handler only takes the text.
                    input.onEndEdit?.Invoke(input.text);
                    break;
                case "toggle":
                    Toggle toggle = scene[word[1]].GetComponent<Toggle>();
                    // Always a change, so the Toggle setter calls onValueChanged each time.
                    toggle.isOn = !toggle.isOn;
                    break;
                case "press":
                case "release":
                    Input.primaryButtonHeld = word[0] == "press";
                    break;
                case "move":
                    // Acts as the pointer entering cell (i, j): each child of StageParent whose
                    // StageChipInfo matches gets ChangeStageData, and Grid, having none, is
                    // skipped; the tests expect a change only while pressed.
                    int i = int.Parse(word[1]), j = int.Parse(word[2]);
                    foreach (Transform cell in scene["StageParent"].transform)
                    {
                        StageChipInfo info = cell.GetComponent<StageChipInfo>();
                        if (info != null && info.i == i && info.j == j)
                            info.ChangeStageData();
                    }
                    break;
                case "set":
                    // Takes the first component with a public field of that name, and none throws
                    // InvalidOperationException; the value is parsed as int, as in set
                    // ProjectController colorThemeIndex 1.
                    Component target = scene[word[1]].GetComponents<Component>().First(c => c.GetType().GetField(word[2]) != null);
                    target.GetType().GetField(word[2]).SetValue(target, int.Parse(word[3]));
                    break;
                case "show":
                    Show(scene[word[1]]);
                    break;
                default:
                    throw new FormatException("no such action");
            }
        }
        catch (Exception e)
        {
            // Exceptions from methods called through reflection come wrapped in
            // TargetInvocationException, so the inner one gives the cause; effects before the
            // failure stay.
            Console.WriteLine("can't read \"" + line + "\": " + (e.InnerException ?? e).Message);
        }
        // Sent even after a failed action, so every input line is one frame.
        Send("Update");
    }

    static void Show(GameObject g)
    {
        GameController GC = g.GetComponent<GameController>();
        // Door groups print only for an object with a GameController; without one the loop
        // condition fails at once.
        for (int k = 0; GC != null && k < GC.doors.Count; ++k)
            Console.WriteLine("door group " + k + ": " + string.Join(" ", GC.doors[k].Select(door => door.name)));
        Console.WriteLine(Describe(g.transform));
        foreach (Transform child in g.transform)
            Console.WriteLine("  " + Describe(child));
    }

    static string Describe(Transform t)
    {
        List<string> parts = new List<string> { t.gameObject.name };
        SVGRenderer renderer = t.GetComponent<SVGRenderer>();
        // An SVGImage's art is preferred over a renderer's; with neither, no art part is added.
        SVGAsset art = t.GetComponent<SVGImage>()?.vectorGraphics ?? renderer?.vectorGraphics;
        if (art != null)
            parts.Add("art " + art.name);
        parts.Add("at " + Format(t.localPosition) + " turned " + t.localRotation.eulerAngles.z);
        // UI objects show sizeDelta, others their scale, e.g. size (70, 70) or scale (1, 1).
        parts.Add(t is RectTransform rt ? "size " + Format(rt.sizeDelta) : "scale " + Format(t.localScale));
        if (renderer != null)
            parts.Add($"colour ({renderer.color.r:0.##}, {renderer.color.g:0.##}, {renderer.color.b:0.##})");
        // Only enabled colliders are named, so the candies' disabled one stays hidden.
        foreach (Behaviour b in t.gameObject.GetComponents<Behaviour>())
            if (b.enabled && (b is BoxCollider2D || b is CircleCollider2D))
                parts.Add(b.GetType().Name);
        InputField input = t.GetComponent<InputField>();
        if (input != null)
            parts.Add("text " + input.text);
        Toggle toggle = t.GetComponent<Toggle>();
        if (toggle != null)
            parts.Add("on " + toggle.isOn);
        AudioSource audio = t.GetComponent<AudioSource>();
        if (audio != null)
            parts.Add("volume " + audio.volume + (audio.isPlaying ? " playing" : ""));
        return string.Join(", ", parts);
    }

    static string Format(Vector3 v)
    {
        // Drops z and keeps at most two decimals, e.g. (-4.05, 3.15); a Vector2 comes here through
        // its conversion to Vector3.
        return $"({v.x:0.##}, {v.y:0.##})";
    }
}
