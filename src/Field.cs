/*
 * One field's title, description, image file, difficulty, author and moveFields, serialized with
 * JsonUtility.
 */
using System;

[Serializable]
public class Field
{
    public string title = "";
    public string desc = "";
    public string image = "index.jpeg";
    public int difficulty;
    public int author;
    public int moveFields;
}
