/*
 * Wraps a Text component so callers can read, replace, clear or append to its string, or append
 * after a newline.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollText : MonoBehaviour
{
    public Text text;

    private void Awake()
    {
        if(text == null)
        {
            // The search includes this object itself.
            text = GetComponentInChildren<Text>();
        }
    }

    public string getText()
    {
        return this.text.text;
    }
    
    public void setText(string _text)
    {
        this.text.text = _text;
    }

    public void clear()
    {
        this.text.text = "";
    }

    public void addText(string _text)
    {
        this.text.text += _text;
    }

    public void addLine(string _text)
    {
        // On empty text this leaves a leading newline.
        this.text.text += "\n" + _text;
    }
}
