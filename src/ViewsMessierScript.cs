/*
 * Builds the Messier views: each selection scans the whole deep-sky database for objects that pass
 * IsMessier, with the typed views also matching one object type. Each selection goes to one of
 * five display helpers, which differ only in camera placement, target object, axes and the flag
 * passed to Show. After showing results, every helper calls PopModalTo(null). Each view has a
 * paired Info method that opens its text under "Info/Builtin/Messier".
 */
using System.Collections.Generic;
using UnityEngine;

public class ViewsMessierScript : ViewsScript
{
    private const int kOpenClusterType = DSO.OC_TYPE;
    private const int kDiffuseNebulaType = DSO.DN_TYPE;
    private const int kPlanetaryNebulaType = DSO.PN_TYPE;
    private const int kGlobularClusterType = DSO.GC_TYPE;
    private const int kGalaxyType = DSO.GLX_TYPE;

    private OurGalaxy _ourGalaxy;
    private SettingsMgr _settingsMgr;

    /// <summary>
    /// Caches the galaxy singleton. Every display helper reads _ourGalaxy, so Start must run before
    /// the first cell click.
    /// </summary>
    public void Start()
    {
        _ourGalaxy = OurGalaxy.instance;
        _settingsMgr = OurGalaxy.settingsMgr;
    }

