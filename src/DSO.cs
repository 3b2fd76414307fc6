/*
 * Represents one catalogued sky object, either a star or a deep-sky object. It is built from a
 * tab-separated data line by ReadFrom or, for the Sun, by CreateSunDSO. Both paths set the raw
 * fields and then run FinishReading. FinishReading derives galactic coordinates, true size,
 * luminosity, display names, absolute magnitude and a names hash, in that order. Absent values are
 * marked by sentinel constants such as UNKNOWN_MAG, which the display properties test with ==. The
 * object also carries the GV and SV label and image handles used by the UI.
 */
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;

public class DSO
{
    private const bool RAW_MODE = false;
    // these must match fields order in main_ngc.txt
    private const int TYPE_INDEX = 0;
    private const int NAMES_INDEX = 1;
    private const int CONST_INDEX = 2;
    private const int RA_INDEX = 3;
    private const int DEC_INDEX = 4;
    private const int MAG_INDEX = 5;
    private const int AWIDTH_INDEX = 6;
    private const int AHEIGHT_INDEX = 7;
    private const int DISTANCE_INDEX = 8;
    private const int AGE_INDEX = 9;
    private const int SPECTRAL_TYPE_INDEX = 10;
    private const int METALLICITY_INDEX = 11;
    private const int NEBULA_TYPE_INDEX = 12;
    /// <summary>
    /// ReadFrom rejects any line with fewer tab-separated fields than this; fields past index 12
    /// are ignored.
    /// </summary>
    private const int NUM_INDICES = 13;

    // These should match the TYPE_STRS array in load_data.py
    public const int STAR_TYPE = 0;
    public const int OB_ASSOC_TYPE = 1;
    public const int OC_TYPE = 2;
    public const int DN_TYPE = 3;
    public const int PN_TYPE = 4;
    public const int GC_TYPE = 5;
    public const int GLX_TYPE = 6;
    /// <summary>
    /// NUM_TYPES sizes TypeNames and ImageSources, so Type must stay between 0 and 6 for
    /// DisplayType and ImageSource to index them.
    /// </summary>
    public const int NUM_TYPES = 7;
    /// <summary>
    /// Sun takes the value 7, one past the last object type, so it does not overlap any index into
    /// TypeNames.
    /// </summary>
    public enum Types { Sun = NUM_TYPES }
    /// <summary>
    /// Indexed by the type constants above: entry 2, for example, is the name shown for OC_TYPE.
    /// </summary>
    public static readonly string[] TypeNames = new string[NUM_TYPES] { "Star", "OB Association", "Open Cluster", "Diffuse Nebula", "Planetary Nebula", "Globular Cluster", "Galaxy" };
    private static readonly string[] GreekNames = new string[24] {
         "Alpha", "Beta", "Gamma", "Delta", "Epsilon", "Zeta", "Eta", "Theta", "Iota", "Kappa",
         "Lambda", "Mu", "Nu", "Xi", "Omicron", "Pi", "Rho", "Sigma", "Tau", "Upsilon", "Phi", "Chi", "Psi", "Omega"
    };

