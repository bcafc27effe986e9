// Stand-in for the Unity engine, not Unity: the UI components that the game calls; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI;

public class Text : Component
{
    public string text = "";
    public Color color = new Color(1f, 1f, 1f, 1f);
}

public class InputField : Component
{
    // the Text that shows what is typed
    public Text textComponent;
    string value = "";

    public string text
    {
        get { return value; }
        set
        {
            this.value = value;
            if (textComponent != null)
            {
                textComponent.text = value;
            }
        }
    }
}

public class Button : Component
{
    public ButtonClickedEvent onClick = new ButtonClickedEvent();

    public class ButtonClickedEvent
    {
        readonly List<Action> calls = new List<Action>();

        public void AddListener(Action call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (Action call in calls)
            {
                call();
            }
        }
    }

    internal override Component CopyTo(GameObject owner)
    {
        Button copy = (Button)base.CopyTo(owner);
        copy.onClick = new ButtonClickedEvent();
        return copy;
    }
}

public class Image : Component
{
    public Sprite sprite;
}

public class RawImage : Component { }

public class RectTransform : Component
{
    public Rect rect;
}

public class Dropdown : Component
{
    /// <summary>
    /// A plain field here: setting it neither fires onValueChanged nor clamps to the options,
    /// unlike Unity's Dropdown.
    /// </summary>
    public int value;
    public List<OptionData> options = new List<OptionData>();

    public void ClearOptions() { options.Clear(); }

    public class OptionData
    {
        public string text;
    }
}
