/*
 * Shows one part of the galaxy's structure per cell, aimed at the galaxy object from a camera on
 * the y axis. The disks and bulge show no objects, the stellar halo adds globular clusters, and
 * the dark matter halo adds labeled galaxies, each halo view with the camera farther out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ViewsStructureScript : ViewsScript
{
    // Other scripts
    OurGalaxy _ourGalaxy;
    SettingsMgr _settingsMgr;

    /// <summary>
    /// Caches the OurGalaxy instance; CellClicked reads galaxyObj from it.
    /// </summary>
    public void Start()
    {
        _ourGalaxy = OurGalaxy.instance;
        _settingsMgr = OurGalaxy.settingsMgr;
    }

    public override void CellClicked(GameObject cell)
    {
        var cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null)
        {
            int index = cellScript.index;
    
            // Stays empty, so no objects are shown, unless index 3 or 4 fills it.
            var searchResults = new List<DSO>();
            var settings = new SettingsValues();
            settings.SetTargetPositionFrom(_ourGalaxy.galaxyObj);
            // Both branches give the camera (0, -150, 0), and only indices 3 and 4 change cameraY.
            if (Utility.IsSmallScreen())
            {
                settings.cameraX = 0;
                settings.cameraY = -150;
                settings.cameraZ = 0;
            } else {
                settings.cameraX = 0;
                settings.cameraY = -150;
                settings.cameraZ = 0;
            }
            // Index 0 is the thin disk, 1 the thick disk and 2 the bulge; an index above 4 shows
            // the default camera with no component.
            switch (index)
            {
                case 0:
                    settings.showThinDisk = true;
                    break;
                case 1:
                    settings.showThickDisk = true;
                    break;
                case 2:
                    settings.showGalacticBulge = true;
                    break;
                case 3:
                    settings.showStellarHalo = true;
                    // Camera at -180, with every globular cluster shown alongside the stellar
                    // halo.
                    settings.cameraY = -180;
                    var sp = new SearchParameters {objectTypes = new[] {DSO.GC_TYPE}};
                    searchResults = Search.DoSearch(sp);
                    break;
                case 4:
                    settings.showDarkMatterHalo = true;
                    // Camera at -820, with deep-sky labels at the top limit for the galaxies found
                    // below.
                    settings.cameraY = -820;
                    settings.labelDeepSky = true;
                    settings.labelDeepSkyLimit = SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX;
                    // maxDist 300000 limits the galaxies shown around the dark matter halo.
                    var sp1 = new SearchParameters {objectTypes = new[] {DSO.GLX_TYPE}, maxDist = 300000};
                    searchResults = Search.DoSearch(sp1);
                    break;
            }
            _ourGalaxy.Show(searchResults, settings, true);
            _ourGalaxy.PopModalTo(null);
        }
    }
    
    public void ShowThinDiskInfo()
    {
        ShowInfoPanel("Thin Disk", "Info/Builtin/Structure/ThinDisk");
    }
    
    public void ShowThickDiskInfo()
    {
        ShowInfoPanel("Thick Disk", "Info/Builtin/Structure/ThickDisk");
    }
    
    public void ShowGalacticBulgeInfo()
    {
        ShowInfoPanel("Galactic Bulge", "Info/Builtin/Structure/GalacticBulge");
    }

    public void ShowStellarHaloInfo()
    {
        ShowInfoPanel("Stellar Halo", "Info/Builtin/Structure/StellarHalo");
    }
    public void ShowDarkMatterHaloInfo()
    {
        ShowInfoPanel("Dark Matter Halo", "Info/Builtin/Structure/DarkMatterHalo");
    }
}