    public float AbsoluteMag { get; private set; } = UNKNOWN_MAG;
    public float ApparentHeight { get; private set; }
    public float ApparentWidth { get; private set; }
    public float Age { get; private set; }
    public string Constellation { get; private set; } = "Unknown";
    /// <summary>
    /// Example: a magnitude 5 object gives "Mag 5.00 Open Cluster in" followed by the
    /// ConstellationForAbbr result. An unknown magnitude drops the "Mag" part, and the Sun omits
    /// the constellation.
    /// </summary>
    public string DetailText
    {
        get
        {
            var constStr = ConstellationData.ConstellationForAbbr(Constellation);
            string magStr = string.Format("Mag {0:F2}", Magnitude);
            var typeStr = DisplayType();
            if (Magnitude == UNKNOWN_MAG)
                return $"{typeStr} in {constStr}";
            // This is a reference comparison, not the Equals method below, so only the exact
            // instance held in Database.sunDSO matches.
            if (this == Database.sunDSO)
                return $"{magStr} {typeStr}";
            return $"{magStr} {typeStr} in {constStr}";
        }
    }
    public string DisplayName
    {
        get
        {
            // With no settings manager yet, the null checks fall through to true, so common names
            // are preferred by default.
            if (OurGalaxy.settingsMgr?.values.preferCommonNames ?? true)
            {
                // _commonName stays empty when ParseNames found no "NAME " component, so the
                // catalog name is the fallback.
                if (_commonName.Length > 0)
                    return _commonName;
            }
            return _catalogName;
        }
    }
    public string DisplayType() => TypeNames[Type];
    public float Distance { get; private set; }
    public float Dec { get; private set; }
    public bool Visible { get; set; }
    /// <summary>
    /// Public setters because, within this class, only CreateSunDSO assigns a GV label; other
    /// objects receive these handles from outside.
    /// </summary>
    public RectTransform GVLabelTransform { get; set; }
    public TMP_Text GVLabelTextComp { get; set; }
    public RectTransform SVImageTransform { get; set; }
    public RectTransform SVLabelTransform { get; set; }
    public Text SVLabelTextComp { get; set; }
    public float GalLat { get; private set; }
    public float GalLon { get; private set; }
    public string ImageSource
    {
        get { return ImageSources[Type]; }
    }
    public float Luminosity { get; private set; }
    public float Magnitude { get; private set; } = UNKNOWN_MAG;
    public float Metallicity { get; private set; } = UNKNOWN_METALLICITY;
    public int NamesStrHash { get; private set; }
    public string NebulaTypeStr { get; private set; } = "";
    public List<string> NameComps { get; private set; }
    public bool ManuallyLabeled { get; set; }
    public Vector3 ParticlePosition { get; set; } = Vector3.zero;
    public Vector3 ParticleSize { get; set; } = Vector3.zero;
    public float RA { get; private set; }
    public float TrueWidth { get; private set; }
    public float TrueHeight { get; private set; }
    public int Type { get; private set; }
    public string SpectralType { get; private set; } = "";

    /// <summary>
    /// Magnitude and Metallicity start at these sentinels, so a failed parse in ReadFrom leaves
    /// them marked unknown. Age defaults to 0, which equals UNKNOWN_AGE.
    /// </summary>
    public const float UNKNOWN_AGE = 0;
    public const float UNKNOWN_MAG = 1000;
    public const float UNKNOWN_METALLICITY = 1000;
    public const float UNKNOWN_DISTANCE = -1111.1f;

    /// <summary>
    /// Thumbnail paths in the same order as the type constants, read by ImageSource.
    /// </summary>
    private static readonly string[] ImageSources = new string[NUM_TYPES] {
        "Images/thumbnail_star.png",
        "Images/thumbnail_ob_assoc.png",
        "Images/thumbnail_oc.png",
        "Images/thumbnail_dn.png",
        "Images/thumbnail_pn.png",
        "Images/thumbnail_gc.png",
        "Images/thumbnail_glx.png"
    };

    public static readonly int[] StarTypes = new int[1] { STAR_TYPE };
    /// <summary>
    /// Every type except STAR_TYPE; MenuScript passes this set to remove all deep-sky objects.
    /// </summary>
    public static readonly int[] DeepSkyTypes = new int[6] {
        OC_TYPE, GC_TYPE, DN_TYPE, PN_TYPE, GLX_TYPE, OB_ASSOC_TYPE
    };
    /// <summary>
    /// All seven types, listed in a different order from their numeric values.
    /// </summary>
    public static readonly int[] AllTypes = new int[NUM_TYPES] {
        STAR_TYPE,
        OC_TYPE,
        GC_TYPE,
        DN_TYPE,
        PN_TYPE,
        GLX_TYPE,
        OB_ASSOC_TYPE
    };

    /// <summary>
    /// Used to split and join name components in ReadFrom, ParseNames and CreateNamesStr, so it
    /// must match the separator in the data's names field.
    /// </summary>
    public const string NAME_SEPARATOR = ", ";

    /// <summary>
    /// Filled by ParseNames; DisplayName chooses between the two.
    /// </summary>
    private string _catalogName = "";
    private string _commonName = "";

    /// <summary>
    /// Worked example: at Distance 32.6156 the log term is log10(10) = 1, so AbsoluteMag equals
    /// Magnitude; at ten times that distance it is Magnitude - 5. An unknown magnitude leaves
    /// AbsoluteMag at UNKNOWN_MAG.
    /// </summary>
    private void CalcAbsoluteMag()
    {
        // absolute distance modulus = 5 * log10(d / 10pc)
        if (Magnitude != UNKNOWN_MAG)
            AbsoluteMag = (float)(Magnitude - 5 * (Math.Log10(Distance / 3.26156f) - 1));
    }

