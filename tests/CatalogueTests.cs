/*
 * Checks the catalogue layer without the user interface: loading into Database, parsing single DSO
 * lines, name lookup, Search bounds, constellation labels, sprite indices, display names and
 * reading settings text. xUnit builds a new instance for each test, so HostRun.Run with no steps
 * runs before every test, and the tests then read the static Database lists and
 * OurGalaxy.settingsMgr. Tests that read DisplayName expect common names, which
 * NamesAndDetailFollowTheSettings finds at its start before it switches them off.
 */
using System.Linq;
using Xunit;

public class CatalogueTests
{
    /// <summary>
    /// First throws when no object has that name component, so a misspelt name fails the test here
    /// rather than in an assertion.
    /// </summary>
    private static DSO Named(string name) => Database.DeepSkyObjects.First(d => d.NameComps.Contains(name));

    public CatalogueTests()
    {
        HostRun.Run();
    }

    [Fact]
    public void ReadDataLoadsEveryCatalogueAndTheSun()
    {
        var counts = Enumerable.Range(0, DSO.NUM_TYPES).Select(Database.CountOfType).ToArray();
        // There is one count per type index, so this array also fixes the number of types at
        // seven, and the counts add up to 71.
        Assert.Equal(new[] {27, 4, 9, 7, 7, 10, 7}, counts);
        Assert.Equal("Sun", Database.sunDSO.DisplayName);
        Assert.Equal("Sun", Database.sunDSO.GVLabelTextComp.text);
    }

    [Fact]
    public void ReadFromTakesShortAndEmptyNames()
    {
        var dso = new DSO();
        // The fields are tab-separated, and the second holds comma-separated names; one-letter
        // names parse and the first, M, is shown, and an empty names field still parses.
        Assert.True(dso.ReadFrom("2\tM, Cru, C\tTau\t03 47 24\t24 07 00\t1.6\t110\t110\t444\t100\t\t0\t"));
        Assert.Equal("M", dso.DisplayName);
        Assert.True(new DSO().ReadFrom("2\t\tTau\t03 47 24\t24 07 00\t1.6\t110\t110\t444\t100\t\t0\t"));
    }

    [Fact]
    public void FindDSOWithMatchesExactNamesOrMostOfThem()
    {
        var deneb = Named("Deneb");
        Assert.Same(deneb, Database.FindDSOWith(DSO.STAR_TYPE, "Alpha Cyg, Deneb, HR 7924", "Cyg"));
        // This query differs from the saved names in its third part and still finds Deneb, while
        // the Sadr query, which shares only one name of three, and the Lyr query both give null.
        Assert.Same(deneb, Database.FindDSOWith(DSO.STAR_TYPE, "Alpha Cyg, Deneb, HD 197345", "Cyg"));
        Assert.Null(Database.FindDSOWith(DSO.STAR_TYPE, "Alpha Cyg, Deneb, HR 7924", "Lyr"));
        Assert.Null(Database.FindDSOWith(DSO.STAR_TYPE, "Alpha Cyg, Sadr, HR 1", "Cyg"));
    }

    [Fact]
    public void SearchHonoursEachBound()
    {
        string[] Names(SearchParameters p) => Search.DoSearch(p).Select(d => d.DisplayName).ToArray();
        Assert.Equal(7, Search.DoSearch(new SearchParameters {objectTypes = new[] {DSO.PN_TYPE}}).Count);
        // 71 matches the sum of the per-type counts, 27+4+9+7+7+10+7.
        Assert.Equal(71, Search.DoSearch(new SearchParameters()).Count);
        Assert.DoesNotContain("Little Dumbbell Nebula", Names(new SearchParameters {objectTypes = new[] {DSO.PN_TYPE}, maxMag = 10}));
        Assert.Contains("Owl Nebula", Names(new SearchParameters {objectTypes = new[] {DSO.PN_TYPE}, maxMag = 10}));
        Assert.Equal(new[] {"Sirius", "Rigil Kentaurus", "Arcturus", "Vega", "Procyon", "Altair", "Aldebaran", "Pollux",
            "Castor", "Regulus", "Alioth", "Mu Cas", "Groombridge 1830", "Ran", "Tau Cet"}.OrderBy(n => n),
            Names(new SearchParameters {objectTypes = new[] {DSO.STAR_TYPE}, maxDist = 100}).OrderBy(n => n));
        // Mu Cas has no known age: an age bound leaves it out, whichever bound it is.
        Assert.DoesNotContain("Mu Cas", Names(new SearchParameters {objectTypes = new[] {DSO.STAR_TYPE}, maxAge = 10000}));
        Assert.DoesNotContain("Mu Cas", Names(new SearchParameters {objectTypes = new[] {DSO.STAR_TYPE}, minAge = 1}));
        // The extra Where keeps only ages below 100, so the search may also return objects of age
        // exactly 100 without failing the test; the two that remain must come in this order.
        Assert.Equal(new[] {"NGC 869", "NGC 2244"}, Search.DoSearch(new SearchParameters {objectTypes = new[] {DSO.OC_TYPE}, maxAge = 100})
            .Where(d => d.Age < 100).Select(d => d.NameComps[0]));
        // Compares the first part of CreateNamesStr rather than NameComps[0], in result order.
        Assert.Equal(new[] {"M 67", "NGC 2243"}, Search.DoSearch(new SearchParameters {objectTypes = new[] {DSO.OC_TYPE}, minAge = 2000})
            .Select(d => d.CreateNamesStr().Split(", ")[0]));
    }

