/*
 * Builds the game's objects under fixed names and hands them to the GUIScript and GameField fields
 * that the scripts use. Reset runs first, so repeated calls start from an empty scene. The data
 * path is set before the first frame, in which each active script gets Start and then Update.
 * Panels other than TopLayerGUI start inactive, so their children stay hidden until a script shows
 * them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

// The game's scene: the objects that the scripts look for, wired as their inspector fields.
public static class Scene
{
    /// <summary>
    /// The GUIScript on the canvas, which Program's click and add commands act on; it is set only
    /// by Start.
    /// </summary>
    public static GUIScript gui;

    // Loads the scene over the data folder and runs its first frame.
    public static void Start(string dataFolder)
    {
        PlayerLoop.Reset();
        Application.persistentDataPath = dataFolder;
        // The player drop-downs list these names in enum order, so option i is the i-th user name.
        string[] users = Enum.GetNames(typeof(GameData.Users));

        // The prefabs parent is inactive, so its children are hidden from GameObject.Find and
        // their scripts do not run. Copies made with Instantiate and no parent keep the child's
        // own active flag and so appear.
        Transform prefabs = Make("prefabs", null, false).transform;
        GameObject tile = Make("tile", prefabs);
        // createField sets the material texture on each copy's Renderer, so the tile needs one.
        tile.AddComponent<Renderer>();

        GameObject overview = Make("overviewCamera", null);
        overview.transform.position = new Vector3(1f, 8f, -4f);
        // The overview camera is both Camera.main and the GUI's overview camera, and GameField
        // lives on the same object.
        Camera.main = overview.AddComponent<Camera>();
        GameField gameField = overview.AddComponent<GameField>();
        gameField.tilePrefab = tile;
        gameField.figurePrefab = Make("figure", prefabs);
        Camera thirdPerson = Make<Camera>("thirdPersonCamera", null);
        thirdPerson.enabled = false;

        GameObject canvas = Make("canvas", null);
        gui = canvas.AddComponent<GUIScript>();
        gui.gameControl = Make<GameControl>("gameControl", null);
        // GameControl and GUIScript refer to each other, and both links are set before the first
        // frame.
        gui.gameControl.gUI = gui;
        gui.gameField = gameField;
        gui.camOverviewP = Camera.main;
        gui.thirdPersonP = thirdPerson;
        // alertText is held by no field, so it can be reached only by its name.
        Make<Text>("alertText", canvas.transform);

        gui.TopLayerGUI = Make("TopLayerGUI", canvas.transform);
        gui.playerSelect = Drop("playerSelect", gui.TopLayerGUI, users);

        Transform main = (gui.MainGameGUI = Make("MainGameGUI", canvas.transform, false)).transform;
        gui.gameText = Make<Text>("gameText", main);
        gui.nextButton = Make<Button>("nextButton", main);
        gui.nextButton.onClick.AddListener(gui.OnNextClick);
        gui.onFieldGui = Make("onFieldGui", main, false);
        Make<Text>("onFieldTitle", gui.onFieldGui.transform);
        Make<Text>("onFieldText", gui.onFieldGui.transform);
        gui.videoPlayer = Make<VideoPlayer>("diceVideo", main);
        gui.videoPlayer2 = Make<VideoPlayer>("diceVideoTable", null);
        // Clip i is named "dice" + (i + 1), so vids[0] is dice1 and vids[5] is dice6.
        for (int i = 0; i < 6; i++)
        {
            gui.vids[i] = new VideoClip { name = "dice" + (i + 1) };
        }

        gui.FieldCreationGUI = Make("FieldCreationGUI", canvas.transform, false);
        Transform panel = Make("fieldPanel", gui.FieldCreationGUI.transform).transform;
        // The order of children is fixed: indexes 0 and 1 are labels, fieldTitle is child 2, and
        // then fieldDifficulty 3, fieldImage 4, fieldDesc 5, fieldStatus 6 and fieldMoveFields 7.
        Make<Text>("label", panel);
        Make<Text>("label", panel);
        Make<InputField>("fieldTitle", panel);
        Make<InputField>("fieldDifficulty", panel);
        Make<InputField>("fieldImage", panel);
        Make<InputField>("fieldDesc", panel);
        Make<Text>("fieldStatus", panel);
        Make<InputField>("fieldMoveFields", panel);

        Transform boardGUI = (gui.BoardCreationGUI = Make("BoardCreationGUI", canvas.transform, false)).transform;
        gui.inputBoardName = Input("inputBoardName", boardGUI);
        gui.inputSIdeLength = Input("inputSIdeLength", boardGUI);
        gui.chooseFieldGUI = Make("chooseFieldGUI", boardGUI);
        gui.BoardFieldGUI = Make("BoardFieldGUI", boardGUI);
        gui.FieldItemPrefab = Item("FieldItemPrefab", prefabs, false);
        gui.FieldItemAddPrefab = Item("FieldItemAddPrefab", prefabs, true);

        gui.NewGameGUI = Make("NewGameGUI", canvas.transform, false);
        // Slot 0 picks the player count, slots 1 to 5 pick one user per player, and slot 6 picks
        // the board.
        gui.newGameDrops = new Dropdown[7];
        gui.newGameDrops[0] = Drop("numPlayers", gui.NewGameGUI, "1", "2", "3", "4", "5");
        for (int i = 1; i <= 5; i++)
        {
            gui.newGameDrops[i] = Drop("player" + (i - 1), gui.NewGameGUI, users);
            // The count drop-down starts at value 0, its option "1", so only player0 starts
            // active.
            gui.newGameDrops[i].gameObject.SetActive(i == 1);
        }
        // Boards are given no options here, so the list starts empty.
        gui.newGameDrops[6] = Drop("boards", gui.NewGameGUI);
        gui.seed = Make<Text>("seed", gui.NewGameGUI.transform);

        GameObject glass = Make<Consumer>("glass", null).gameObject;
        Make("glassBody", glass.transform);
        for (int i = 1; i <= 4; i++)
        {
            // Of the four portions, only portion1 starts active.
            Make("portion" + i, glass.transform, i == 1);
        }
        GameObject display = Make<Rotator>("display", null).gameObject;
        Make("item1", display.transform);
        Make("item2", display.transform);
        DiceRoll dice = Make<DiceRoll>("dice", null);
        // DiceRoll gets its Rigidbody through a field, with fixed force and torque vectors.
        dice.rigidbody = dice.gameObject.AddComponent<Rigidbody>();
        dice.forceVector = new Vector3(0f, 5f, 2f);
        dice.torqueVector = new Vector3(1f, 0f, 3f);

        // The first frame calls Start and then Update on every enabled script whose object is
        // active.
        PlayerLoop.Frame();
    }

    static GameObject Make(string name, Transform parent, bool active = true)
    {
        GameObject o = new GameObject(name);
        // The parent is set before the active flag, and objects are active unless told otherwise.
        o.transform.parent = parent;
        o.SetActive(active);
        return o;
    }

    static T Make<T>(string name, Transform parent) where T : Component, new()
    {
        // The object made here is always active.
        return Make(name, parent).AddComponent<T>();
    }

    static Dropdown Drop(string name, GameObject parent, params string[] options)
    {
        Dropdown drop = Make<Dropdown>(name, parent.transform);
        foreach (string option in options)
        {
            // Options keep the given order; with none given, the list stays empty.
            drop.options.Add(new Dropdown.OptionData { text = option });
        }
        return drop;
    }

    // an input whose child 2 shows the typed text
    static GameObject Input(string name, Transform parent)
    {
        InputField input = Make<InputField>(name, parent);
        Make<Text>("label", input.transform);
        Make<Text>("placeholder", input.transform);
        // Setting the input's text is copied to this Text.
        input.textComponent = Make<Text>("text", input.transform);
        return input.gameObject;
    }

    // a field in a list: its picture, its title and, to add from, its key
    static GameObject Item(string name, Transform parent, bool add)
    {
        GameObject item = Make(name, parent);
        RectTransform picture = Make<RectTransform>("image", item.transform);
        // The picture's rect is a fixed 64 by 64.
        picture.rect = new Rect(0f, 0f, 64f, 64f);
        picture.gameObject.AddComponent<Image>();
        Make<Text>("title", item.transform);
        if (add)
        {
            // Only the add variant's picture is a Button, which Program's add command reaches as
            // child 0.
            picture.gameObject.AddComponent<Button>();
            Make<Text>("key", item.transform);
        }
        return item;
    }
}
