/*
 * Holds one view's state as plain fields: what is labeled and shown, the sky view offset and
 * scale, the selected object, the camera position and up vector, the target and the saved objects.
 * Callers build one and change only the fields they need from the defaults. They then hand it on,
 * as the Views scripts do with OurGalaxy.Show.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Everything a view keeps: camera, target, labels, structure shown, sky view and its objects.
/// </summary>
public class SettingsValues
{
    public string infoStr = "";
    public float cameraFieldOfView = 60f;
    public bool labelArms;
    public bool labelBrightStars;
    public float labelBrightStarsLimit = 2f;
    public bool labelDeepSky;
    public float labelDeepSkyLimit = 10f;
    public bool preferCommonNames = true;
    public bool scaleDSOs;
    public bool showAxes;
    public bool showConstellationLabelsGV;
    public bool showConstellationLabelsSV;
    public bool showConstellationSectors;
    public bool showDarkMatterHalo;
    public bool showGalacticBulge;
    public bool showingSkyView;
    public bool showStellarHalo;
    public bool showThickDisk;
    public bool showThinDisk;
    public float skyViewUserOffsetX;
    public float skyViewUserOffsetY;
    public float skyViewUserScale = 1f;
    public string selectedDSO = "";
    // The default camera looks at the galaxy's center from below the plane, up toward galactic north.
    public float cameraX;
    public float cameraY = -150f;
    public float cameraZ;
    public float cameraUpX;
    public float cameraUpY;
    /// <summary>
    /// An up of (0, 0, -1) points toward galactic north, which Utility.Xyz places toward -z.
    /// </summary>
    public float cameraUpZ = -1f;
    public float targetX;
    public float targetY;
    public float targetZ;
    /// <summary>
    /// Starts as an empty list rather than null, so callers can add to it at once.
    /// </summary>
    public List<SavedDSO> savedDSOs = new List<SavedDSO>();

    public void SetCameraPosition(float x, float y, float z)
    {
        cameraX = x;
        cameraY = y;
        cameraZ = z;
    }

    public void SetCameraUpPosition(Vector3 up)
    {
        cameraUpX = up.x;
        cameraUpY = up.y;
        cameraUpZ = up.z;
    }

    public void SetTargetPosition(float x, float y, float z)
    {
        targetX = x;
        targetY = y;
        targetZ = z;
    }

    /// <summary>
    /// The world position is read once, at the call, and copied into three floats, so later moves
    /// of obj leave the stored target unchanged.
    /// </summary>
    public void SetTargetPositionFrom(GameObject obj)
    {
        var p = obj.transform.position;
        SetTargetPosition(p.x, p.y, p.z);
    }
}