    /// <summary>
    /// Passes RA and Dec through CoordsTransform.Equa2000ToGalactic into GalLon and GalLat, so RA
    /// and Dec must be set before FinishReading runs.
    /// </summary>
    private void CalcGalacticCoords()
    {
        var equatorial = new Coords(RA, Dec);
        var galactic = new GalacticCoords();
        CoordsTransform.Equa2000ToGalactic(equatorial, galactic);
        GalLon = galactic.Lon;
        GalLat = galactic.Lat;

    }
    /// <summary>
    /// Example: magnitude 0 at Distance 10 gives 0.0813 * 100 * 1 = 8.13. Each magnitude step
    /// fainter multiplies the result by 10^-0.4. An unknown magnitude yields 0 instead of a value
    /// computed from the 1000 sentinel.
    /// </summary>
    private void CalcLuminosity()
    {
        if (Magnitude == UNKNOWN_MAG)
        {
            Luminosity = 0;
            return;
        }
        // https://www.atlasoftheuniverse.com/magnitude.html = "Absolute magnitudes and luminosities"
        Luminosity = (float)(0.0813 * (Distance * Distance) * Math.Pow(10, -0.4 * Magnitude));
    }

    /// <summary>
    /// Non-stars get a linear size of Distance * sin(angle), so the result is in Distance's unit.
    /// The apparent size is divided by 60 before the radian conversion. Stars are fixed at 1 by 1.
    /// </summary>
    private void CalcTrueSize()
    {
        if (Type != STAR_TYPE)
        {
            // https://en.wikipedia.org/wiki/Angular_size  
            // And https://en.wikipedia.org/wiki/Small-angle_approximation
            var appWidthRadians = Coords.ToRadians(ApparentWidth / 60f);
            TrueWidth = (float)(Distance * Math.Sin(appWidthRadians));
            var appHeightRadians = Coords.ToRadians(ApparentHeight / 60f);
            TrueHeight = (float)(Distance * Math.Sin(appHeightRadians));
        }
        else {
            TrueWidth = 1;
            TrueHeight = 1;
        }
    }

    /// <summary>
    /// Builds the ", "-joined string from NameComps; an empty list gives "". After ParseNames has
    /// run, the result no longer carries "NAME " prefixes.
    /// </summary>
    public string CreateNamesStr()
    {
        string newName = "";
        foreach (string comp in NameComps)
        {
            if (newName.Length == 0)
                newName += comp;
            else
                newName += NAME_SEPARATOR + comp;
        }
        return newName;
    }

    /// <summary>
    /// Builds the Sun by hand instead of from a data line. NameComps must be set before
    /// FinishReading, because ParseNames iterates it.
    /// </summary>
    public static DSO CreateSunDSO()
    {
        var sun = new DSO();
        sun.Type = STAR_TYPE;
        sun.NameComps = new List<string>() { "Sun", "Sol" };
        sun.Constellation = "Unknown";
        sun.ApparentWidth = 30;
        sun.ApparentHeight = 30;
        sun.Magnitude = -26.74f;
        sun.Distance = 1.5812357e-5f;
        sun.SpectralType = "G2V";
        sun.Metallicity = 0.0122f;  // fraction of element other than H or He
        sun.Age = 4600;
        // With no "NAME " component the Sun gets no common name. Both "Sun" and "Sol" fall into
        // the unclassified group, so the catalog and display name become "Sun".
        sun.FinishReading();
        // create a label for the sun
        var og = OurGalaxy.instance;
        const float sunDist = 26.5f; // distance of Sun from center
        // Works out to (-26.5, 0, -0.0558) after the 0.001 scale.
        var sunLoc = new Vector3(-sunDist * 1000, 0, -55.8f) * .001f;
        (RectTransform labelTransform, TMP_Text labelTextComp) = og.CreateLabel(sunLoc, "Sun", 18f, FontStyles.Bold);
        sun.GVLabelTransform = labelTransform;
        sun.GVLabelTextComp = labelTextComp;
        sun.GVLabelTextComp.color = og.SunColor;
        // A negative pivot places the label's rectangle above and to the right of its position.
        labelTransform.pivot = new Vector2(-.75f, -.75f);
        return sun;
    }

