/*
 * A named board with a side length, an author number and its fields, serialized with JsonUtility.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Board
{
    public string name = "";
    public int sideLength;
    public int author;
    public List<Field> fields = new List<Field>();
}
