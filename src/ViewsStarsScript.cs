/*
 * Offers the star views: all stars, stars with maxMag 3, stars within maxDist 100, stars split by
 * metallicity at -0.5, and a constellation sub-panel. Each view builds a list of stars, from
 * Search or by scanning Database.DeepSkyObjects, and passes it with a ViewType to
 * ShowSearchResults, which picks the camera and shows the result. The first three views then write
 * bright-star label settings into the live settings and call UpdateDSOLabels, in that order, after
 * Show.
 */
using System.Collections.Generic;
using UnityEngine;

public class ViewsStarsScript : ViewsScript
{
    /// <summary>
    /// Opened as a modal by cell index 5.
    /// </summary>
    public GameObject constViewsPanelPrefab;

    // Other scripts
    private OurGalaxy _ourGalaxy;
    private SettingsMgr _settingsMgr;

    /// <summary>
    /// Chooses the camera in ShowSearchResults; the high and low metallicity views share one.
    /// </summary>
    private enum ViewType
    {
        AllStars, BrightStars, NearbyStars, HighMetallicityStars, LowMetallicityStars
    }

    /// <summary>
    /// Indices 0 to 4 follow the ViewType order, and 5 opens constellations; any other index does
    /// nothing.
    /// </summary>
    public override void CellClicked(GameObject cell)
    {
        var cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null)
        {
            switch (cellScript.index)
            {   
                case 0:
                    ShowAllStars();
                    break;
                case 1:
                    ShowBrightStars();
                    break;
                case 2:
                    ShowNearbyStars();
                    break;
                case 3:
                    ShowHighMetallicityStars();
                    break;
                case 4:
                    ShowLowMetallicityStars();
                    break;
                case 5:
                    ShowConstellationViewsPanel();
                    break;
            }
        }
    }

    public void Start()
    {
        _ourGalaxy = OurGalaxy.instance;
        _settingsMgr = OurGalaxy.settingsMgr;
    }

    /// <summary>
    /// Starts from new SettingsValues. The first three views turn on axes and place the camera at a
    /// fixed point aimed at the Sun, while the metallicity views show the thin disk from a camera
    /// at y -69.9.
    /// </summary>
    void ShowSearchResults(List<DSO> searchResults, ViewType viewType)
    {
        var settings = new SettingsValues();
        if (viewType == ViewType.AllStars)
        {
            settings.showAxes = true;
            settings.SetCameraPosition(-26.684557f, -1.4129473f, -0.3329606f);
            settings.SetTargetPositionFrom(_ourGalaxy.sunObj);
        }
        else if (viewType == ViewType.BrightStars)
        {
            settings.showAxes = true;
            settings.SetCameraPosition(-26.435724f, -1.0096066f, -0.15820436f);
            settings.SetTargetPositionFrom(_ourGalaxy.sunObj);
        }
        else if (viewType == ViewType.NearbyStars)
        {
            settings.showAxes = true;
            settings.SetCameraPosition(-26.487494f, -0.17995611f, -0.087052405f);
            settings.SetTargetPositionFrom(_ourGalaxy.sunObj);
        }
        else if (viewType == ViewType.HighMetallicityStars || viewType == ViewType.LowMetallicityStars)
        {
            settings.showThinDisk = true;
            settings.SetCameraPosition(-26.500002f, -69.90038f, -0.001f);
            // The target takes the Sun's x, 0 for y and the galaxy's z, so both metallicity views
            // look at the same point.
            settings.SetTargetPosition(_ourGalaxy.sunObj.transform.position.x, 0,
                _ourGalaxy.galaxyObj.transform.position.z);
        }

        _ourGalaxy.Show(searchResults, settings, true);
        _ourGalaxy.PopModalTo(null);
    }

    public void ShowAllStars()
    {
        var searchParams = new SearchParameters {objectTypes = new[] {DSO.STAR_TYPE}};
        var searchResults = Search.DoSearch(searchParams);
        ShowSearchResults(searchResults, ViewType.AllStars);

        // The label limit is written to the live settings manager after Show, then applied to the
        // star types; it is magnitude 1.5 here and 2 in the other two views.
        _settingsMgr.values.labelBrightStars = true;
        _settingsMgr.values.labelBrightStarsLimit = 1.5f; // Magnitude 
        _ourGalaxy.UpdateDSOLabels(DSO.StarTypes);
    }
    
    public void ShowAllStarsInfo()
    {
        ShowInfoPanel("All Stars", "Info/Builtin/Stars/AllStars");
    }

    public void ShowBrightStars()
    {
        // maxMag 3 narrows the all-stars search to bright stars.
        var searchParams = new SearchParameters { objectTypes = new[] {DSO.STAR_TYPE}, maxMag = 3};
        var searchResults = Search.DoSearch(searchParams);
        ShowSearchResults(searchResults, ViewType.BrightStars);
            
        _settingsMgr.values.labelBrightStars = true;
        _settingsMgr.values.labelBrightStarsLimit = 2f; // Magnitude
        _ourGalaxy.UpdateDSOLabels(DSO.StarTypes);

        // Select Deneb
        foreach (var result in searchResults)
        {
            // Each bright star whose name parts contain "Deneb" is passed to SelectDSO, and if
            // none matches, nothing is selected.
            if (result.NameComps.Contains("Deneb"))
            {
                _ourGalaxy.SelectDSO(result);
            }
        }
    }
    
    public void ShowBrightStarsInfo()
    {
        ShowInfoPanel("Bright Stars", "Info/Builtin/Stars/BrightStars");
    }

    public void ShowNearbyStars()
    {
        // maxDist 100 keeps only stars within that distance.
        var searchParams = new SearchParameters {objectTypes = new[] {DSO.STAR_TYPE}, maxDist = 100};
        var searchResults = Search.DoSearch(searchParams);
        ShowSearchResults(searchResults, ViewType.NearbyStars);
        
        _settingsMgr.values.labelBrightStars = true;
        _settingsMgr.values.labelBrightStarsLimit = 2f; // Magnitude 
        _ourGalaxy.UpdateDSOLabels(DSO.StarTypes);
    }
    
    public void ShowNearbyStarsInfo()
    {
        ShowInfoPanel("Nearby Stars", "Info/Builtin/Stars/NearbyStars");
    }

    public void ShowHighMetallicityStars()
    {
        var searchResults = new List<DSO>();
        foreach (var dso in Database.DeepSkyObjects)
        {
            // Stars of unknown metallicity are left out of both lists.
            // Otherwise -0.5 counts as high and -0.51 as low, so each star lands in exactly one
            // list.
            if (dso.Type == DSO.STAR_TYPE && dso.Metallicity != DSO.UNKNOWN_METALLICITY && dso.Metallicity >= -0.5f)
            {
                searchResults.Add(dso);
            }
        }
        ShowSearchResults(searchResults, ViewType.HighMetallicityStars);
    }
    
    public void ShowHighMetallicityStarsInfo()
    {
        ShowInfoPanel("High Metallicity Stars", "Info/Builtin/Stars/HighMetallicityStars");
    }
    
    public void ShowLowMetallicityStars()
    {
        // Keeps stars of known metallicity below -0.5, which is the complement of the high list.
        var searchResults = new List<DSO>();
        foreach (var dso in Database.DeepSkyObjects)
        {
            if (dso.Type == DSO.STAR_TYPE && dso.Metallicity != DSO.UNKNOWN_METALLICITY && dso.Metallicity < -0.5f)
            {
                searchResults.Add(dso);
            }
        }
        ShowSearchResults(searchResults, ViewType.LowMetallicityStars);
    }
    
    public void ShowLowMetallicityStarsInfo()
    {
        ShowInfoPanel("Low Metallicity Stars", "Info/Builtin/Stars/LowMetallicityStars");
    }
    
    /// <summary>
    /// Unlike the other cells, this opens a panel and shows no search result.
    /// </summary>
    public void ShowConstellationViewsPanel()
    {
        var panel = Instantiate(constViewsPanelPrefab);
        OurGalaxy.instance.PushModal(panel);
    }
    
    public void ShowConstellationViewsInfo()
    {
        ShowInfoPanel("Constellations", "Info/Builtin/Stars/Constellations");
    }
}
