/*
 * Shows all diffuse nebulae, each labeled, from above the galactic plane near the Sun when the
 * first cell of the list is clicked. It can also open the text that describes them.
 */
using UnityEngine;

public class ViewsDiffuseNebulaeScript : ViewsScript
{
    public override void CellClicked(GameObject cell)
    {
        var cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null && cellScript.index == 0)
            ShowAllDiffuseNebulae();
    }

    /// <summary>
    /// Looks down on the plane around the Sun, with every nebula labeled.
    /// </summary>
    public void ShowAllDiffuseNebulae()
    {
        var galaxy = OurGalaxy.instance;
        // Only the type bound is set, so no age, magnitude or distance bound limits the results.
        var searchResults = Search.DoSearch(new SearchParameters {objectTypes = new[] {DSO.DN_TYPE}});

        var values = new SettingsValues();
        values.labelDeepSky = true;
        values.labelDeepSkyLimit = SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX;
        // A z of -12 puts the camera on the galactic north side, since north is toward -z, with +y
        // as the screen's up.
        values.SetCameraPosition(-26.500002f, 0f, -12f);
        values.SetCameraUpPosition(Vector3.up);
        values.SetTargetPositionFrom(galaxy.sunObj);
        galaxy.Show(searchResults, values, true);
        galaxy.PopModalTo(null);
    }

    public void ShowAllDiffuseNebulaeInfo()
    {
        ShowInfoPanel("All Diffuse Nebulae", "Info/Builtin/DiffuseNebulae/AllDiffuseNebulae");
    }
}