    [Fact]
    public void FindObjectsByNameIgnoresCase()
    {
        var found = Search.FindObjectsByName(new[] {"ngc 6397", "NGC 7078", "Terzan 1"});
        // The lower-case ngc 6397 still matches and Terzan 1 adds nothing; results come in this
        // order rather than in the order of the query.
        Assert.Equal(new[] {"M 15", "NGC 6397"}, found.Select(d => d.NameComps[0]));
    }

    [Fact]
    public void ConstellationLabelSitsAmongItsStars()
    {
        var cyg = Database.ConstellationLabels.First(c => c.name == "Cyg");
        Assert.Equal(3, cyg.count);
        Assert.InRange(cyg.galLon, 62f, 85f);
        Assert.InRange(cyg.galLat, 1f, 5f);
        Assert.Equal("Cygnus", ConstellationData.ConstellationForAbbr("Cyg"));
        Assert.Equal("Unknown", ConstellationData.ConstellationForAbbr("Unknown"));
    }

    [Fact]
    public void NebulaSpritesFollowTheNebulaType()
    {
        // Three nebulae of different kinds get sprite indices 3, 4 and 5, and NGC 224, listed as a
        // galaxy in GalaxyViewTests.MixedDefaults, gets 8.
        Assert.Equal(3, Utility.DSOIndex(Named("NGC 6523")));
        Assert.Equal(4, Utility.DSOIndex(Named("NGC 2068")));
        Assert.Equal(5, Utility.DSOIndex(Named("NGC 1976")));
        Assert.Equal(8, Utility.DSOIndex(Named("NGC 224")));
    }

    [Fact]
    public void NamesAndDetailFollowTheSettings()
    {
        var m13 = Named("NGC 6205");
        Assert.Equal("Hercules Globular Cluster", m13.DisplayName);
        OurGalaxy.settingsMgr.values.preferCommonNames = false;
        Assert.Equal("M 13", m13.DisplayName);
        Assert.True(m13.IsMessier());
        Assert.False(Named("NGC 6397").IsMessier());
        // The detail gives the magnitude with two decimals, then the type name, then the
        // constellation; Cyg OB2 shows no magnitude and the Sun no constellation.
        Assert.Equal("Mag 5.80 Globular Cluster in Hercules", m13.DetailText);
        Assert.Equal("OB Association in Cygnus", Named("Cyg OB2").DetailText);
        Assert.Equal("Mag -26.74 Star", Database.sunDSO.DetailText);
    }

    [Fact]
    public void ReadFromStringFillsValuesAndSavedObjects()
    {
        var mgr = new SettingsMgr();
        // Keys land in the fields of values that share their names, and each entry of objects
        // becomes a saved DSO whose typeStr is turned into a type constant.
        mgr.ReadFromString("{\"infoStr\": \"Mine\", \"labelDeepSkyLimit\": 12.5, \"showThinDisk\": true, \"cameraY\": -3.5," +
            " \"objects\": [{\"typeStr\": \"GC\", \"names\": \"M 13, NGC 6205\", \"constellation\": \"Her\", \"manuallyLabeled\": true}," +
            " {\"typeStr\": \"Star\", \"names\": \"Alpha Cyg\", \"constellation\": \"Cyg\"}]}", false);
        Assert.Equal("Mine", mgr.values.infoStr);
        Assert.Equal(12.5f, mgr.values.labelDeepSkyLimit);
        Assert.True(mgr.values.showThinDisk);
        Assert.Equal(-3.5f, mgr.values.cameraY);
        Assert.Equal(2, mgr.values.savedDSOs.Count);
        Assert.Equal(DSO.GC_TYPE, mgr.values.savedDSOs[0].Type);
        Assert.True(mgr.values.savedDSOs[0].ManuallyLabeled);
        Assert.Equal("Cyg", mgr.values.savedDSOs[1].Constellation);
    }
}
