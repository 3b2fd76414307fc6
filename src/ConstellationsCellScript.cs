/*
 * A constellation list cell whose info button passes the cell itself to
 * viewsConstellationScript.ShowInfoForCell.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstellationsCellScript : CellScript
{
    public ViewsConstellationsScript viewsConstellationScript;
    public Text mainText;

    public void ShowInfoClinked()
    {
		viewsConstellationScript.ShowInfoForCell(this);
	}
}