    /// <summary>
    /// Maps cell indexes 0 to 5 to the six views in list order. Other indexes, and cells without a
    /// CellScript, are ignored.
    /// </summary>
    public override void CellClicked(GameObject cell)
    {
        CellScript cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null)
        {
            int idx = cellScript.index;
            switch (idx)
            {
                case 0: ShowAllMessierObjects(); break;
                case 1: ShowMessierOpenClusters(); break;
                case 2: ShowMessierDiffuseNebulae(); break;
                case 3: ShowMessierPlanetaryNebulae(); break;
                case 4: ShowMessierGlobularClusters(); break;
                case 5: ShowMessierGalaxies(); break;
            }
        }
    }

    /// <summary>
    /// Filters on IsMessier alone. A Messier object whose type is none of the five constants still
    /// appears here, but in none of the typed views.
    /// </summary>
    public void ShowAllMessierObjects()
    {
        List<DSO> searchResults = new List<DSO>();

        foreach (DSO obj in Database.DeepSkyObjects)
        {
            if (obj.IsMessier())
                searchResults.Add(obj);
        }

        ShowSearchResultsForAll(searchResults);
    }

    public void ShowAllMessierObjectsInfo()
    {
        ShowInfoPanel("All Messier Objects", "Info/Builtin/Messier/AllMessierObjects");
    }

    /// <summary>
    /// Each typed view walks the whole database and needs both the type match and IsMessier. The
    /// results keep database order.
    /// </summary>
    public void ShowMessierOpenClusters()
    {
        List<DSO> searchResults = new List<DSO>();

        foreach (DSO obj in Database.DeepSkyObjects) 
        {
            if (obj.Type == kOpenClusterType && obj.IsMessier())
                searchResults.Add(obj);
        }

        ShowSearchResults(searchResults);
    }

    public void ShowMessierOpenClustersInfo()
    {
        ShowInfoPanel("Messier Open Clusters", "Info/Builtin/Messier/MessierOpenClusters");
    }

    public void ShowMessierDiffuseNebulae()
    {
        List<DSO> searchResults = new List<DSO>();

        foreach (DSO obj in Database.DeepSkyObjects) 
        {
            if (obj.Type == kDiffuseNebulaType && obj.IsMessier())
                searchResults.Add(obj);
        }

        ShowSearchResults(searchResults);
    }

    public void ShowMessierDiffuseNebulaeInfo()
    {
        ShowInfoPanel("Messier Diffuse Nebulae", "Info/Builtin/Messier/MessierDiffuseNebulae");
    }

    public void ShowMessierPlanetaryNebulae()
    {
        List<DSO> searchResults = new List<DSO>();

        foreach (DSO obj in Database.DeepSkyObjects) 
        {
            if (obj.Type == kPlanetaryNebulaType && obj.IsMessier())
                searchResults.Add(obj);
        }

        // Planetary nebulae use their own helper, whose camera sits closer to the sun than in the
        // general helper.
        ShowSearchResultsForPN(searchResults);
    }

    public void ShowMessierPlanetaryNebulaeInfo()
    {
        ShowInfoPanel("Messier Planetary Nebulae", "Info/Builtin/Messier/MessierPlanetaryNebulae");
    }

    public void ShowMessierGlobularClusters()
    {
        List<DSO> searchResults = new List<DSO>();

        foreach (DSO obj in Database.DeepSkyObjects) 
        {
            if (obj.Type == kGlobularClusterType && obj.IsMessier())
                searchResults.Add(obj);
        }

        ShowSearchResultsForGC(searchResults);
    }

    public void ShowMessierGlobularClustersInfo()
    {
        ShowInfoPanel("Messier Globular Clusters", "Info/Builtin/Messier/MessierGlobularClusters");
    }

    public void ShowMessierGalaxies()
    {
        List<DSO> searchResults = new List<DSO>();

        foreach (DSO obj in Database.DeepSkyObjects) 
        {
            if (obj.Type == kGalaxyType && obj.IsMessier())
                searchResults.Add(obj);
        }

        ShowSearchResultsForGlx(searchResults);
    }

    public void ShowMessierGalaxiesInfo()
    {
        ShowInfoPanel("Messier Galaxies", "Info/Builtin/Messier/MessierGalaxies");
    }

    /// <summary>
    /// Default helper for open clusters and diffuse nebulae. It labels deep-sky objects up to the
    /// maximum label limit, uses catalogue names, places the camera at z -28.79 with world up, aims
    /// it at the sun object and passes false to Show.
    /// </summary>
    private void ShowSearchResults(List<DSO> searchResults)
    {
        SettingsValues values = new SettingsValues();
        values.labelDeepSky = true;
        values.labelDeepSkyLimit = SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX;
        values.preferCommonNames = false;
        values.SetCameraPosition(-26.926f, 0f, -28.79f);
        values.SetCameraUpPosition(Vector3.up);

        values.SetTargetPositionFrom(_ourGalaxy.sunObj);
        _ourGalaxy.Show(searchResults, values, false);
        _ourGalaxy.PopModalTo(null);
    }

    /// <summary>
    /// Same as ShowSearchResults except for camera z: -25 here instead of -28.79, so the camera
    /// starts nearer the sun.
    /// </summary>
    private void ShowSearchResultsForAll(List<DSO> searchResults)
    {
        SettingsValues values = new SettingsValues();
        values.labelDeepSky = true;
        values.labelDeepSkyLimit = SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX;
        values.preferCommonNames = false;
        values.SetCameraPosition(-26.926f, 0f, -25f);
        values.SetCameraUpPosition(Vector3.up);

        values.SetTargetPositionFrom(_ourGalaxy.sunObj);
        _ourGalaxy.Show(searchResults, values, false);
        _ourGalaxy.PopModalTo(null);
    }

    /// <summary>
    /// Camera z is -15, the nearest of the three sun-targeted helpers. The other settings match
    /// ShowSearchResults.
    /// </summary>
    private void ShowSearchResultsForPN(List<DSO> searchResults)
    {
        SettingsValues values = new SettingsValues();
        values.labelDeepSky = true;
        values.labelDeepSkyLimit = SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX;
        values.preferCommonNames = false;
        values.SetCameraPosition(-26.926f, 0f, -15f);
        values.SetCameraUpPosition(Vector3.up);

        values.SetTargetPositionFrom(_ourGalaxy.sunObj);
        _ourGalaxy.Show(searchResults, values, false);
        _ourGalaxy.PopModalTo(null);
    }

    /// <summary>
    /// Aims at the galaxy object rather than the sun. No up vector is set, so it keeps whatever
    /// SettingsValues starts with.
    /// </summary>
    private void ShowSearchResultsForGC(List<DSO> searchResults)
    {
        SettingsValues values = new SettingsValues();
        values.labelDeepSky = true;
        values.labelDeepSkyLimit = SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX;
        values.preferCommonNames = false;
        values.SetCameraPosition(0f, -165f, -5f);

        values.SetTargetPositionFrom(_ourGalaxy.galaxyObj);
        _ourGalaxy.Show(searchResults, values, false);
        _ourGalaxy.PopModalTo(null);
    }

    /// <summary>
    /// The only Messier helper that turns on axes and passes true to Show. Its camera sits at a
    /// large fixed offset and aims at the galaxy object.
    /// </summary>
    private void ShowSearchResultsForGlx(List<DSO> searchResults)
    {
        SettingsValues values = new SettingsValues();
        values.labelDeepSky = true;
        values.labelDeepSkyLimit = SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX;
        values.preferCommonNames = false;
        values.showAxes = true;
        values.SetCameraPosition(-8884.353f, -98759.27f, -17879.04f);

        values.SetTargetPositionFrom(_ourGalaxy.galaxyObj);
        _ourGalaxy.Show(searchResults, values, true);
        _ourGalaxy.PopModalTo(null);
    }
}
