/*
 * Runs the game's menus and turn flow: it switches between the panels kept in guis, moves the
 * overview camera from the keyboard, builds boards and fields in the editor panels and sets up a
 * new game. A turn starts in OnNext, which sets GameControl.inMove, rolls, and plays the dice clip
 * until diceVidPlaying clears. It then runs GameControl.mainLoop and waits for both static move
 * flags to drop before it advances GameControl.round. Start stores this instance in GameData.gui
 * and copies the inspector cameras into statics, so makeAlert and the camera toggle work only
 * after Start has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Video;
using System.Linq;
using System.IO;

public class GUIScript : MonoBehaviour
{

    public VideoPlayer videoPlayer;
    public VideoPlayer videoPlayer2;
    public RawImage rawImage;

    /// <summary>
    /// Indexed by dice value minus one, so slot 0 holds the clip for a roll of 1 and slot 5 holds
    /// the clip for a 6.
    /// </summary>
    public VideoClip[] vids = new VideoClip[6];

    public GameControl gameControl;

    public GameObject onFieldGui;


    //------------------------------------------------------------------------------------------------
    public static bool diceVidPlaying = false;

    //Camera variables
    public static Camera camOverview;
    /// <summary>
    /// Inspector reference; Start copies it into the static camOverview so static code can toggle
    /// it.
    /// </summary>
    public Camera camOverviewP;

    public static Camera thirdPerson;
    public Camera thirdPersonP;

    /// <summary>
    /// Scales both movement (25 units per second per unit) and rotation (50 degrees per second per
    /// unit) in Update; at 10 that is 250 units and 500 degrees per second.
    /// </summary>
    public float speed = 10.0f;
    public float sideSpeed = 3f;

    //----------------------------

    public Text gameText;
    public Button nextButton;

    public GameObject BoardCreationGUI;
    public GameObject TopLayerGUI;
    public GameObject FieldCreationGUI;
    public GameObject NewGameGUI;
    public GameObject MainGameGUI;

    public GameObject inputBoardName;
    public GameObject inputSIdeLength;

    /// <summary>
    /// Board being assembled in the editor; it is replaced by a fresh one each time the editor
    /// opens and after each save.
    /// </summary>
    private Board curBoard;


    public List<GameObject> guis;

    public Text seed;

    public GameObject FieldItemPrefab;
    public GameObject FieldItemAddPrefab;
    public GameObject chooseFieldGUI;
    public GameObject BoardFieldGUI;

    /// <summary>
    /// Static so that makeAlert can reach it; Start looks it up by the object name alertText.
    /// </summary>
    public static Text alertText;

    public Dropdown[] newGameDrops;
    public Dropdown playerSelect;

    public GameField gameField;

    void Start()
    {

        camOverview = camOverviewP;
        thirdPerson = thirdPersonP;


        gameText.text = "Player 0: It's your turn!";
        // makeAlert starts its coroutine on GameData.gui, so this assignment and the lookup below
        // must come before the makeAlert call at the end of Start.
        GameData.gui = this;
        alertText = GameObject.Find("alertText").GetComponent<Text>();

        // The order fixes the indices used by changeGUIInt: 0 top layer, 1 main game, 2 new game,
        // 3 field creation, 4 board creation.
        guis = new List<GameObject>() { TopLayerGUI, MainGameGUI, NewGameGUI, FieldCreationGUI, BoardCreationGUI };
        // Shows the data folder, which is where this class looks up field images.
        makeAlert(Application.persistentDataPath);
    }
    /// <summary>
    /// Keys move the overview camera even while it is disabled. T/R move along world y, W/S along z
    /// and A/D along x, while F/C pitch around the camera's own x axis and G/V turn around the
    /// world y axis. Every step is scaled by Time.deltaTime, so the rate does not depend on the
    /// frame rate.
    /// </summary>
    void Update()
    {
        //---------------------------------------------------------
        if (Input.GetKey(KeyCode.T))
        {
            camOverviewP.transform.position = new Vector3(camOverviewP.transform.position.x, camOverviewP.transform.position.y + 25f * speed * Time.deltaTime, camOverviewP.transform.position.z);
        }
        if (Input.GetKey(KeyCode.R))
        {
            camOverviewP.transform.position = new Vector3(camOverviewP.transform.position.x, camOverviewP.transform.position.y - 25f * speed * Time.deltaTime, camOverviewP.transform.position.z);
        }

        if (Input.GetKey(KeyCode.W))
        {
            camOverviewP.transform.position = new Vector3(camOverviewP.transform.position.x, camOverviewP.transform.position.y, camOverviewP.transform.position.z + 25f * speed * Time.deltaTime);
        }
        if (Input.GetKey(KeyCode.S))
        {
            camOverviewP.transform.position = new Vector3(camOverviewP.transform.position.x, camOverviewP.transform.position.y, camOverviewP.transform.position.z - 25f * speed * Time.deltaTime);
        }

        if (Input.GetKey(KeyCode.A))
        {
            camOverviewP.transform.position = new Vector3(camOverviewP.transform.position.x - 25f * speed * Time.deltaTime, camOverviewP.transform.position.y, camOverviewP.transform.position.z);
        }
        if (Input.GetKey(KeyCode.D))
        {
            camOverviewP.transform.position = new Vector3(camOverviewP.transform.position.x + 25f * speed * Time.deltaTime, camOverviewP.transform.position.y, camOverviewP.transform.position.z);
        }


        if (Input.GetKey(KeyCode.F))
        {
            camOverviewP.transform.Rotate(new Vector3(-50f * speed * Time.deltaTime, 0f, 0f), Space.Self);
        }
        if (Input.GetKey(KeyCode.G))
        {
            camOverviewP.transform.Rotate(new Vector3(0f, 50f * speed * Time.deltaTime, 0f), Space.World);
        }


        if (Input.GetKey(KeyCode.C))
        {
            camOverviewP.transform.Rotate(new Vector3(50f * speed * Time.deltaTime, 0f, 0f), Space.Self);
        }
        if (Input.GetKey(KeyCode.V))
        {
            camOverviewP.transform.Rotate(new Vector3(0f, -50f * speed * Time.deltaTime, 0f), Space.World);
        }
    }
    public void OnNextClick()
    {
        StartCoroutine(OnNext());
    }
    /// <summary>
    /// Ignores the click while either flag is set, so only one turn runs at a time. The player for
    /// this turn is round modulo numPlayers; with 3 players, round 4 gives player index 1.
    /// </summary>
    public IEnumerator OnNext()
    {
        if (GameControl.inMove || GameControl.inAddMove)
        {
            yield break;
        }
        GameControl.inMove = true;
        int num = GameControl.throwDice();


        diceVidPlaying = true;
        // num is 1 to 6, and vids is indexed from 0.
        StartCoroutine(playDiceVideo(num - 1));
        yield return new WaitUntil(() => diceVidPlaying == false);
        gameText.text = gameField.players[GameControl.round % gameField.numPlayers] + " has thrown a " + num ;
        StartCoroutine(GameControl.mainLoop(GameControl.round% gameField.numPlayers, num));
        // mainLoop clears inAddMove only when no further move is chained, so waiting on both flags
        // keeps round from advancing until every chained move has ended.
        yield return new WaitUntil( () =>  GameControl.inMove == false && GameControl.inAddMove==false );
        
        GameControl.round++;
        gameText.text = gameField.players[GameControl.round % gameField.numPlayers] + ": It's your turn!";
    }
    /// <summary>
    /// Both players get the same clip. The loop body runs at most once: if either player is not
    /// prepared yet, it waits one second and then plays anyway. Playback stops after a fixed 5
    /// seconds, and clearing diceVidPlaying releases whatever is waiting on it.
    /// </summary>
    public IEnumerator playDiceVideo(int num)
    {
        videoPlayer.clip = vids[num];
        videoPlayer2.clip = vids[num];
        videoPlayer.Prepare();
        videoPlayer2.Prepare();
        while (!videoPlayer.isPrepared || !videoPlayer2.isPrepared)
        {
            yield return new WaitForSeconds(1);
            break;
        }

        videoPlayer.Play();
        videoPlayer2.Play();
        yield return new WaitForSeconds(5);

        videoPlayer.Stop();
        videoPlayer2.Stop();
        diceVidPlaying = false;
    }
    /// <summary>
    /// Flips the enabled state of both cameras; if exactly one is enabled, this swaps which view is
    /// shown.
    /// </summary>
    public static void OnOverview()
    {
        thirdPerson.enabled = !thirdPerson.enabled;
        camOverview.enabled = !camOverview.enabled;
    }
    public void OnOverviewP()
    {
        OnOverview();
    }

    /// <summary>
    /// Static entry point that can be called from anywhere; it uses the GUIScript instance stored
    /// in GameData.gui to run the fade coroutine.
    /// </summary>
    public static void makeAlert(string t)
    {
        GameData.gui.StartCoroutine(alertFadeout(t, 5));
    }

    /// <summary>
    /// Sets full opacity, then every 0.1 seconds lowers alpha by 0.1 / fadeTime. With fadeTime 5
    /// that is 0.02 per tick, so about 50 ticks or 5 seconds pass until alpha reaches 0 and the
    /// loop ends.
    /// </summary>
    private static IEnumerator alertFadeout(string t, float fadeTime)
    {

        alertText.text = t;
        Color c = alertText.color;
        c.a = 1f;
        alertText.color = c;
        while (alertText.color.a > 0)
        {
            yield return new WaitForSeconds(0.1f);
            c = alertText.color;
            c.a = c.a - 0.1f / fadeTime;
            alertText.color = c;
        }
    }
    public void changeGUIInt(int g)
    {
        changeGUI(guis[g]);
    }
    /// <summary>
    /// Deactivates every panel in guis and activates only the chosen one; opening the board editor
    /// or the new-game panel also reloads its contents.
    /// </summary>
    public void changeGUI(GameObject gui)
    {

        foreach (GameObject go in guis)
        {
            go.SetActive(false);
        }
        gui.SetActive(true);

        if (gui.Equals(BoardCreationGUI))
        {
            LoadCreationGUI();
        }
        if (gui.Equals(NewGameGUI))
        {
            OnNewGame();
        }
    }
    /// <summary>
    /// Starts a fresh board and rebuilds both lists. Each field in GameData.fields gets an item
    /// whose image is loaded from the data folder and scaled to the item's image rect. The text of
    /// the third child stores the field's dictionary key and list index, such as 2,3 for key 2 and
    /// index 3, which OnAddItem parses back.
    /// </summary>
    private void LoadCreationGUI()
    {
        curBoard = new Board();

        foreach (Transform child in BoardFieldGUI.transform) { Destroy(child.gameObject); }
        foreach (Transform child in chooseFieldGUI.transform) { Destroy(child.gameObject); }
        foreach (KeyValuePair<int, List<Field>> e in GameData.fields)
        {
            int k = e.Key;
            Debug.Log("Key: " + k);


            foreach (Field f in e.Value)
            {
                // IndexOf returns the first match, so if the same Field appears twice under one
                // key, both items map to the earlier index.
                int v = e.Value.IndexOf(f);
                Debug.Log("Val: " + v);

                Debug.Log(f.title);


                GameObject fieldItem = Instantiate(FieldItemAddPrefab, chooseFieldGUI.transform);
                fieldItem.transform.GetChild(0).GetComponent<Image>().sprite = GameField.ConvertTextureToSprite(GameField.ScaleTexture(GameField.LoadTexture(Application.persistentDataPath + GameData.slash + f.image), (int)fieldItem.transform.GetChild(0).GetComponent<RectTransform>().rect.width, (int)fieldItem.transform.GetChild(0).GetComponent<RectTransform>().rect.height), 100f, SpriteMeshType.FullRect);
                fieldItem.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() => OnAddItem(fieldItem));
                fieldItem.transform.GetChild(1).GetComponent<Text>().text = f.title;

                fieldItem.transform.GetChild(2).GetComponent<Text>().text = k.ToString() + "," + v.ToString();
            }
        }


    }
    /// <summary>
    /// Looks up the chosen field from the key,index text left by LoadCreationGUI and appends it to
    /// curBoard; the same field can be added many times. The label uses the new count, so the first
    /// pick reads 1. followed by the title.
    /// </summary>
    public void OnAddItem(GameObject gameObject)
    {
        GameObject fieldItem = Instantiate(FieldItemPrefab, BoardFieldGUI.transform);

        int i = Convert.ToInt32(gameObject.transform.GetChild(2).GetComponent<Text>().text.Split(',')[0]);
        int j = Convert.ToInt32(gameObject.transform.GetChild(2).GetComponent<Text>().text.Split(',')[1]);

        Field f = GameData.fields[i][j];
        curBoard.fields.Add(f);
        fieldItem.transform.GetChild(0).GetComponent<Image>().sprite = GameField.ConvertTextureToSprite(GameField.ScaleTexture(GameField.LoadTexture(Application.persistentDataPath + GameData.slash + f.image), (int)fieldItem.transform.GetChild(0).GetComponent<RectTransform>().rect.width, (int)fieldItem.transform.GetChild(0).GetComponent<RectTransform>().rect.height), 100f, SpriteMeshType.FullRect);
        fieldItem.transform.GetChild(1).GetComponent<Text>().text = curBoard.fields.Count + ". " + f.title;
    }
    public void OnPlayerChanged()
    {
        GameData.setPlayer(((GameData.Users)playerSelect.value).ToString());
        Debug.Log("new player is " + GameData.player + " " + playerSelect.value);
    }
    /// <summary>
    /// The side length comes from the input's text child. The board needs exactly n squared fields:
    /// with n = 3 and 7 fields added, the alert reads 2 fields missing!!, and with 10 added the
    /// count shown is -1. On success the board is saved, replaced with a new one, and the added
    /// list is cleared, while the choice list stays.
    /// </summary>
    public void OnSaveBoard()
    {
        Debug.Log(inputSIdeLength.transform.GetChild(2).gameObject.GetComponent<Text>().text);
        int n;

        if (!Int32.TryParse(inputSIdeLength.transform.GetChild(2).gameObject.GetComponent<Text>().text, out n))
        {
            makeAlert("Enter valid sideLength");
            return;
        }

        if (BoardFieldGUI.transform.childCount != n * n)
        {
            makeAlert((n * n - BoardFieldGUI.transform.childCount) + " fields missing!!");
            return;
        }

        curBoard.name = inputBoardName.transform.GetChild(2).gameObject.GetComponent<Text>().text;

        curBoard.sideLength = Int32.Parse(inputSIdeLength.transform.GetChild(2).gameObject.GetComponent<Text>().text);
        curBoard.author = (int)GameData.player;
        GameData.saveBoardAsJson(curBoard);
        curBoard = new Board();
        foreach (Transform child in BoardFieldGUI.transform) { Destroy(child.gameObject); }

        makeAlert("saved Board!");
    }
    /// <summary>
    /// Reads the field form under the panel's first child: child 2 is the title, 3 the difficulty,
    /// 4 the image, 5 the description and 7 the extra move count, while child 6 shows the status.
    /// Int32.Parse throws on a non-numeric difficulty or move count.
    /// </summary>
    public void OnSaveField ()
    {
        Field field = new Field();

        field.title = FieldCreationGUI.transform.GetChild(0).GetChild(2).gameObject.GetComponent<InputField>().text;


        string image = FieldCreationGUI.transform.GetChild(0).GetChild(4).gameObject.GetComponent<InputField>().text;
        string folder;
        // Only the first path segment is taken as a subfolder, prefixed with the platform slash,
        // so icons/a.png gives the folder /icons.
        if (image.Contains('/'))
        {
            folder = GameData.slash + image.Split('/')[0];
        }else if (image.Contains('\\'))
        {
            folder = GameData.slash + image.Split('\\')[0];
        }else
        {
            folder = "";
        }

        field.difficulty = Int32.Parse(FieldCreationGUI.transform.GetChild(0).GetChild(3).gameObject.GetComponent<InputField>().text);

        string[] files = Directory.GetFiles(Application.persistentDataPath + folder, "*");
        string file="";
        
        // A two-segment path keeps its second segment as the file name; any other path is used
        // whole.
        if (image.Split('/', '\\').Length == 2)
        {
            file = image.Split('/', '\\')[1];
        }else
        {
            file = image;
        }

        Debug.Log(Application.persistentDataPath + folder + GameData.slash + file);

        // Directory.GetFiles returns full paths, so each entry is compared with the full expected
        // path. If none matches, the image falls back to index.jpeg below.
        foreach (string s in files)
        {
            if (s.Equals(Application.persistentDataPath + folder + GameData.slash + file))
            {
               field.image = FieldCreationGUI.transform.GetChild(0).GetChild(4).gameObject.GetComponent<InputField>().text;
                break;
            }
        }

        if (!field.image.Equals(FieldCreationGUI.transform.GetChild(0).GetChild(4).gameObject.GetComponent<InputField>().text))
        {
            field.image = "index.jpeg";
        }
        Debug.Log("Image is: " + field.image);

        field.author = (int)GameData.player;
        field.desc = FieldCreationGUI.transform.GetChild(0).GetChild(5).gameObject.GetComponent<InputField>().text;

        
        // An empty move box leaves moveFields at its default.
        if (!FieldCreationGUI.transform.GetChild(0).GetChild(7).gameObject.GetComponent<InputField>().text.Equals(""))
        {
            field.moveFields = Int32.Parse(FieldCreationGUI.transform.GetChild(0).GetChild(7).gameObject.GetComponent<InputField>().text);
        }

        Debug.Log("Dir: " + Application.persistentDataPath);
        GameData.saveFieldAsJson(field);

        FieldCreationGUI.transform.GetChild(0).GetChild(6).gameObject.GetComponent<Text>().text = "Saved Field " + field.title;


        

    }

    /// <summary>
    /// Dropdown 0 sets the player count, and its value 0 means one player. Entries 1 to 5 are the
    /// per-player dropdowns: with 3 players, entries 5 and 4 are hidden and entries 1 to 3 are
    /// shown.
    /// </summary>
    public void setNumPlayers()
    {
        int num = newGameDrops[0].value + 1;
        Debug.Log(num);
        gameField.numPlayers = num;


        for (int i = 5; i > num; i--)
        {
            newGameDrops[i].gameObject.SetActive(false);
        }

        for (int i = num; i > 0; i--)
        {
            newGameDrops[i].gameObject.SetActive(true);
        }

       

    }

    /// <summary>
    /// Player i is set by dropdown i + 1, whose value is cast to GameData.Users and stored as the
    /// enum name.
    /// </summary>
    public void OnSetPlayerIndex(int i)
    {
        gameField.players[i] = ((GameData.Users)newGameDrops[i+1].value).ToString();

    }
    /// <summary>
    /// Fills the last dropdown with boards from keys 0 to 4 in key order, then selects the first
    /// entry and applies it directly.
    /// </summary>
    public void OnNewGame()
    {
        newGameDrops[newGameDrops.Length - 1].ClearOptions();

        for (int i=0; i < 5; i++)
        {
            if (GameData.boards.ContainsKey(i))
            {
                foreach (Board b in GameData.boards[i]) {
                    Dropdown.OptionData d = new Dropdown.OptionData();
                    d.text = b.name;
                    newGameDrops[newGameDrops.Length - 1].options.Add(d);
                }
            }
        }
        newGameDrops[newGameDrops.Length - 1].value = 0;
        OnBoardSelect();
    }
    /// <summary>
    /// Maps the flat dropdown index back to a key and a list index by walking the keys in the same
    /// order as OnNewGame. With 2 boards under key 0, none under key 1 and 3 under key 2, n = 3
    /// skips key 0 (j becomes 2) and picks boards[2][1]. If no board matches, gameField.board is
    /// left as it was.
    /// </summary>
    public void OnBoardSelect()
    {
        int n = newGameDrops[newGameDrops.Length - 1].value;
        int j = 0;
        Debug.Log("N is: " + n);
        for (int i = 0; i < 5; i++)
        {
            if (GameData.boards.ContainsKey(i))
            {
                if (n < j + GameData.boards[i].Count)
                {
                    gameField.board = GameData.boards[i][n - j];
                    Debug.Log("i = " + i + " List index is: " + (n-j));
                    return;
                }
                j += GameData.boards[i].Count;
            }
        }
    }
    /// <summary>
    /// Seeding Random here makes the dice rolls that follow repeat for the same seed, and
    /// Int32.Parse throws if the seed text is not an integer. round is not reset, so the first
    /// player shown is round modulo numPlayers.
    /// </summary>
    public void OnStartGame ()
    {
           gameField.createField();
           gameField.createFigure(gameField.numPlayers);

          UnityEngine.Random.InitState(Int32.Parse(seed.text));
          gameText.text = gameField.players[GameControl.round % gameField.numPlayers] + " it's your turn";
           changeGUI(MainGameGUI);
    }

    /// <summary>
    /// Hides the field popup and clears inMove, which releases mainLoop's wait after the figure
    /// lands.
    /// </summary>
    public void setInMoveFalse()
    {
        onFieldGui.SetActive(false);
        GameControl.inMove = false;
    }
    public void OnLeaveMain ()
    {
        gameField.DestroyField();
        changeGUIInt(0);
    }
    public void OnAppClos ()
    {
        Application.Quit();
    }
}
