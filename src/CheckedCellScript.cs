/*
 * A cell that shows a checked or unchecked sprite next to a text label. It turns off the press
 * tint on Start, so only the sprite marks its state.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckedCellScript : CellScript
{
    public Text textComp;
    public Image rightImageComp;
    public Sprite checkedSprite;
    public Sprite uncheckedSprite;
    private bool _isChecked;
    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            rightImageComp.sprite = _isChecked ? checkedSprite : uncheckedSprite;
        }
    }

    public void SetText(string newText)
    {
        textComp.text = newText;
    }

    public void Start()
    {
        showsHighlight = false;
    }
}
