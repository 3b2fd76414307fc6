/*
 * CellScript subclass that only adds a reference to a UI Text.
 */
using UnityEngine.UI;

public class SimpleDisclosureCellScript : CellScript
{
    public Text mainText;
}
