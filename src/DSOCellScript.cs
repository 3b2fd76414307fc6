/*
 * Extends CellScript with two Text references and one Image reference set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class DSOCellScript : CellScript
{
    public Text mainText;
    public Text detailText;
    public Image dsoImage;
}
