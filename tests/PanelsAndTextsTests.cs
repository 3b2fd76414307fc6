/*
 * Drives the host with click and type commands and checks the printed screens for the search,
 * views, info and help panels. Each assertion reads the screen recorded after the matching command
 * group. One test also scans the source tree for quoted info resource paths and loads each one.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static GalaxyViewTests;

/// <summary>The search, constellation, diffuse nebulae and galaxies panels, the info and help texts, and the two
/// mended slips.</summary>
public class PanelsAndTextsTests
{
    private const string Search = "Canvas/Search Panel(Clone)";
    private const string Help = "Canvas/Help Panel(Clone)";
    /// <summary>
    /// HelpText is built on the Help prefix, so a rename of the help panel path only needs changing
    /// in one place.
    /// </summary>
    private const string HelpText = Help + "/Scroll View/Content/Help Text(Clone)";
    private const string ViewsInfo = "Canvas/Views Info Panel(Clone)";

    [Fact]
    public void SearchListsMatchesAndOpensTheirInfo()
    {
        // The search for "ngc 6205" is then followed through three steps: open the result, go
        // Back, and clear the field.
        var s = Screens(new[] {"click Canvas/Toolbar/Search", $"type \"{Search}/Search Field\" \"ngc 6205\""}, Show,
            new[] {$"click \"{Search}/Scroll View/Content/Result Cell(Clone)\""}, Show, new[] {$"click \"{Info}/Back\""}, Show,
            new[] {$"type \"{Search}/Search Field\" \"\""}, Show);
        Assert.Contains("Name \"Hercules Globular Cluster\"", s[0]);
        Assert.Contains("Detail \"Mag 5.80 Globular Cluster in Hercules\"", s[0]);
        // Assert.Single requires exactly one match, so a second matching object would fail the
        // test.
        Assert.Single(Regex.Matches(s[0], "Result Cell"));
        Assert.Contains("Title \"Hercules Globular Cluster\"", s[1]);
        // Cutting the screen at "Object Info Panel" makes sure the indented Back text belongs to
        // the info panel and not to some earlier panel.
        Assert.Contains("      Text \"Back\"", s[1].Substring(s[1].IndexOf("Object Info Panel")));
        Assert.DoesNotContain("Object Info Panel", s[2]);
        Assert.Contains("Result Cell", s[2]);
        Assert.DoesNotContain("Result Cell", s[3]);
    }

    [Fact]
    public void ConstellationViewsListTheCatalogueConstellationsAndShowTheirStars()
    {
        const string c = "Canvas/Constellation Views Panel(Clone)/Scroll View/Content";
        // The same cell, index 14, is first opened for its Info. After Back, the cell itself is
        // clicked to show that constellation's stars.
        var s = Screens(OpenView("Stars", "Stars Views Panel", "Constellations"), Show,
            new[] {$"click \"{c}/Constellation Cell(Clone)[14]/Info\""}, Show, new[] {$"click \"{ViewsInfo}/Back\"", $"click \"{c}/Constellation Cell(Clone)[14]\""}, Show);
        // Exactly 19 constellation cells are expected in the list.
        Assert.Equal(19, Regex.Matches(s[0], "Constellation Cell").Count);
        Assert.Contains("Text \"Orion\"", s[0]);
        Assert.Contains("Info Text \"Orion, the Hunter, holds Betelgeuse", s[1]);
        Assert.Equal("Sun,Rigel,Betelgeuse,Bellatrix", Labels(s[2]));
        Assert.Contains("camera (-26.50, 0.00, -0.06)", s[2]);
        // Picking a constellation is expected to close every cloned panel.
        Assert.DoesNotContain("Panel(Clone)", s[2]);
    }

    [Fact]
    public void DiffuseNebulaeAndGalaxiesViewsShowAllOfTheirTypeAndTheirInfo()
    {
        // Both views are expected to show 7 particles each. The last two groups then reopen each
        // views panel to read its Info text.
        var s = Screens(OpenView("Diffuse Nebulae", "Diffuse Nebulae Views Panel", "All Diffuse Nebulae"), Show,
            OpenView("Galaxies", "Galaxies Views Panel", "All Galaxies"), Show,
            new[] {"click Canvas/Toolbar/Views", $"click \"{Views}/Diffuse Nebulae\"",
                "click \"Canvas/Diffuse Nebulae Views Panel(Clone)/Scroll View/Content/All Diffuse Nebulae/Info\""}, Show,
            new[] {"click Canvas/Toolbar/Views", "click Canvas/Toolbar/Views", $"click \"{Views}/Galaxies\"",
                "click \"Canvas/Galaxies Views Panel(Clone)/Scroll View/Content/All Galaxies/Info\""}, Show);
        Assert.Equal(7, Particles(s[0]));
        Assert.Contains("label \"Witch Head Nebula\"", s[0]);
        Assert.Equal(7, Particles(s[1]));
        Assert.Contains("label \"Andromeda Galaxy\"", s[1]);
        Assert.Contains("Title \"All Diffuse Nebulae\"", s[2]);
        Assert.Contains("Info Text \"All diffuse nebulae in the catalogue", s[2]);
        Assert.Contains("Info Text \"All galaxies in the catalogue", s[3]);
    }

    [Fact]
    public void EveryInfoPathNamedInTheScriptsIsThere()
    {
        // The empty run comes first, so the database and resources read below are those of a host
        // that has started.
        HostRun.Run();
        // The relative path climbs four levels from the test output directory to src, so it
        // depends on the build output layout.
        var src = Path.Combine(AppContext.BaseDirectory, "../../../../src");
        // The pattern captures quoted strings that start with Info/ and do not end in a slash, so
        // folder prefixes that are joined to names in code are skipped. Star entries add one path
        // per constellation, and Distinct drops repeats.
        var paths = Directory.GetFiles(src, "*.cs").SelectMany(f => Regex.Matches(File.ReadAllText(f), "\"(Info/[^\"]*[^/])\"").Select(m => m.Groups[1].Value))
            .Concat(Database.DeepSkyObjects.Where(d => d.Type == DSO.STAR_TYPE).Select(d => "Info/Builtin/Stars/Constellations/" + d.Constellation))
            .Distinct().ToList();
        // Requiring more than 60 paths keeps a broken scan from passing Assert.All with an empty
        // list.
        Assert.True(paths.Count > 60);
        Assert.All(paths, p => Assert.NotNull(UnityEngine.Resources.Load<UnityEngine.TextAsset>(p)));
    }

    [Fact]
    public void HelpPagesFollowLinksBackAndHome()
    {
        // A click on the help text with a word after it follows the link with that id. A URL
        // argument is expected to print an OpenURL line.
        var s = Screens(new[] {"click Canvas/Toolbar/Help"}, Show, new[] {$"click \"{HelpText}\" views", $"click \"{HelpText}\" menu"}, Show,
            new[] {$"click \"{Help}/Back\""}, Show, new[] {$"click \"{Help}/Home\"", $"click \"{HelpText}\" https://en.wikipedia.org/wiki/Milky_Way",
                $"click \"{HelpText}\" debug-info"}, Show);
        Assert.Contains("Version \"Ver. 1.0\"", s[0]);
        // The start page has no Home button; later pages do.
        Assert.DoesNotContain("Home", s[0]);
        Assert.Contains("\"<b>Menu</b>", s[1]);
        Assert.Contains("Help Image(Clone) <toolbar>", s[1]);
        Assert.Contains("\"<b>Views</b>", s[2]);
        Assert.Contains("OpenURL: https://en.wikipedia.org/wiki/Milky_Way", s[2]);
        Assert.Contains("ScreenWidth = 1280, ScreenHeight = 800", s[3]);
        // After the whole run, no engine root may have a name starting with "Help ", so the help
        // pages left no stray objects at root level.
        Assert.DoesNotContain(UnityEngine.EngineLoop.Roots, r => r.name.StartsWith("Help "));
    }

    [Fact]
    public void DistanceFromPovIsInLightYears()
    {
        var s = Screens(OpenView("Stars", "Stars Views Panel", "Bright Stars"), new[] {"click Canvas/Toolbar/Info"}, Show);
        // The expected text includes a newline and indentation, so the title and its ly value must
        // be adjacent lines at that depth.
        Assert.Contains("Title Text \"Dist From POV:\"\n          Value Text \"3,615 ly\"", s[0]);
    }
}
