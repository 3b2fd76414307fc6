/*
 * Builds the open cluster views: all clusters, clusters split by age bounds given to the search,
 * and clusters split by metallicity with a manual database scan. Every view is shown through
 * ShowSearchResults, which aims the camera at the sun from a height that depends on screen size.
 * Each view has an Info method that opens its text under "Info/Builtin/OpenClusters".
 */
using System.Collections.Generic;
using UnityEngine;

public class ViewsOpenClustersScript : ViewsScript
{
    private const int kOpenClusterType = DSO.OC_TYPE;
    private const float kNoMetallicity = DSO.UNKNOWN_METALLICITY;
    /// <summary>
    /// Clusters with known metallicity at 0 or above go to the high view and negative ones go to
    /// the low view. Unknown values, marked by kNoMetallicity, go to neither.
    /// </summary>
    private const float kMetallicityThreshold = 0f;
    private const double kAgeThreshold = 100;

    /// <summary>
    /// Maps cell indexes 0 to 4 to the five views in list order. Other indexes do nothing.
    /// </summary>
    public override void CellClicked(GameObject cell)
    {
        CellScript cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null)
        {
            int idx = cellScript.index;
            switch (idx)
            {
                case 0: ShowAllOpenClusters(); break;
                case 1: ShowYoungOpenClusters(); break;
                case 2: ShowOldOpenClusters(); break;
                case 3: ShowHighMetallicityClusters(); break;
                case 4: ShowLowMetallicityClusters(); break;
            }
        }
    }

    /// <summary>
    /// Puts the camera at the sun's x with y -70 on small screens or -95 otherwise, and z 0. For
    /// example, with the sun at x = 5 on a large screen the camera sits at (5, -95, 0), looking at
    /// the sun.
    /// </summary>
    private void ShowSearchResults(List<DSO> searchResults)
    {
        OurGalaxy galaxy = OurGalaxy.instance;

        SettingsValues values = new SettingsValues();
        float zoomOut = Utility.IsSmallScreen() ? -70f : -95f;
        values.SetCameraPosition(galaxy.sunObj.transform.position.x, zoomOut, 0f);
        values.SetTargetPositionFrom(galaxy.sunObj);
        galaxy.Show(searchResults, values, true);
        galaxy.PopModalTo(null);
    }
    
    public void ShowAllOpenClusters()
    {
        SearchParameters searchParams = new SearchParameters();
        searchParams.objectTypes = new int[]{kOpenClusterType};
        List<DSO> searchResults = Search.DoSearch(searchParams);
        ShowSearchResults(searchResults);
    }

    public void ShowAllOpenClustersInfo()
    {
        ShowInfoPanel("All Open Clusters", "Info/Builtin/OpenClusters/AllOpenClusters");
    }

    /// <summary>
    /// kAgeThreshold of 100 is passed as maxAge, while the old view passes 2000 as minAge. The gap
    /// between the two values belongs to neither view.
    /// </summary>
    public void ShowYoungOpenClusters()
    {
        SearchParameters searchParams = new SearchParameters();
        searchParams.objectTypes = new int[]{kOpenClusterType};
        searchParams.maxAge = kAgeThreshold;
        List<DSO> searchResults = Search.DoSearch(searchParams);
        ShowSearchResults(searchResults);
    }

    public void ShowYoungOpenClustersInfo()
    {
        ShowInfoPanel("Young Open Clusters", "Info/Builtin/OpenClusters/YoungOpenClusters");
    }

    public void ShowOldOpenClusters()
    {
        SearchParameters searchParams = new SearchParameters();
        searchParams.objectTypes = new int[]{kOpenClusterType};
        searchParams.minAge = 2000;
        List<DSO> searchResults = Search.DoSearch(searchParams);
        ShowSearchResults(searchResults);
    }

    public void ShowOldOpenClustersInfo()
    {
        ShowInfoPanel("Old Open Clusters", "Info/Builtin/OpenClusters/OldOpenClusters");
    }

    /// <summary>
    /// This view scans the database directly rather than using SearchParameters, so the check for
    /// unknown metallicity can be applied before the threshold test.
    /// </summary>
    public void ShowHighMetallicityClusters()
    {
        List<DSO> searchResults = new List<DSO>();

        foreach (DSO obj in Database.DeepSkyObjects)
        {
            if (obj.Type == kOpenClusterType &&
                obj.Metallicity != kNoMetallicity &&
                obj.Metallicity >= kMetallicityThreshold)
                searchResults.Add(obj);
        }

        ShowSearchResults(searchResults);
    }

    public void ShowHighMetallicityClustersInfo()
    {
        ShowInfoPanel("High Metallicity Clusters", "Info/Builtin/OpenClusters/HighMetallicityClusters");
    }

    public void ShowLowMetallicityClusters()
    {
        List<DSO> searchResults = new List<DSO>();

        foreach (DSO obj in Database.DeepSkyObjects)
        {
            if (obj.Type == kOpenClusterType &&
                obj.Metallicity != kNoMetallicity &&
                obj.Metallicity < kMetallicityThreshold)
                searchResults.Add(obj);
        }
                
        ShowSearchResults(searchResults);        
    }

    public void ShowLowMetallicityClustersInfo()
    {
        ShowInfoPanel("Low Metallicity Clusters", "Info/Builtin/OpenClusters/LowMetallicityClusters");
    }
}
