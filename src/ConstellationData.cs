/*
 * Turns three-letter constellation abbreviations into full names by looking them up in a fixed
 * dictionary, and falls back to the input itself when no entry matches. The lookup uses the
 * dictionary's default comparer, so it is ordinal and case-sensitive. OurGalaxy uses it to title
 * the galaxy-view constellation labels.
 */
using System.Collections.Generic;

public static class ConstellationData
{
    // The 88 IAU constellations by their three-letter abbreviations.
    private static readonly Dictionary<string, string> Names = new Dictionary<string, string>
    {
        {"And", "Andromeda"}, {"Ant", "Antlia"}, {"Aps", "Apus"}, {"Aqr", "Aquarius"}, {"Aql", "Aquila"},
        {"Ara", "Ara"}, {"Ari", "Aries"}, {"Aur", "Auriga"}, {"Boo", "Bootes"}, {"Cae", "Caelum"},
        {"Cam", "Camelopardalis"}, {"Cnc", "Cancer"}, {"CVn", "Canes Venatici"}, {"CMa", "Canis Major"},
        {"CMi", "Canis Minor"}, {"Cap", "Capricornus"}, {"Car", "Carina"}, {"Cas", "Cassiopeia"},
        {"Cen", "Centaurus"}, {"Cep", "Cepheus"}, {"Cet", "Cetus"}, {"Cha", "Chamaeleon"},
        {"Cir", "Circinus"}, {"Col", "Columba"}, {"Com", "Coma Berenices"}, {"CrA", "Corona Australis"},
        {"CrB", "Corona Borealis"}, {"Crv", "Corvus"}, {"Crt", "Crater"}, {"Cru", "Crux"}, {"Cyg", "Cygnus"},
        {"Del", "Delphinus"}, {"Dor", "Dorado"}, {"Dra", "Draco"}, {"Equ", "Equuleus"}, {"Eri", "Eridanus"},
        {"For", "Fornax"}, {"Gem", "Gemini"}, {"Gru", "Grus"}, {"Her", "Hercules"}, {"Hor", "Horologium"},
        {"Hya", "Hydra"}, {"Hyi", "Hydrus"}, {"Ind", "Indus"}, {"Lac", "Lacerta"}, {"Leo", "Leo"},
        {"LMi", "Leo Minor"}, {"Lep", "Lepus"}, {"Lib", "Libra"}, {"Lup", "Lupus"}, {"Lyn", "Lynx"},
        {"Lyr", "Lyra"}, {"Men", "Mensa"}, {"Mic", "Microscopium"}, {"Mon", "Monoceros"}, {"Mus", "Musca"},
        {"Nor", "Norma"}, {"Oct", "Octans"}, {"Oph", "Ophiuchus"}, {"Ori", "Orion"}, {"Pav", "Pavo"},
        {"Peg", "Pegasus"}, {"Per", "Perseus"}, {"Phe", "Phoenix"}, {"Pic", "Pictor"}, {"Psc", "Pisces"},
        {"PsA", "Piscis Austrinus"}, {"Pup", "Puppis"}, {"Pyx", "Pyxis"}, {"Ret", "Reticulum"},
        {"Sge", "Sagitta"}, {"Sgr", "Sagittarius"}, {"Sco", "Scorpius"}, {"Scl", "Sculptor"},
        {"Sct", "Scutum"}, {"Ser", "Serpens"}, {"Sex", "Sextans"}, {"Tau", "Taurus"}, {"Tel", "Telescopium"},
        {"Tri", "Triangulum"}, {"TrA", "Triangulum Australe"}, {"Tuc", "Tucana"}, {"UMa", "Ursa Major"},
        {"UMi", "Ursa Minor"}, {"Vel", "Vela"}, {"Vir", "Virgo"}, {"Vol", "Volans"}, {"Vul", "Vulpecula"},
    };

    /// <summary>
    /// The full name for an IAU abbreviation; any other string is returned unchanged.
    /// </summary>
    public static string ConstellationForAbbr(string abbr)
    {
        // The null check comes first because TryGetValue throws on a null key, so null returns
        // null. "Ori" gives "Orion". "ori" and "XYZ" come back unchanged.
        return abbr != null && Names.TryGetValue(abbr, out var name) ? name : abbr;
    }
}
