/*
 * Moves a player's figure along the board one field at a time and applies the effect of the field
 * it lands on. mainLoop is a static coroutine started by GUIScript.OnNext. It walks the figure
 * through gameField.positions with a following camera, shows the field popup through gUIs and
 * waits for inMove to clear. It then ends the turn, chains another mainLoop for a field that moves
 * the player, or declares a win on the last field. The static flags inMove and inAddMove are
 * shared with GUIScript to mark when a turn and its chained moves are done, and instance lets
 * static code start coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class GameControl : MonoBehaviour
{
    public static GameField gameField;
    public static int round;
    /// <summary>
    /// Set by OnNext when a turn starts; cleared by GUIScript.setInMoveFalse after the field popup,
    /// or here on overflow or before a chained move.
    /// </summary>
    public static bool inMove = false;
    /// <summary>
    /// Raised when the figure lands and lowered when it lands on a field with no further move or
    /// when the move overflows; OnNext waits for both flags.
    /// </summary>
    public static bool inAddMove = false;
    public int playerIndex;
    public GUIScript gUI;
    /// <summary>
    /// How far the third-person camera sits above the figure and behind it along the direction of
    /// travel, in units.
    /// </summary>
    public static float cameraDistance = 2f;
    /// <summary>
    /// Figure speed for MoveTowards in units per second; raised to 10 for long fixed moves and
    /// reset to 1 afterwards.
    /// </summary>
    public static float speed = 1f;
    public static GameControl instance;
    public static GUIScript gUIs;
    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        GameData.parseFields();
        GameData.parseBoards();
        gameField = Camera.main.GetComponent<GameField>();
        
        // On other platforms slash is left as GameData sets it.
        if (Application.platform == RuntimePlatform.LinuxPlayer)
        {
            GameData.slash = "/";
        }else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            GameData.slash = "\\";
        }
        // These ten rolls happen before OnStartGame reseeds Random, so they do not change the
        // seeded sequence.
        for (int i=0; i<10; i++)
        {
            Debug.Log(throwDice());
        }
        gUIs = gUI;
    }
    public static IEnumerator mainLoop(int player ,int steps)
    {
        int count = 0;
        // k is the direction, 1 or -1, so steps must not be 0.
        int k = steps / Math.Abs(steps);
        GameObject fig = gameField.figures[player];

        GUIScript.thirdPerson.transform.position = fig.transform.position + cameraDistance * Vector3.up - (gameField.positions[gameField.curFields[player] + k]-gameField.positions[gameField.curFields[player]])*cameraDistance;
        GUIScript.thirdPerson.transform.LookAt(fig.transform.position);

        yield return new WaitForSeconds(1);
        Debug.Log("Dice was: "+ steps);
        // Only forward moves can overflow: with sideLength 5 the last index is 24, so a figure on
        // 22 rolling 3 targets 25 and loses the move. Both flags are cleared so OnNext can finish
        // the turn.
        if ( gameField.curFields[player] + steps > gameField.board.sideLength*gameField.board.sideLength-1 )
        {
            GUIScript.makeAlert("Overflowed Field. Try again next round!");
            inMove = false;
            inAddMove = false;
            yield break;
        }
        Debug.Log("test1");
        int j;
        int stop;
        if (steps > 0)
        {
            // Visits every field between the start and the target and records each arrival in
            // curFields, so the figure stops on each square. MoveTowards advances at most speed
            // times deltaTime per frame until the figure is within 0.01 of the player's offset
            // position.
            for (j = gameField.curFields[player] + 1, stop=( gameField.curFields[player]+steps); j <= stop; j++)
            {
                count = 0;
                while (Vector3.Distance(fig.transform.position, gameField.applyOffset(gameField.positions[j], player)) > 0.01)
                {
                    Debug.Log("In while");
                    float step = speed * Time.deltaTime;
                    fig.transform.position = Vector3.MoveTowards(fig.transform.position, gameField.applyOffset(gameField.positions[j], player), step);
                    // Keeps the camera above the figure and behind it along the direction of the
                    // current segment.
                    GUIScript.thirdPerson.transform.position = fig.transform.position + cameraDistance * Vector3.up - (gameField.positions[j] - gameField.positions[j-1]) * cameraDistance;
                    GUIScript.thirdPerson.transform.LookAt(fig.transform.position);


                    yield return new WaitForEndOfFrame();
                    Debug.Log(fig.transform.position);
                    count++;
                    if (count > 10000)
                    {
                        yield return false;
                    }
                }
                gameField.curFields[player] = j;
                Debug.Log("out of while");
            }
        }
        else
        {
            // Backward moves stop at field 0: from field 2 with steps -5, stop is 0, so the figure
            // visits fields 1 and 0.
            for (j = gameField.curFields[player] -1,stop = Math.Max(0, gameField.curFields[player] + steps); j >= stop; j--)
            {
                count = 0;
                while (Vector3.Distance(fig.transform.position, gameField.applyOffset(gameField.positions[j], player)) > 0.01)
                {
                    Debug.Log("In while");
                    float step = speed * Time.deltaTime;
                    fig.transform.position = Vector3.MoveTowards(fig.transform.position, gameField.applyOffset(gameField.positions[j], player), step);
                    GUIScript.thirdPerson.transform.position = fig.transform.position + cameraDistance * Vector3.up - (gameField.positions[j]-gameField.positions[j+1])*cameraDistance;
                    GUIScript.thirdPerson.transform.LookAt(fig.transform.position);
                    yield return new WaitForEndOfFrame();
                    Debug.Log(fig.transform.position);
                    count++;
                    if(count > 10000)
                    {
                        yield return false;
                    }
                }
                gameField.curFields[player] = j;
                Debug.Log("out of while");
            }
        }
    
        Field newField = gameField.board.fields[gameField.curFields[player]];

        gUIs.onFieldGui.transform.GetChild(0).GetComponent<Text>().text = newField.title;
        
        gUIs.onFieldGui.transform.GetChild(1).GetComponent<Text>().text = newField.desc;
        gUIs.onFieldGui.SetActive(true);
        // Keeps OnNext waiting while the popup is open and while any chained move runs.
        inAddMove = true;
        yield return new WaitUntil(() => inMove == false);
        // A value of 666 rolls the die and moves forward that many fields, -666 rolls and moves
        // back, and any other nonzero value moves that fixed amount. Each case starts a new
        // mainLoop, and this one returns without clearing inAddMove, leaving that to the chained
        // run.
        if (newField.moveFields != 0)
        {
            inMove = false;
            if (newField.moveFields == 666)
            {
                speed = 1f;
                int n = throwDice();
                GUIScript.diceVidPlaying = true;
                instance.StartCoroutine(gUIs.playDiceVideo(n - 1));

                yield return new WaitUntil(() => GUIScript.diceVidPlaying == false);

                gUIs.gameText.text = gameField.players[player] + " can move " + n  +" fields";

                instance.StartCoroutine(mainLoop(player, n));

            }else if ( newField.moveFields == -666)
            {
                speed = 1f;
                int n = throwDice();
                GUIScript.diceVidPlaying = true;
                instance.StartCoroutine(gUIs.playDiceVideo(n - 1));

                yield return new WaitUntil(() => GUIScript.diceVidPlaying == false);

                gUIs.gameText.text = gameField.players[player] + " has to move back " + n  + " fields";

                instance.StartCoroutine(mainLoop(player, -n));

            }else
            {
                // Moves longer than six fields use speed 10.
                if (Math.Abs(newField.moveFields) > 6)
                {
                    speed = 10f;
                }else
                {
                    speed = 1f;
                }
                gUIs.gameText.text = gameField.players[player] + " has to move " + newField.moveFields  +" fields";

                instance.StartCoroutine(mainLoop(player, newField.moveFields));
                yield return new WaitUntil(() => inMove == false);

                speed = 1f;
            }

            yield break;
        }
        inAddMove = false;
        // After the forward loop, j is one past the last visited field, so it equals the field
        // count only when the figure lands on the last field: with 25 fields, reaching 24 leaves j
        // at 25 and the player wins. The backward loop leaves j below its stop, so it cannot
        // trigger this.
        if (j==gameField.board.fields.Count)
        {
            gameField.DestroyField();
            gUIs.changeGUIInt(0);
            GUIScript.makeAlert(gameField.players[player] + " has won!!");
        }
    }
    /// <summary>
    /// Scales Random.value by 6, adds 1 and truncates, so values below 1 give 1 to 6; for example
    /// 0.5 gives 4.
    /// </summary>
    public static int throwDice()
    {
        return (int)(UnityEngine.Random.value * 6 + 1);
    }
}
