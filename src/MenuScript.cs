/*
 * Main menu panel: a clicked cell's CellScript index picks an action. Indexes 0 to 2 instantiate a
 * submenu prefab and pass it to PushModal. Indexes 3 to 5 remove stars, deep-sky objects or all
 * labels, then call PopModal.
 */
using UnityEngine;

public class MenuScript : PanelScript, IClickedDelegate
{
    public GameObject orientationPanelPrefab;
    public GameObject labelsPanelPrefab;
    public GameObject visibilityPanelPrefab;

    public override void CellClicked(GameObject cell)
    {
        // Assumes every clicked cell carries a CellScript; indexes outside 0 to 5 do nothing.
        int index = cell.GetComponent<CellScript>().index;
        switch (index)
        {
            case 0:
                OrientationClicked();
                break;
            case 1:
                LabelsClicked();
                break;
            case 2:
                VisibilityClicked();
                break;
            case 3:
                RemoveAllStarsClicked();
                break;
            case 4:
                RemoveAllDeepSkyObjectsClicked();
                break;
            case 5:
                RemoveAllLabelsClicked();
                break;
        }
    }

    public void OrientationClicked()
    {
        // Each click creates a fresh instance of the submenu prefab.
        var orientationPanelObj = Object.Instantiate(orientationPanelPrefab);
        OurGalaxy.instance.PushModal(orientationPanelObj);
    }

    public void LabelsClicked()
    {
        var labelsPanelObj = Object.Instantiate(labelsPanelPrefab);
        OurGalaxy.instance.PushModal(labelsPanelObj);
    }

    public void VisibilityClicked()
    {
        var visPanelObj = Object.Instantiate(visibilityPanelPrefab);
        OurGalaxy.instance.PushModal(visPanelObj);
    }

    public void RemoveAllStarsClicked()
    {
        // StarTypes holds only STAR_TYPE, so deep-sky objects are left in place.
        OurGalaxy.instance.RemoveAllDSOsOfType(DSO.StarTypes);
        OurGalaxy.instance.PopModal();
    }

    public void RemoveAllDeepSkyObjectsClicked()
    {
        OurGalaxy.instance.RemoveAllDSOsOfType(DSO.DeepSkyTypes);
        OurGalaxy.instance.PopModal();
    }

    /// <summary>
    /// Both label settings are switched off before RemoveAllLabels. The stored settings then match
    /// the cleared display, and MenuLabelsScript's Start shows those checkboxes unchecked.
    /// </summary>
    public void RemoveAllLabelsClicked()
    {
        OurGalaxy.settingsMgr.values.labelBrightStars = false;
        OurGalaxy.settingsMgr.values.labelDeepSky = false;
        OurGalaxy.instance.RemoveAllLabels();
        OurGalaxy.instance.PopModal();
    }
}
