/*
 * Holds the chosen player and the loaded fields and boards, each grouped by author number. Parse
 * replaces a whole dictionary with what it reads from JSON files under the data folder, and save
 * adds one item to its author's list and writes it as a new file. Parse should come before save,
 * because file numbers come from the list sizes in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GameData
{
    public enum Users { Alice, Bob, Carol, Dave, Eve }

    public static Users player;
    public static string slash = Path.DirectorySeparatorChar.ToString();
    public static GUIScript gui;

    //key: author
    public static Dictionary<int, List<Field>> fields = new Dictionary<int, List<Field>>();
    public static Dictionary<int, List<Board>> boards = new Dictionary<int, List<Board>>();

    public static void setPlayer(string name)
    {
        // Enum.Parse throws for a name that is not a Users member, and the match is
        // case-sensitive.
        player = (Users)Enum.Parse(typeof(Users), name);
    }

    public static void parseFields()
    {
        fields = parse<Field>("field_", f => f.author);
    }

    public static void parseBoards()
    {
        boards = parse<Board>("board_", b => b.author);
    }

    public static void saveFieldAsJson(Field field)
    {
        save(fields, field, field.author, "field_");
    }

    public static void saveBoardAsJson(Board board)
    {
        save(boards, board, board.author, "board_");
    }

    private static Dictionary<int, List<T>> parse<T>(string kind, Func<T, int> author)
    {
        Dictionary<int, List<T>> all = new Dictionary<int, List<T>>();
        // The search covers every author folder below the data folder, and the prefix keeps field
        // and board files apart.
        foreach (string file in Directory.GetFiles(Application.persistentDataPath, kind + "*.json", SearchOption.AllDirectories))
        {
            T item = JsonUtility.FromJson<T>(File.ReadAllText(file));
            // Items are grouped by the author stored inside the JSON, not by the folder they lie
            // in.
            listOf(all, author(item)).Add(item);
        }
        return all;
    }

    //one folder per author in the data folder
    private static void save<T>(Dictionary<int, List<T>> all, T item, int author, string kind)
    {
        List<T> list = listOf(all, author);
        list.Add(item);
        // The folder takes the user's name, so author 1 writes to "Bob", while a number outside
        // the enum gives a folder named by the number itself.
        string folder = Application.persistentDataPath + slash + (Users)author;
        Directory.CreateDirectory(folder);
        // The file number is the item's index in its author's list, so Bob's third field becomes
        // field_2.json. A list that is shorter than the files on disk overwrites an existing file.
        File.WriteAllText(folder + slash + kind + (list.Count - 1) + ".json", JsonUtility.ToJson(item));
    }

    private static List<T> listOf<T>(Dictionary<int, List<T>> all, int author)
    {
        if (!all.ContainsKey(author))
        {
            // A list is created on the first lookup, so both callers always get a list to add to.
            all[author] = new List<T>();
        }
        return all[author];
    }
}
