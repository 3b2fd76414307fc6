/*
 * Shows every galaxy, each labeled and with axes drawn, from far outside the Milky Way when the
 * first cell of the list is clicked. It can also open the text that describes them.
 */
using UnityEngine;

public class ViewsGalaxiesScript : ViewsScript
{
    public override void CellClicked(GameObject cell)
    {
        var cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null && cellScript.index == 0)
            ShowAllGalaxies();
    }

    /// <summary>
    /// Looks at the Milky Way from far enough away to see its neighbours, each labeled.
    /// </summary>
    public void ShowAllGalaxies()
    {
        var galaxy = OurGalaxy.instance;
        // Only the type bound is set, so every galaxy is included whatever its distance or
        // magnitude.
        var searchResults = Search.DoSearch(new SearchParameters {objectTypes = new[] {DSO.GLX_TYPE}});

        var values = new SettingsValues();
        values.labelDeepSky = true;
        values.labelDeepSkyLimit = SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX;
        values.showAxes = true;
        // The up vector is not set here, so the SettingsValues default of (0, 0, -1), toward
        // galactic north, is kept.
        values.SetCameraPosition(-8884.353f, -98759.27f, -17879.04f);
        values.SetTargetPositionFrom(galaxy.galaxyObj);
        galaxy.Show(searchResults, values, true);
        galaxy.PopModalTo(null);
    }

    public void ShowAllGalaxiesInfo()
    {
        ShowInfoPanel("All Galaxies", "Info/Builtin/Galaxies/AllGalaxies");
    }
}
