/*
 * Converts sky positions between text and degrees, and from equatorial to galactic coordinates.
 * Coords holds right ascension and declination in degrees. The parse methods turn space-separated
 * sexagesimal strings into degrees, and the format methods turn degrees back into strings; right
 * ascension is read and written in hours at 15 degrees per hour. CoordsTransform precesses a copy
 * of a position back 50 years, then rotates it into galactic longitude and latitude.
 */
using System;
using System.Globalization;

public class Coords
{
    public Coords(double ra, double dec)
    {
        RA = ra;
        Dec = dec;
    }
    // These are in degrees.
    public double RA { get; set; }
    public double Dec { get; set; }

    /// <summary>
    /// A leading minus is stripped and applied to the whole sum, so minutes and seconds add to the
    /// magnitude. Any part that is missing or fails to parse counts as 0.
    /// </summary>
    public static float ParseDecStr(string decStr)
    {
        var invariantCulture = CultureInfo.InvariantCulture;

        float dec = 0f;
        bool neg = false;
        var str = decStr;
        if (str.StartsWith("-"))
        {
            str = str.Substring(1);
            neg = true;
        }
        var comps = str.Split(' ');
        var symbols = new char[] { 'º', '\'', '"' };
        float d0 = 0f;
        float d1 = 0f;
        float d2 = 0f;
        if (comps.Length > 0)
        {
            float.TryParse(comps[0].Trim(symbols), NumberStyles.Any, invariantCulture, out d0);
        }
        if (comps.Length > 1)
        {
            float.TryParse(comps[1].Trim(symbols), NumberStyles.Any, invariantCulture, out d1);
        }
        if (comps.Length > 2)
        {
            float.TryParse(comps[2].Trim(symbols), NumberStyles.Any, invariantCulture, out d2);
        }
        // Example: -10º 30' 36" gives 10 + 30/60 + 36/3600 = 10.51, which is returned as -10.51.
        dec = d0 + d1/60f + d2/3600f;
        if (neg)
        {
            dec = -dec;
        }
        return dec;
    }

    /// <summary>
    /// Reads up to three parts as hours, minutes and seconds with their letter suffixes trimmed,
    /// then multiplies by 15 to get degrees. For example, 12h 30m 0s gives 12.5 hours, which is
    /// 187.5 degrees.
    /// </summary>
    public static float ParseRaStr(string raStr)
    {
        var invariantCulture = CultureInfo.InvariantCulture;

        var comps = raStr.Split(' ');
        float h0 = 0f;
        float h1 = 0f;
        float h2 = 0f;
        var symbols = new char[] { 'H', 'h', 'M', 'm', 'S', 's' };
        if (comps.Length > 0)
        {
            float.TryParse(comps[0].Trim(symbols), NumberStyles.Any, invariantCulture, out h0);
        }
        if (comps.Length > 1)
        {
            float.TryParse(comps[1].Trim(symbols), NumberStyles.Any, invariantCulture, out h1);
        }
        if (comps.Length > 2)
        {
            float.TryParse(comps[2].Trim(symbols), NumberStyles.Any, invariantCulture, out h2);
        }
        float ra = 0f;
        // A negative hour field carries its sign onto the minutes and seconds, so -1h 30m gives
        // -1.5 hours (-22.5 degrees) rather than -0.5.
        if (h0 < 0f)
        {
            ra = -(-h0 + h1 / 60f + h2 / 3600f);
        }
        else
        {
            ra = h0 + h1 / 60f + h2 / 3600f;
        }
        ra *= 15f;
        return ra;
    }

    public static string ToDdmmss(double dec)
    {
        return ToDecStr(dec, true);
    }

    /// <summary>
    /// Splits the absolute value into whole degrees, whole arcminutes and fractional arcseconds,
    /// then prefixes the sign. For -10.51: d0 = 10, d1 = 630 - 600 = 30, d2 = 37836 - 37800 = 36,
    /// giving -10º 30' 36.00".
    /// </summary>
    public static string ToDecStr(double dec, bool withUnits)
    {
        string signum = "";
        double fdec = dec;
        if (fdec < 0d)
        {
            signum = "-";
            fdec = -fdec;
        }
        var d0 = (int)fdec;
        var tmp1 = fdec * 60d;
        var d0in = d0 * 60d;
        var d1 = (int)tmp1 - d0in;
        var tmp2 = fdec * 3600d;
        var d0in2 = d0 * 3600d;
        var d1in = d1 * 60d;
        var d2 = tmp2 - (d0in2 + d1in);

        if (withUnits)
        {
            return string.Format("{0}{1:F0}º {2:F0}' {3:F2}\"", signum, d0, d1, d2);
        }
        else
        {
            return string.Format("{0}{1:F0} {2:F0} {3:F2}", signum, d0, d1, d2);
        }
    }

