/*
 * Shows the OB association view: a type search for that one type, then display around the sun with
 * deep-sky labels. Cell index 0 is the only cell handled.
 */
using System.Collections.Generic;
using UnityEngine;

public class ViewsOBAssocScript : ViewsScript
{
    private const int kOBAssociationType = DSO.OB_ASSOC_TYPE;

    /// <summary>
    /// Only index 0 does anything; other indexes and cells without a CellScript are ignored.
    /// </summary>
    public override void CellClicked(GameObject cell)
    {
        CellScript cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null)
        {
            int idx = cellScript.index;
            if (idx == 0)
                ShowAllOBAssociations();
        }
    }

    /// <summary>
    /// Sets no preferCommonNames value, so it keeps the SettingsValues starting value. Passes true
    /// to Show and then closes the modal stack.
    /// </summary>
    private void ShowSearchResults(List<DSO> searchResults)
    {
        OurGalaxy galaxy = OurGalaxy.instance;
        
        SettingsValues values = new SettingsValues();
        values.labelDeepSky = true;
        values.labelDeepSkyLimit = SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX;
        values.SetCameraPosition(-26.500002f, 0f, -26.402603f);
        values.SetCameraUpPosition(Vector3.up);

        values.SetTargetPositionFrom(galaxy.sunObj);
        galaxy.Show(searchResults, values, true);
        galaxy.PopModalTo(null);
    }
    
    public void ShowAllOBAssociations()
    {
        SearchParameters searchParams = new SearchParameters();
        searchParams.objectTypes = new int[]{kOBAssociationType};
        List<DSO> searchResults = Search.DoSearch(searchParams);
        ShowSearchResults(searchResults);
    }

    public void ShowAllOBAssociationsInfo()
    {
        ShowInfoPanel("All Stars", "Info/Builtin/OBAssociations/AllOBAssociations");
    }
}
