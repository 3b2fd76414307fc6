/*
 * Offers two planetary nebula views: every object of DSO.PN_TYPE, or only those passing maxMag 10.
 * Each cell runs a search and hands the list to ShowSearchResults, which builds fresh settings,
 * shows both and then calls PopModalTo(null).
 */
using System.Collections.Generic;
using UnityEngine;

public class ViewsPlanetaryNebulaeScript : ViewsScript
{
    // Other scripts
    OurGalaxy _ourGalaxy;
    SettingsMgr _settingsMgr;

    /// <summary>
    /// Caches the OurGalaxy instance and the settings manager; ShowSearchResults reads _ourGalaxy,
    /// so Start must run before any cell click.
    /// </summary>
    public void Start()
    {
        _ourGalaxy = OurGalaxy.instance;
        _settingsMgr = OurGalaxy.settingsMgr;
    }

    /// <summary>
    /// Index 0 shows all planetary nebulae and 1 the bright ones; other indices do nothing.
    /// </summary>
    public override void CellClicked(GameObject cell)
    {
        var cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null)
        {
            switch (cellScript.index)
            {
                case 0:
                    ShowAllPlanetaryNebulae();
                    break;
                case 1:
                    ShowBrightPlanetaryNebulae();
                    break;
            }
        }
    }

    public void ShowAllPlanetaryNebulae()
    {
        var searchParams = new SearchParameters {objectTypes = new[] {DSO.PN_TYPE}};
        var searchResults = Search.DoSearch(searchParams);
        ShowSearchResults(searchResults);
    }

    public void ShowAllPlanetaryNebulaeInfo()
    {
        ShowInfoPanel("All Planetary Nebulae", "Info/Builtin/PlanetaryNebulae/AllPlanetaryNebulae");
    }

    public void ShowBrightPlanetaryNebulae()
    {
        // Same search as ShowAllPlanetaryNebulae, narrowed by maxMag 10.
        var searchParams = new SearchParameters {objectTypes = new[] {DSO.PN_TYPE}, maxMag = 10};
        var searchResults = Search.DoSearch(searchParams);
        ShowSearchResults(searchResults);
    }

    public void ShowBrightPlanetaryNebulaeInfo()
    {
        ShowInfoPanel("Bright Planetary Nebulae", "Info/Builtin/PlanetaryNebulae/BrightPlanetaryNebulae");
    }

    /// <summary>
    /// Starts from new settings with deep-sky labels at the top limit and axes on. The camera is placed
    /// at a fixed point aimed at the Sun, so the result does not depend on the previous view.
    /// </summary>
    void ShowSearchResults(List<DSO> searchResults)
    {
        var settings = new SettingsValues
        {
            labelDeepSky = true,
            labelDeepSkyLimit = SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX,
            showAxes = true
        };
        settings.SetCameraPosition(-24.845188f, -9.751844f, -2.0016353f);
        settings.SetTargetPositionFrom(_ourGalaxy.sunObj);

        // The results and the new settings are shown together before the modal stack is popped.
        _ourGalaxy.Show(searchResults, settings, true);
        _ourGalaxy.PopModalTo(null);
    }
}
