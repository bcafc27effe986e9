/*
 * Lays out the board's fields as a zigzag grid of textured tiles, then puts the figures at the
 * start and removes them again. createField must run before createFigure, which reads
 * positions[0]. DestroyField removes tiles and figures but keeps positions and curFields. The
 * static helpers load an image file into a texture, rescale it and wrap it in a sprite.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class GameField : MonoBehaviour
{
    public GameObject tilePrefab;
    public GameObject figurePrefab;

    public Board board;
    public int numPlayers = 1;
    public string[] players = { "Player 0", "Player 1", "Player 2", "Player 3", "Player 4" };

    /// <summary>
    /// positions[i] is where field i lies, and curFields holds a field index for each figure.
    /// </summary>
    public Vector3[] positions;
    public int[] curFields;
    public GameObject[] figures = new GameObject[0];

    private List<GameObject> tiles = new List<GameObject>();

    public void createField()
    {
        int n = board.sideLength;
        positions = new Vector3[n * n];
        for (int i = 0; i < positions.Length; i++)
        {
            //every other row runs back, so that each field lies beside the next
            int row = i / n;
            // With n = 3, i = 3 gives row 1 and column 2, and i = 5 gives row 1 and column 0, so i
            // = 6 starts row 2 at column 0, right beside it.
            int column = row % 2 == 0 ? i % n : n - 1 - i % n;
            positions[i] = new Vector3(column, 0f, row);

            GameObject tile = Instantiate(tilePrefab);
            tile.transform.position = positions[i];
            // board.fields needs at least n * n entries, and each image name is a path relative to
            // the data folder.
            tile.GetComponent<Renderer>().material.mainTexture = LoadTexture(Application.persistentDataPath + GameData.slash + board.fields[i].image);
            tiles.Add(tile);
        }
    }

    public void createFigure(int n)
    {
        figures = new GameObject[n];
        curFields = new int[n];
        for (int i = 0; i < n; i++)
        {
            figures[i] = Instantiate(figurePrefab);
            // Every figure starts on field 0, offset by its index.
            figures[i].transform.position = applyOffset(positions[0], i);
        }
    }

    public Vector3 applyOffset(Vector3 position, int i)
    {
        // The x offset is -0.4 + 0.2 * i, so figure 0 sits at -0.4 and figure 4 at +0.4, each 0.5
        // above the tile.
        return position + new Vector3(-0.4f + 0.2f * i, 0.5f, 0f);
    }

    public void DestroyField()
    {
        foreach (GameObject tile in tiles)
        {
            Destroy(tile);
        }
        foreach (GameObject figure in figures)
        {
            Destroy(figure);
        }
        tiles.Clear();
        figures = new GameObject[0];
    }

    public static Texture2D LoadTexture(string path)
    {
        // LoadImage replaces the 2 by 2 size with the image's own size.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        return texture;
    }

    public static Texture2D ScaleTexture(Texture2D source, int width, int height)
    {
        Texture2D result = new Texture2D(width, height);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Each target pixel copies the nearest source pixel by integer scaling: halving a
                // 128-wide source maps x = 10 to source x = 20.
                result.SetPixel(x, y, source.GetPixel(x * source.width / width, y * source.height / height));
            }
        }
        // Apply makes the pixels set above take effect on the texture.
        result.Apply();
        return result;
    }

    public static Sprite ConvertTextureToSprite(Texture2D texture, float pixelsPerUnit, SpriteMeshType meshType)
    {
        // The sprite covers the whole texture, with its pivot at the centre and no extrusion.
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), pixelsPerUnit, 0, meshType);
    }
}