    /// <summary>
    /// An overload, not an override of object.Equals. Two objects match when type, distance, RA and
    /// Dec are all exactly equal, regardless of names or magnitude.
    /// </summary>
    public bool Equals(DSO otherDSO)
    {
        return otherDSO != null && Type == otherDSO.Type && Distance == otherDSO.Distance
            && RA == otherDSO.RA && Dec == otherDSO.Dec;
    }

    /// <summary>
    /// ParseNames must run before the hash because it strips "NAME " from NameComps, so
    /// NamesStrHash covers the cleaned names. The other steps only read fields set before this
    /// call.
    /// </summary>
    private void FinishReading()
    {
        CalcGalacticCoords();
        CalcTrueSize();
        CalcLuminosity();
        ParseNames();
        CalcAbsoluteMag();
        NamesStrHash = CreateNamesStr().GetHashCode();
    }

    /// <summary>
    /// Case-sensitive prefix test against GreekNames; returns true on the first matching prefix.
    /// </summary>
    private static bool StartsWithGreek(string name)
    {
        foreach (var greek in GreekNames)
        {
            if (name.StartsWith(greek))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Lowercases each component, then requires an "m " prefix followed by a number from 1 to 110.
    /// Example: "M 31" reduces to "31" and passes, while "M 111" and "Mizar" fail.
    /// </summary>
    public bool IsMessier()
    {
        // looking for "M " followed by one to three digits
        foreach (var s in NameComps)
        {
            string name = s.ToLower();
            if (name.StartsWith("m ") && int.TryParse(name.Replace("m ", ""), out int m)
                && m >= 1 && m <= 110)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Sorts each name component into one category by prefix, and the branch order matters. "C"
    /// followed by a digit at index 2 is tested before the "Cr" prefix; "Cr 399" reaches the "Cr"
    /// test only because its index 2 is a space. Within a category a later component overwrites an
    /// earlier one, except NAME components, which accumulate.
    /// </summary>
    private void ParseNames()
    {
        string messierName = null;
        string briekosName = null;
        string bayerName = null;
        string creseyName = null;
        string flamsteedName = null;
        string hrName = null;
        string hdName = null;
        string longName = null;
        string otherName = null;
        string commonName = null;  // may be multiple comps joined by ", "
        var nameSeparators = new string[] { NAME_SEPARATOR };
        StringBuilder otherNames = new();
        foreach (string comp in NameComps)
        {
            // Index 2 must be a digit, so "M 31" matches and names such as "Mizar" fall through.
            if (comp.StartsWith("M") && comp.Length > 2 && char.IsDigit(comp, 2))  // avoid Mizar
                messierName = comp;
            else if (comp.StartsWith("C") && comp.Length > 2 && char.IsDigit(comp, 2))
                briekosName = comp;
            else if (comp.StartsWith("NGC ") || comp.StartsWith("IC "))
                longName = comp;
            else if (comp.StartsWith("Cr") && comp.Length > 3 && char.IsDigit(comp, 3))
                creseyName = comp;
            else if (comp.StartsWith("HR"))
                hrName = comp;
            else if (comp.StartsWith("HD"))
                hdName = comp;
            else if (StartsWithGreek(comp))
                bayerName = comp;
            else if (comp.Length > 0 && char.IsDigit(comp, 0))
                flamsteedName = comp;
            else if (comp.StartsWith("NAME ")) {
                // Several NAME components are joined with the separator; only the first one
                // survives into _commonName below.
                var name = comp.Replace("NAME ", "");
                if (commonName == null) commonName = name;
                else commonName += NAME_SEPARATOR + name;
            }
            else
            {
                // Unclassified components are collected in their original order, comma-separated.
                if (otherNames.Length > 0)
                    otherNames.Append(NAME_SEPARATOR);
                otherNames.Append(comp);
            }
        }
        // Runs after classification so the NAME test above still sees the prefix. It edits
        // NameComps in place, which is what CreateNamesStr and IsMessier see afterwards.
        for (int i = 0; i < NameComps.Count; i++)
        {
            string nameComp = NameComps[i];
            if (nameComp.Contains("NAME "))
                NameComps[i] = nameComp.Replace("NAME ", "");
        }
        if (otherNames.Length > 0)
            otherName = otherNames.ToString();
        // Example: "NAME Andromeda Galaxy" followed by "NAME Great Nebula" gives _commonName
        // "Andromeda Galaxy".
        if (commonName != null)
        {
            if (commonName.Contains(NAME_SEPARATOR))
            {
                var commonNames = commonName.Split(nameSeparators, StringSplitOptions.None);
                _commonName = commonNames[0];
            }
            else
                _commonName = commonName;
        }
        // Catalog name priority: M-prefixed, NGC/IC, Cr, C, Greek, leading digit, HR, HD, first
        // unclassified component, else empty. Example: ["NGC 224", "M 31"] gives "M 31".
        if (messierName != null) {
            _catalogName = messierName;
        }
        else if (longName != null)
        {
            _catalogName = longName;
        }
        else if (creseyName != null)
        {
            _catalogName = creseyName;
        }
        else if (briekosName != null)
        {
            _catalogName = briekosName;
        }
        else if (bayerName != null)
        {
            _catalogName = bayerName;
        }
        else if (flamsteedName != null)
        {
            _catalogName = flamsteedName;
        }
        else if (hrName != null)
        {
            _catalogName = hrName;
        }
        else if (hdName != null)
        {
            _catalogName = hdName;
        }
        else if (otherName != null)
        {
            // Only the first unclassified component is used.
            var names = otherName.Split(nameSeparators, StringSplitOptions.None);
            _catalogName = names.Length < 1 ? "" : names[0];
        }
        else _catalogName = "";
    }

    /// <summary>
    /// Returns false without changing any field when the line has fewer than NUM_INDICES
    /// tab-separated fields. Numeric fields use the invariant culture and keep their current value
    /// if parsing fails. On a fresh object, a blank magnitude therefore stays UNKNOWN_MAG and a bad
    /// type stays 0, STAR_TYPE.
    /// </summary>
    public bool ReadFrom(string line)
    {
        var numStyle = System.Globalization.NumberStyles.Any;
        var format = System.Globalization.CultureInfo.InvariantCulture;
        var comps = line.Split(new char[] { '\t' });
        if (comps.Length < NUM_INDICES)
        {
            Debug.Log("Too few components for line: " + line);
            return false;
        }
        // 0: type
        if (int.TryParse(comps[TYPE_INDEX], numStyle, format, out int newType))
            Type = newType;
        // 1: name: done below 
        // 2: constellation
        // 3: RA
        // 4: Dec
        // 5: Apparent Magnitude
        if (float.TryParse(comps[MAG_INDEX], numStyle, format, out float magnitude))
            Magnitude = magnitude;
        // 6: Apparent width
        if (float.TryParse(comps[AWIDTH_INDEX], numStyle, format, out float appWidth))
            ApparentWidth = appWidth;
        // 7: Apparent height
        if (float.TryParse(comps[AHEIGHT_INDEX], numStyle, format, out float appHeight))
            ApparentHeight = appHeight;
        // 8: Distance
        if (float.TryParse(comps[DISTANCE_INDEX], numStyle, format, out float distance))
            Distance = distance;
        // 9: Age
        if (float.TryParse(comps[AGE_INDEX], numStyle, format, out float age))
            Age = age;
        // 11: metallicity
        if (float.TryParse(comps[METALLICITY_INDEX], numStyle, format, out float metal))
            Metallicity = metal;
        // String fields are stored as-is, without trimming.
        Constellation = comps[CONST_INDEX];
        // RA and Dec are converted by Coords here because FinishReading needs them for the
        // galactic coordinates.
        RA = Coords.ParseRaStr(comps[RA_INDEX]);
        Dec = Coords.ParseDecStr(comps[DEC_INDEX]);
        // 10: Spectral type
        SpectralType = comps[SPECTRAL_TYPE_INDEX];

        // 12: NebulaType
        NebulaTypeStr = comps[NEBULA_TYPE_INDEX];

        var trimChars = new char[] { '"' };

        var nameSeparators = new string[] { NAME_SEPARATOR };
        // Strips double quotes from both ends of the names field before splitting it on ", ".
        var names = comps[NAMES_INDEX].Trim(trimChars);
        NameComps = new List<string>(names.Split(nameSeparators, StringSplitOptions.None));
        FinishReading();
        return true;
    }
}
