/*
 * Builds the globular cluster views: a cell index or a direct call picks a selection, that
 * selection is built from the deep-sky object database, and ShowSearchResults hands it to the
 * galaxy with a fixed camera and then closes the modal stack. Selections come from a type search,
 * a metallicity filter, a fixed name list, or that type search minus the name list. Each view has
 * a matching Info method that opens its text under "Info/Builtin/GlobularClusters".
 */
using System.Collections.Generic;
using UnityEngine;

public class ViewsGlobularClustersScript : ViewsScript
{
    private const int kGlobularClusterType = DSO.GC_TYPE;
    private const float kNoMetallicity = DSO.UNKNOWN_METALLICITY;
    /// <summary>
    /// Globulars with known metallicity are split here: a value of -0.8 or more lands in the high
    /// list and anything below lands in the low list, so -0.8 itself counts as high.
    /// </summary>
    private const double kMetallicityThreshold = -0.8;

    private OurGalaxy _ourGalaxy;
    private SettingsMgr _settingsMgr;

    /// <summary>
    /// Caches the galaxy singleton. ShowAllGlobularClusters and ShowSearchResults read _ourGalaxy,
    /// so Start must have run before any cell is clicked.
    /// </summary>
    public void Start()
    {
        _ourGalaxy = OurGalaxy.instance;
        _settingsMgr = OurGalaxy.settingsMgr;
    }

    /// <summary>
    /// Maps cell indexes 0 to 4 to the five views in list order. Other indexes, and cells without a
    /// CellScript, do nothing.
    /// </summary>
    public override void CellClicked(GameObject cell)
    {
        CellScript cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null)
        {
            int idx = cellScript.index;
            switch (idx)
            {
                case 0: ShowAllGlobularClusters(); break;
                case 1: ShowHighMetallicityGlobulars(); break;
                case 2: ShowLowMetallicityGlobulars(); break;
                case 3: ShowCoreCollapsedGlobulars(); break;
                case 4: ShowNonCoreCollapsedGlobulars(); break;
            }
        }
    }

    public void ShowAllGlobularClusters()
    {
        SearchParameters searchParams = new SearchParameters();
        searchParams.objectTypes = new int[]{kGlobularClusterType};
        List<DSO> searchResults = Search.DoSearch(searchParams);
        ShowSearchResults(searchResults);

        // Selection happens after the results are shown. SelectDSO is called for every result
        // whose name components contain "NGC 6205", and no call is made if none match.
        foreach (DSO selobj in searchResults)
        {
            if (selobj.NameComps.Contains("NGC 6205"))
            {
                _ourGalaxy.SelectDSO(selobj);
            }
        }
    }

    public void ShowAllGlobularClustersInfo()
    {
        ShowInfoPanel("All Globular Clusters", "Info/Builtin/GlobularClusters/AllGlobulars");
    }

    public void ShowHighMetallicityGlobulars()
    {
        List<DSO> searchResults = new List<DSO>();

        foreach (DSO obj in Database.DeepSkyObjects)
        {
            // Objects with unknown metallicity fail this test and also fail the matching test in
            // the low view, so they appear in neither list.
            if (obj.Type == kGlobularClusterType &&
                obj.Metallicity != kNoMetallicity &&
                obj.Metallicity >= kMetallicityThreshold)
                searchResults.Add(obj);
        }

        ShowSearchResults(searchResults);
    }

    public void ShowHighMetallicityGlobularsInfo()
    {
        ShowInfoPanel("High Metallicity Globulars", "Info/Builtin/GlobularClusters/HighMetallicityGlobulars");
    }

    public void ShowLowMetallicityGlobulars()
    {
        List<DSO> searchResults = new List<DSO>();

        foreach (DSO obj in Database.DeepSkyObjects)
        {
            if (obj.Type == kGlobularClusterType &&
                obj.Metallicity != kNoMetallicity &&
                obj.Metallicity < kMetallicityThreshold)
                searchResults.Add(obj);
        }
                
        ShowSearchResults(searchResults);        
    }

    public void ShowLowMetallicityGlobularsInfo()
    {
        ShowInfoPanel("Low Metallicity Globulars", "Info/Builtin/GlobularClusters/LowMetallicityGlobulars");
    }

    public void ShowCoreCollapsedGlobulars()
    {
        // The view is built purely from the collapsedCore names, with no type filter, so it
        // contains whatever FindObjectsByName returns for them.
        List<DSO> searchResults = Search.FindObjectsByName(collapsedCore);
        ShowSearchResults(searchResults);
    }

    public void ShowCoreCollapsedGlobularsInfo()
    {
        ShowInfoPanel("Core-Collapsed Globulars", "Info/Builtin/GlobularClusters/CoreCollapsedGlobulars");
    }

    public void ShowNonCoreCollapsedGlobulars()
    {
        SearchParameters searchParams = new SearchParameters();
        searchParams.objectTypes = new int[] { kGlobularClusterType };

        List<DSO> searchResults = Search.DoSearch(searchParams);

        // Builds the globular list and then subtracts the core-collapsed list from it by equality.
        List <DSO> coreCollapsedList = Search.FindObjectsByName(collapsedCore);

        // remove any search results that are core collapsed globulars
        foreach (DSO collapsed in coreCollapsedList)
        {
            // For each collapsed object, only the first equal entry is removed. The break stops
            // the scan right after RemoveAt, so the shifted indexes are never read. Names that
            // match no globular remove nothing.
            for(int i = 0; i < searchResults.Count; i++)
            {
                DSO nonCollapsed = searchResults[i];
                if (collapsed.Equals(nonCollapsed))
                {
                    searchResults.RemoveAt(i);
                    break;
                }
            }
        }
        
        ShowSearchResults(searchResults);
    }

    public void ShowNonCoreCollapsedGlobularsInfo()
    {
        ShowInfoPanel("Non Core-Collapsed Globulars", "Info/Builtin/GlobularClusters/NonCoreCollapsedGlobulars");
    }

    /// <summary>
    /// Shared display step: catalogue names instead of common names, and a fixed camera offset
    /// aimed at the galaxy object. Show is called with true, then PopModalTo(null) closes the modal
    /// stack.
    /// </summary>
    private void ShowSearchResults(List<DSO> searchResults)
    {
        SettingsValues values = new SettingsValues();
        values.preferCommonNames = false;
        values.SetCameraPosition(0f, -190f, -5f);
        values.SetTargetPositionFrom(_ourGalaxy.galaxyObj);
        _ourGalaxy.Show(searchResults, values, true);
        _ourGalaxy.PopModalTo(null);
    }

    /// <summary>
    /// The name list behind both core-collapsed views. Changing it changes the core-collapsed view
    /// and the non-core-collapsed view together.
    /// </summary>
    private string[] collapsedCore = 
    { 
        "NGC 362", "NGC 1904", "NGC 5946", "NGC 6256", "NGC 6266", "NGC 6284", "NGC 6293", "NGC 6325", "NGC 6342", 
        "NGC 6355", "NGC 6380", "NGC 6397", "NGC 6453", "NGC 6522", "NGC 6541", "NGC 6544", "NGC 6558", "NGC 6624", 
        "NGC 6642", "NGC 6681", "NGC 6723", "NGC 6752", "NGC 7078", "NGC 7099", "Terzan 1", "Terzan 2", "Terzan 6", 
        "Terzan 9", "HP 1" 
    };

}
