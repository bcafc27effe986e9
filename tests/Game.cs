using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh start of the example over a fresh data folder, and the player's typing.
public class Game
{
    /// <summary>
    /// Each game gets its own temporary folder, so saved files never carry over between tests.
    /// </summary>
    public readonly string data = Directory.CreateTempSubdirectory().FullName;
    public readonly StringWriter log = new StringWriter();

    // with a field "A" and a board "B" of it alone on each spot, when a side is given
    public Game(int side = 0)
    {
        File.Copy(Program.DataFolder() + "/index.jpeg", data + "/index.jpeg");
        // These statics outlive a test, so every game resets them; the assembly attribute above
        // runs tests one at a time for the same reason.
        GameControl.round = 0;
        GameControl.inMove = GameControl.inAddMove = GUIScript.diceVidPlaying = false;
        GameControl.speed = 1f;
        GameData.player = 0;
        // Standard error is captured so tests can read what Debug.Log wrote.
        Console.SetError(log);
        Scene.Start(data);
        if (side > 0)
        {
            Field("A");
            Board("B", side.ToString(), new int[side * side]);
        }
    }

    // commands split by ';'
    public string Do(string commands)
    {
        StringWriter output = new StringWriter();
        // Each ';' becomes a line break, so a typed value can never contain ';'.
        Program.Run(new StringReader(commands.Replace(';', '\n')), output);
        return output.ToString();
    }

    public string Text(string name) => GameObject.Find(name).GetComponent<UnityEngine.UI.Text>().text;

    public void Field(string title, string move = "", string image = "index.jpeg")
    {
        Do($"click changeGUIInt 3;set fieldTitle {title};set fieldDifficulty 1;set fieldImage {image};set fieldDesc about {title};set fieldMoveFields {move};click OnSaveField");
    }

    // a board of the saved fields with these indices
    public void Board(string name, string side, params int[] items)
    {
        Do("click changeGUIInt 4;" + string.Concat(items.Select(i => $"add {i};")) + $"set inputBoardName {name};set inputSIdeLength {side};click OnSaveBoard");
    }

    // a game on the last board for this many players, with a seed that throws these numbers first
    public void Start(int players, params int[] throws)
    {
        // Takes the first seed in 0 to 99999 whose opening throws match; with no throws given that
        // is seed 0, and with no match First throws.
        int seed = Enumerable.Range(0, 100000).First(s => { UnityEngine.Random.InitState(s); return throws.All(t => GameControl.throwDice() == t); });
        // The board index is the total board count minus one, which selects the last board saved.
        Do($"click changeGUIInt 2;set boards {GameData.boards.Values.Sum(b => b.Count) - 1};click OnBoardSelect;set numPlayers {players - 1};click setNumPlayers;set seed {seed};click OnStartGame");
    }
}
