/*
 * Each test builds a fresh Game over its own temporary data folder and drives the program through
 * the same text commands a player types ("click", "set", "add", "wait", "key", "show"). It then
 * checks the outcome in the static GameData and GameControl state, in the scene's GUI objects, or
 * in the JSON files saved under that folder. Because that state is static and shared, every test
 * depends on the Game constructor resetting it first.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One test a job of ../shared/JOBS.md, then the rules that the jobs rest on.
public class JobTests
{
    /// <summary>
    /// Counts only what is still laid out: active objects named tile or figure, so a removed or
    /// finished board gives zero.
    /// </summary>
    static GameObject[] Board() => PlayerLoop.scene.Where(o => (o.name == "tile" || o.name == "figure") && o.activeInHierarchy).ToArray();

    /// <summary>
    /// The path is relative to the game's data folder, such as "Alice/field_0.json": the current
    /// user's folder, then the saved item's index.
    /// </summary>
    static T Json<T>(Game g, string file) => JsonUtility.FromJson<T>(File.ReadAllText(g.data + "/" + file));

    [Fact]
    public void StartUpLoadsWhatWasSaved()
    {
        Game g = new Game(1);
        // Debug.Log writes into g.log, so this requires the first ten logged lines of start-up to
        // be dice numbers from 1 to 6; any other line fails int.Parse.
        Assert.All(g.log.ToString().Split('\n').Take(10), l => Assert.InRange(int.Parse(l), 1, 6));
        // Clearing both lists and starting again over the same folder proves the field and board
        // come back from the saved files, not from memory.
        GameData.fields = null;
        GameData.boards = null;
        Scene.Start(g.data);
        Assert.Equal(("A", "B"), (GameData.fields[0][0].title, GameData.boards[0][0].name));
        Assert.Equal(g.data, g.Text("alertText"));
        Assert.True(Scene.gui.TopLayerGUI.activeSelf);
    }

    [Fact]
    public void EachScreenShowsAlone()
    {
        Game g = new Game();
        // Going from 4 down to 0 means each switch must also hide the screen shown just before it.
        for (int i = 4; i >= 0; i--)
        {
            g.Do("click changeGUIInt " + i);
            Assert.Equal(new[] { Scene.gui.guis[i] }, Scene.gui.guis.Where(s => s.activeSelf));
        }
    }

    [Fact]
    public void SavesCarryTheCurrentUser()
    {
        Game g = new Game();
        // Choosing user index 2 sends saves into that user's folder, and both the field and the
        // board record 2 as their author.
        g.Do("set playerSelect 2;click OnPlayerChanged");
        g.Field("A");
        g.Board("B", "1", 0);
        Assert.Equal((2, 2), (Json<Field>(g, "Carol/field_0.json").author, Json<Board>(g, "Carol/board_0.json").author));
    }

    [Theory]
    [InlineData("pics/a.jpeg", "2", "pics/a.jpeg", 2)]
    [InlineData("missing.png", "", "index.jpeg", 0)]
    public void FieldIsSavedAsJson(string image, string move, string savedImage, int savedMove)
    {
        Game g = new Game();
        Directory.CreateDirectory(g.data + "/pics");
        File.Copy(g.data + "/index.jpeg", g.data + "/pics/a.jpeg");
        g.Field("A", move, image);
        Field f = Json<Field>(g, "Alice/field_0.json");
        Assert.Equal(("A", "about A", savedImage, 1, savedMove), (f.title, f.desc, f.image, f.difficulty, f.moveFields));
        Assert.Equal("Saved Field A", g.Text("fieldStatus"));
    }

    [Fact]
    public void BoardIsMadeOfListedFields()
    {
        Game g = new Game();
        g.Field("A");
        g.Field("B");
        // Field indices are appended in the order given, so the list so far is B, A, B.
        g.Do("click changeGUIInt 4;add 1;add 0;add 1");
        string shown = g.Do("show BoardCreationGUI");
        Assert.Contains("title \"A\"", shown);
        // Each listed entry shows a 64x64 picture and its title prefixed with its list index.
        Assert.Contains("image picture 64x64\n      title \"1. B\"", shown);
        // A fourth entry fills all 2 × 2 = 4 spots; after saving, the list is emptied and the
        // board keeps the order in which the fields were added.
        g.Do("add 1;set inputBoardName Small;set inputSIdeLength 2;click OnSaveBoard");
        Assert.Equal("saved Board!", g.Text("alertText"));
        Assert.Equal(0, Scene.gui.BoardFieldGUI.transform.childCount);
        Assert.Equal(new[] { "B", "A", "B", "B" }, Json<Board>(g, "Alice/board_0.json").fields.Select(f => f.title));
    }

    [Theory]
    [InlineData("x", "Enter valid sideLength")]
    [InlineData("2", "3 fields missing!!")]
    public void BoardIsNotSavedWhen(string side, string alert)
    {
        Game g = new Game();
        g.Field("A");
        g.Board("B", side, 0);
        Assert.Equal(alert, g.Text("alertText"));
        Assert.Empty(GameData.boards);
    }

    [Fact]
    public void NewGameTakesBoardPlayersAndNames()
    {
        Game g = new Game(1);
        g.Board("Two", "1", 0);
        // The players dropdown is zero-based, so index 2 means three players; player slot 1 is
        // then given user 3.
        g.Do("click changeGUIInt 2;set boards 1;click OnBoardSelect;set numPlayers 2;click setNumPlayers;set player1 3;click OnSetPlayerIndex 1");
        Assert.Equal(("Two", 3, "Dave"), (GameControl.gameField.board.name, GameControl.gameField.numPlayers, GameControl.gameField.players[1]));
        // With three players, the name dropdowns for slots 0 to 2 are shown and those for slots 3
        // and 4 are hidden.
        Assert.Equal(new[] { true, true, true, false, false }, Scene.gui.newGameDrops.Skip(1).Take(5).Select(d => d.gameObject.activeSelf));
    }

    [Fact]
    public void StartLaysTilesAndFigures()
    {
        Game g = new Game(2);
        // A 2 × 2 board of field A and two players, with a seed whose first throw is 4.
        g.Start(2, 4);
        GameField field = GameControl.gameField;
        Assert.Equal(("Player 0 it's your turn", true), (Scene.gui.gameText.text, Scene.gui.MainGameGUI.activeSelf));
        Assert.Equal(4, Board().Count(o => o.GetComponent<Renderer>()?.material.mainTexture?.width == 16));
        Assert.All(Enumerable.Range(1, 3), i => Assert.Equal(1f, Vector3.Distance(field.positions[i - 1], field.positions[i])));
        Assert.All(Enumerable.Range(0, 2), i => Assert.Equal(field.applyOffset(field.positions[0], i), field.figures[i].transform.position));
        // Starting the game uses up no throw, so the next throw is still the seeded 4.
        Assert.Equal(4, GameControl.throwDice());
    }

    [Fact]
    public void TurnWalksTheThrow()
    {
        Game g = new Game(3);
        g.Start(2, 2);
        // The second click starts the dice video named for the throw.
        g.Do("click OnNextClick;wait 1;click OnNextClick");
        Assert.Equal(("dice2", true), (Scene.gui.videoPlayer.clip.name, Scene.gui.videoPlayer.isPlaying));
        g.Do("wait 8");
        GameField field = GameControl.gameField;
        Vector3 at = field.figures[0].transform.position;
        Assert.Equal(("Player 0 has thrown a 2", 2, "A"), (Scene.gui.gameText.text, field.curFields[0], g.Text("onFieldTitle")));
        Assert.True(Vector3.Distance(field.applyOffset(field.positions[2], 0), at) < 0.02f);
        // The follow camera sits 2 units above the figure and 2 units back along the direction of
        // its last step.
        Assert.True(Vector3.Distance(GUIScript.thirdPerson.transform.position, at + 2f * Vector3.up - 2f * (field.positions[2] - field.positions[1])) < 0.05f);
        g.Do("click setInMoveFalse;wait 1");
        Assert.Equal("Player 1: It's your turn!", Scene.gui.gameText.text);
    }

    [Theory]
    [InlineData(4, "Overflowed Field. Try again next round!", 0, 6)]
    [InlineData(3, "Player 0 has won!!", 3, 0)]
    public void LastFieldIsWonAndNotPassed(int throws, string alert, int at, int left)
    {
        Game g = new Game(2);
        g.Start(2, throws);
        g.Do("click OnNextClick;wait 10;click setInMoveFalse;wait 1");
        Assert.Equal((alert, at, left), (g.Text("alertText"), GameControl.gameField.curFields[0], Board().Length));
        Assert.Equal(("Player 1: It's your turn!", left == 0), (Scene.gui.gameText.text, Scene.gui.TopLayerGUI.activeSelf));
    }

    [Theory]
    [InlineData("2", 1, new[] { 1 }, 3)]
    [InlineData("666", 1, new[] { 1, 2 }, 3)]
    [InlineData("-666", 3, new[] { 3, 2 }, 1)]
    [InlineData("-666", 2, new[] { 2, 3 }, 0)]
    [InlineData("666", 3, new[] { 3, 6 }, 3)]
    public void FieldMoveApplies(string move, int at, int[] throws, int end)
    {
        Game g = new Game();
        g.Field("A");
        g.Field("M", move);
        // Board index 1 (field M) goes at spot at, and index 0 (field A) everywhere else.
        g.Board("B", "3", Enumerable.Range(0, 9).Select(i => i == at ? 1 : 0).ToArray());
        g.Start(1, throws);
        g.Do("click OnNextClick;wait 12;click setInMoveFalse;click OnNextClick;wait 15");
        Assert.Equal((end, 1), (GameControl.gameField.curFields[0], GameControl.round));
    }

    [Fact]
    public void OverviewSwapsCameras()
    {
        new Game().Do("click OnOverviewP");
        Assert.Equal((false, true), (Camera.main.enabled, GUIScript.thirdPerson.enabled));
    }

    [Fact]
    public void KeysSteerTheOverviewCamera()
    {
        Game g = new Game();
        g.Do("key WT 1");
        // Comparing the two-decimal text leaves room for small float rounding.
        Assert.Equal("(1.00, 258.00, 246.00)", Camera.main.transform.position.ToString());
        g.Do("key G 0.36");
        Assert.Equal(-1f, Camera.main.transform.forward.z, 3);
    }

    [Fact]
    public void LeavingRemovesTheBoard()
    {
        Game g = new Game(1);
        g.Start(1);
        g.Do("click OnLeaveMain");
        Assert.Equal((0, true), (Board().Length, Scene.gui.TopLayerGUI.activeSelf));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // Nothing is printed for the later "show", because quitting stops the command loop.
        Assert.Equal("", new Game().Do("click OnAppClos;show"));
    }

    [Fact]
    public void GlassIsDrunkPortionByPortion()
    {
        Game g = new Game();
        Transform glass = GameObject.Find("glass").transform;
        // One digit per glass child, 1 if that portion is active.
        string shown() => string.Concat(glass.Cast<Transform>().Select(c => c.gameObject.activeSelf ? 1 : 0));
        Assert.Equal("10100", g.Do("wait 31") + shown());
        Assert.Equal("10000", g.Do("wait 90") + shown());
        Assert.Equal("11000", g.Do("wait 30") + shown());
    }

    [Fact]
    public void DisplayTurnsItsChildren()
    {
        new Game().Do("wait 0.88");
        Assert.All(new[] { "item1", "item2" }, n => Assert.Equal(1f, GameObject.Find(n).transform.forward.x, 3));
    }

    [Fact]
    public void DiceGetsItsImpulses()
    {
        new Game();
        DiceRoll dice = GameObject.Find("dice").GetComponent<DiceRoll>();
        // With the stub's unit mass and inertia, a single impulse leaves velocity and angular
        // velocity equal to the dice's own vectors.
        Assert.Equal((dice.forceVector, dice.torqueVector), (dice.rigidbody.velocity, dice.rigidbody.angularVelocity));
    }
}
