/*
 * Orientation submenu: a clicked cell's CellScript index, 0 to 5, selects reset, face-on, edge-on,
 * or centering on the galactic core, the Sun or the selected object. Each action calls the
 * matching OurGalaxy method and then PopModalTo(null).
 */
using UnityEngine;

public class MenuOrientationScript : PanelScript
{
    /// <summary>
    /// Cells without a CellScript and indexes outside 0 to 5 are ignored.
    /// </summary>
    public override void CellClicked(GameObject cell)
    {
        var cs = cell.GetComponent<CellScript>();
        if (cs != null)
        {
            switch (cs.index)
            {
                case 0:
                    ResetOrientation();
                    break;
                case 1:
                    OrientToFace();
                    break;
                case 2:
                    OrientToEdge();
                    break;
                case 3:
                    CenterOnGalacticCore();
                    break;
                case 4:
                    CenterOnSun();
                    break;
                case 5:
                    CenterOnSelectedObject();
                    break;
            }
        }
    }

    /// <summary>
    /// Like every action here, this ends with PopModalTo(null), whereas MenuScript's removal
    /// actions call PopModal.
    /// </summary>
    public void CenterOnGalacticCore()
    {
        OurGalaxy.instance.CenterOnGalacticCore();
        OurGalaxy.instance.PopModalTo(null);
    }

    public void CenterOnSun()
    {
        OurGalaxy.instance.CenterOnSun();
        OurGalaxy.instance.PopModalTo(null);
    }

    public void CenterOnSelectedObject()
    {
        OurGalaxy.instance.CenterOnSelectedObject();
        OurGalaxy.instance.PopModalTo(null);
    }

    public void OrientToEdge()
    {
        OurGalaxy.instance.OrientToEdge();
        OurGalaxy.instance.PopModalTo(null);
    }

    public void OrientToFace()
    {
        OurGalaxy.instance.OrientToFace();
        OurGalaxy.instance.PopModalTo(null);
    }

    public void ResetOrientation()
    {
        OurGalaxy.instance.ResetOrientation();
        OurGalaxy.instance.PopModalTo(null);
    }
}
