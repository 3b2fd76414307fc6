using System;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Utility
{
    // Colours that graphics had before night vision turned them red.
    private static readonly ConditionalWeakTable<Graphic, object> DayColors = new ConditionalWeakTable<Graphic, object>();

    public static bool NightVision { get; set; }

    /// <summary>
    /// The red of the same brightness, keeping the alpha.
    /// </summary>
    public static Color NightVisionColor(Color color)
    {
        var brightness = Math.Max(color.r, Math.Max(color.g, color.b));
        return new Color(brightness, 0f, 0f, color.a);
    }

    /// <summary>
    /// Turns every graphic under obj red while NightVision is on, and back to its own colour when it
    /// is off.
    /// </summary>
    public static void ColorizeForNightVision(GameObject obj)
    {
        foreach (var graphic in obj.GetComponentsInChildren<Graphic>(true))
        {
            if (NightVision)
            {
                if (!DayColors.TryGetValue(graphic, out _))
                {
                    DayColors.Add(graphic, graphic.color);
                    graphic.color = NightVisionColor(graphic.color);
                }
            }
            else if (DayColors.TryGetValue(graphic, out var dayColor))
            {
                graphic.color = (Color)dayColor;
                DayColors.Remove(graphic);
            }
            if (graphic is TMP_Text tmp)
                tmp.overrideColorTags = NightVision;
        }
    }

    /// <summary>
    /// The galaxy view position of dso in light years: the Sun at (-26500, 0, -55.8), the galactic
    /// plane x-y and north toward -z.
    /// </summary>
    public static (float, float, float) Xyz(DSO dso)
    {
        var lon = Coords.ToRadians(dso.GalLon);
        var lat = Coords.ToRadians(dso.GalLat);
        var d = dso.Distance;
        var x = -26500f + (float)(d * Math.Cos(lat) * Math.Cos(lon));
        var y = (float)(d * Math.Cos(lat) * Math.Sin(lon));
        var z = -55.8f - (float)(d * Math.Sin(lat));
        return (x, y, z);
    }

    /// <summary>
    /// Radius, theta (angle in the x-y plane from x, in radians) and phi (angle from +z, in radians).
    /// </summary>
    public static (double, double, double) ConvertToSpherical(float x, float y, float z)
    {
        var r = Math.Sqrt(x * x + y * y + z * z);
        var theta = Math.Atan2(y, x);
        var phi = r > 0 ? Math.Acos(z / r) : Math.PI / 2;
        return (r, theta, phi);
    }

    public static float PixelScale()
    {
        return Math.Max(1f, Screen.dpi / 160f);
    }

    public static bool IsSmallScreen()
    {
        return Math.Min(Screen.width, Screen.height) / Screen.dpi < 3.5f;
    }

    public static bool IsMobile()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
    }

    public static void SetButtonEnabled(Button button, bool enabled)
    {
        button.interactable = enabled;
        var text = button.GetComponentInChildren<Text>();
        if (text != null)
            text.color = enabled ? Color.white : Color.gray;
    }

    /// <summary>
    /// The straight line through (x0, y0) and (x1, y1), at x.
    /// </summary>
    public static float LinearFunction(float x, float x0, float x1, float y0, float y1)
    {
        return y0 + (x - x0) * (y1 - y0) / (x1 - x0);
    }

    /// <summary>
    /// The index into the sky view's sprites: star, OB association, open cluster, emission,
    /// reflection and emission + reflection nebula, planetary nebula, globular cluster, galaxy.
    /// </summary>
    public static int DSOIndex(DSO dso)
    {
        switch (dso.Type)
        {
            case DSO.STAR_TYPE:
            case DSO.OB_ASSOC_TYPE:
            case DSO.OC_TYPE:
                return dso.Type;
            case DSO.DN_TYPE:
                if (dso.NebulaTypeStr == "R")
                    return 4;
                return dso.NebulaTypeStr == "E+R" ? 5 : 3;
            default:
                return dso.Type + 2;
        }
    }

    /// <summary>
    /// Height in pixels of the on-screen keyboard; there is none on this host.
    /// </summary>
    public static int GetKeyboardHeight(bool includeInput)
    {
        return 0;
    }
}