    public static string ToHhmmss(double ra)
    {
        return ToRaStr(ra, true);
    }

    /// <summary>
    /// Uses the same split as ToDecStr, but after dividing by 15. For 187.5 degrees: h0 = 12.5, 12
    /// whole hours, 750 - 720 = 30 minutes and 45000 - 45000 = 0 seconds, giving 12h 30m 0.00s.
    /// </summary>
    public static string ToRaStr(double ra, bool withUnits)
    {
        double hin, h0, tmp1, hm0, hm1, tmp2, hin2, hm1in, hm2;
        // Convert to hours.
        h0 = ra / 15d;
        // Get integer hours.
        hin = (int)h0;

        // Convert hours to minutes.
        tmp1 = h0 * 60d;

        // Convert hours integer to minutes.
        hm0 = (hin * 60d);

        // Get integer minutes from fractional hours
        hm1 = (int)tmp1 - hm0;

        // Convert hours to seconds.
        tmp2 = h0 * 3600d;

        // Convert integer hours to seconds.
        hin2 = (hin * 3600d);
        // Convert integer minutes to seconds.
        hm1in = (hm1 * 60d);
        // Compute fractional seconds.
        hm2 = tmp2 - (hin2 + hm1in);

        if (withUnits)
        {
            return string.Format("{0:F0}h {1:F0}m {2:F2}s", hin, hm1, hm2);
        }
        else
        {
            return string.Format("{0:F0} {1:F0} {2:F2}", hin, hm1, hm2);
        }
    }

    public static double ToRadians(double degrees)
    {
        return degrees * Math.PI / 180d;
    }

    public static double ToDegrees(double radians)
    {
        return radians * 180d / Math.PI;
    }

    public static double SinD(double degrees)
    {
        return Math.Sin(ToRadians(degrees));
    }

    public static double CosD(double degrees)
    {
        return Math.Cos(ToRadians(degrees));
    }

    public static double TanD(double degrees)
    {
        return Math.Tan(ToRadians(degrees));
    }

    public static double ArcsinD(double x)
    {
        return ToDegrees(Math.Asin(x));
    }

    public static double ArctanD(double x)
    {
        return ToDegrees(Math.Atan(x));
    }
}

public static class CoordsTransform
{
    public static void Equa1950ToGalactic(Coords eq, GalacticCoords gal)
    {
        var ra = eq.RA;
        var dec = eq.Dec;
        // y and x are the two arms of the longitude angle, and their ratio goes through ArctanD.
        // ArctanD only returns -90 to 90, so the sign of x below picks the half-turn.
        var y = Coords.SinD(192.25 - ra);
        var x = Coords.CosD(192.25 - ra) * Coords.SinD(27.4) - Coords.TanD(dec) * Coords.CosD(27.4);
        var z = y / x;
        // Longitude in degrees
        gal.Lon = (float)(303d - Coords.ArctanD(z));
        if (x < 0)
        {
            gal.Lon += 180f;
            if (gal.Lon > 360f) gal.Lon -= 360f;
        }
        // Latitude in degrees
        var y2 = Coords.SinD(dec)*Coords.SinD(27.4) + Coords.CosD(dec)*Coords.CosD(27.4)*Coords.CosD(192.25 - ra);
        gal.Lat = (float)Coords.ArcsinD(y2);
    }

    public static void Equa2000ToGalactic(Coords eq, GalacticCoords gal)
    {
        // The copy is needed because Precess changes the object it is given in place; this keeps
        // the caller's eq unchanged.
        var newCoords = new Coords(eq.RA, eq.Dec);
        Precess(newCoords, -50);
        Equa1950ToGalactic(newCoords, gal);

        // Without this, a longitude from the non-negative x branch of Equa1950ToGalactic stays
        // above 360, since 303 minus the arctangent can reach 393.
        if (gal.Lon > 360f) gal.Lon -= 360f;
    }

    /// <summary>
    /// Moves coords in place by a per-year rate times years. The RA rate depends on the current RA
    /// and Dec, and the Dec rate on RA. A negative years value steps backwards in time.
    /// </summary>
    public static void Precess(Coords coords, int years)
    {
        double raPrecession = 3.07496 * 15;
        double decPrecession = 1.33621 * 15;
        double dRaArcsecs = raPrecession + decPrecession * Coords.SinD(coords.RA) * Coords.TanD(coords.Dec);
        double dRa = dRaArcsecs / 3600;  // arcsecs to degrees
        double dDec = decPrecession * Coords.CosD(coords.RA) / 3600;
        double newRa = coords.RA + dRa * years;
        // adjust for rollover in ra
        if (newRa < 0)
            newRa += 360;
        double newDec = coords.Dec + dDec * years;

        coords.RA = newRa;
        coords.Dec = newDec;
    }
}
