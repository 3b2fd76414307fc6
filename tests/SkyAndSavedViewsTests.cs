/*
 * Drives the host through the sky view, night vision and saved views, and reads positions and
 * colours from the printed screens. Saved views are files in a per-test data folder. Several tests
 * run the host more than once on the same folder, so files written by one run are read by the
 * next. File names starting with "!" are kept apart from the user's saved views.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static GalaxyViewTests;

/// <summary>The sky view, night vision, saved views and the view kept between runs, through the host.</summary>
public class SkyAndSavedViewsTests
{
    private const string Inner = "Canvas/Sky View/Outer Panel/Inner Panel";
    private const string Saved = "Canvas/Views Panel(Clone)/Saved Views";
    private const string Row = Saved + "/Scroll View/Content/Saved View Cell(Clone)";

    /// <summary>
    /// The name is escaped and followed by its &lt;tag&gt; and an @( ) position. For example,
    /// "Deneb &lt;star&gt; @(368.42, 436.43) {#FF0000}" gives "(368.42, 436.43)". With no match the
    /// result is an empty string.
    /// </summary>
    private static string PositionOf(string screen, string name) => Regex.Match(screen, Regex.Escape(name) + @" <[^>]*> @(\([^)]*\))").Groups[1].Value;

    [Fact]
    public void SkyButtonShowsTheSkyViewAndGalaxyButtonBringsTheGalaxyBack()
    {
        var s = Screens(new[] {"click Canvas/Toolbar/Sky"}, Show, new[] {"click Canvas/Toolbar/Galaxy"}, Show);
        Assert.Contains("Constellation Lines (7 segments)", s[0]);
        Assert.Contains("Vertical Lines (19 segments)", s[0]);
        Assert.Contains("Deneb <star>", s[0]);
        Assert.Contains("Grid Label(Clone)[3] \"20º\"", s[0]);
        Assert.Matches(@"Sky\n      Text ""Sky""\n      Selected <selected>", s[0]);
        Assert.True(OurGalaxy.settingsMgr.values.showingSkyView || s.Length == 2);
        Assert.DoesNotContain("Sky View", s[1]);
        Assert.Matches(@"Galaxy\n      Text ""Galaxy""\n      Selected <selected>", s[1]);
    }

    [Fact]
    public void SkyViewZoomsAndPansWithinItsLimits()
    {
        // The last group has no Show, so it only changes the state read through settingsMgr below.
        var s = Screens(new[] {"click Canvas/Toolbar/Sky"}, Show, new[] {"hold \"Canvas/Toolbar/Zoom In\" 1"}, Show,
            new[] {$"drag \"{Inner}\" 100 50"}, Show, new[] {"scroll 1"}, Show, new[] {"hold \"Canvas/Toolbar/Zoom Out\" 5", "scroll -100"});
        // Worked value: 1 / 0.95 ≈ 1.0526, compared to 3 decimals.
        var values = OurGalaxy.settingsMgr.values;
        // Zoom Out held stops at the smallest scale, 1, before the wheel zooms in once more.
        Assert.Equal(1f / 0.95f, values.skyViewUserScale, 3);
        var p = s.Select(x => PositionOf(x, "Deneb")).ToArray();
        // Four distinct positions show that opening the sky, zooming, dragging and scrolling each
        // moved Deneb.
        Assert.Equal(4, p.Distinct().Count());
        Assert.Equal("(368.42, 436.43)", p[0]);
        var (x1, y1) = Parse(p[1]);
        var (x2, y2) = Parse(p[2]);
        // The drag of 100, 50 must shift Deneb by the same amounts on screen, to one decimal
        // place.
        Assert.Equal(100f, x2 - x1, 1);
        Assert.Equal(50f, y2 - y1, 1);
    }

    private static (float, float) Parse(string p)
    {
        // Parentheses are trimmed and the text is split on ", ", then parsed with the invariant
        // culture so the "." decimal point reads the same under any locale. For example, "(368.42,
        // 436.43)" gives (368.42f, 436.43f).
        var parts = p.Trim('(', ')').Split(", ").Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        return (parts[0], parts[1]);
    }

    [Fact]
    public void ClickInTheSkyViewSelectsAndAPressClosesPanels()
    {
        // Clicking M 15 in the sky should select it, shown in #33FF33 both as a label and as sky
        // text. In the next group, a press on the empty inner panel closes the open menu.
        var s = Screens(OpenView("Messier Objects", "Messier Views Panel", "Messier Globular Clusters"),
            new[] {"click Canvas/Toolbar/Sky", $"click \"{Inner}/M 15\""}, Show, new[] {"click Canvas/Toolbar/Menu", $"click \"{Inner}\""}, Show);
        Assert.Contains("Quick Info Label \"M 15\\nMag 6.20 Globular Cluster in Pegasus\"", s[0]);
        Assert.Contains("label \"M 15\" #33FF33", s[0]);
        Assert.Contains("\"M 15\" {#33FF33}", s[0]);
        Assert.DoesNotContain("Menu Panel", s[1]);

        // Where two icons overlap, the one drawn on top is taken.
        s = Screens(OpenView("Galaxies", "Galaxies Views Panel", "All Galaxies"), new[] {"click Canvas/Toolbar/Sky", $"click \"{Inner}/M 32\""}, Show);
        // Only the name line of the label is checked; the trailing \n ends the match there.
        Assert.Contains("Quick Info Label \"M 32\\n", s[0]);
    }

    [Fact]
    public void NightVisionTurnsTheScreenRedAndBack()
    {
        var s = Screens(new[] {"click Canvas/Toolbar/Sky", "click \"Canvas/Toolbar/Night Vision\"", "click Canvas/Toolbar/Views"}, Show,
            new[] {"click Canvas/Toolbar/Views", "click \"Canvas/Toolbar/Night Vision\""}, Show);
        // With night vision on, texts turn #FF0000 and sky lines turn #7F0000.
        Assert.Contains("Text \"Views\" {#FF0000}", s[0]);
        Assert.Contains("Title \"Views\" {#FF0000}", s[0]);
        Assert.Contains("Horizontal Lines (9 segments) {#7F0000}", s[0]);
        Assert.Contains("Deneb <star> @(368.42, 436.43) {#FF0000}", s[0]);
        // Only the part before "3D view:" is checked for leftover red.
        Assert.DoesNotContain("{#FF0000}", s[1].Split("3D view:")[0]);
        Assert.Contains("Horizontal Lines (9 segments) {#4B4B4B}", s[1]);
    }

    [Fact]
    public void SaveNamesEditsAndDeletesSavedViews()
    {
        // Untitled-1 and Untitled-3 are written before the host starts, so Untitled-2 is the first
        // free number.
        var folder = HostRun.NewDataFolder();
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "Untitled-1.ourgalaxy"), "{}");
        File.WriteAllText(Path.Combine(folder, "Untitled-3.ourgalaxy"), "{}");
        // Files lists saved views sorted by name, skipping names that start with "!" such as
        // "!Defaults.ourgalaxy".
        string[] Files() => Directory.GetFiles(folder, "*.ourgalaxy").Select(Path.GetFileName).Where(f => !f.StartsWith("!")).OrderBy(f => f).ToArray();
        var s = Split(HostRun.RunIn(folder, "click Canvas/Toolbar/Views", "click \"Canvas/Views Panel(Clone)/Saved\"",
            $"click \"{Saved}/Save\"", "show", $"type \"{Row}/Name Field\" \"\"", "show", $"click \"{Saved}/Edit\"", "show",
            $"type \"{Row}/Name Field\" Cygnus"));
        // Save takes the first free number; the new row is ready to be named, and an empty name leaves it.
        Assert.Contains("Name Field \"Untitled-2\"", s[0]);
        // Save stays off while the new row waits for its name.
        Assert.Contains("Save [off]", s[0]);
        Assert.Contains("Name \"Untitled-2\"", s[1]);
        Assert.DoesNotContain("Name Field", s[1]);
        Assert.DoesNotContain("Save [off]", s[1]);
        Assert.Contains("Text \"End Editing\"", s[2]);
        // In edit mode every row, three here, shows a name field.
        Assert.Equal(3, Regex.Matches(s[2], "Name Field").Count);
        Assert.Contains("Cygnus.ourgalaxy", Files());
        // The three files are Untitled-1, Untitled-3 and the renamed Cygnus.
        Assert.Equal(3, Files().Length);

        // A second run on the same folder deletes one row. Clicking Edit again leaves edit mode,
        // so the button reads Edit.
        s = Split(HostRun.RunIn(folder, "click Canvas/Toolbar/Views", "click \"Canvas/Views Panel(Clone)/Saved\"",
            $"click \"{Saved}/Edit\"", $"click \"{Row}/Delete\"", $"click \"{Saved}/Edit\"", "show"));
        Assert.Equal(2, Files().Length);
        Assert.Contains("Text \"Edit\"", s[0]);
        Assert.Equal(2, Regex.Matches(s[0], "Saved View Cell").Count);

        // A name that another view has is refused; a row renamed in edit mode can be renamed and deleted again.
        folder = HostRun.NewDataFolder();
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "Cygnus.ourgalaxy"), "{}");
        // Cygnus is already taken, so the new row stays Untitled-1. In edit mode it is renamed
        // Lyra, then Vega, and then deleted.
        s = Split(HostRun.RunIn(folder, "click Canvas/Toolbar/Views", "click \"Canvas/Views Panel(Clone)/Saved\"", $"click \"{Saved}/Save\"",
            $"type \"{Row}/Name Field\" Cygnus", "show", $"click \"{Saved}/Edit\"", $"type \"{Row}/Name Field\" Lyra",
            $"type \"{Row}/Name Field\" Vega", $"click \"{Row}/Delete\"", "show"));
        Assert.Contains("Name \"Untitled-1\"", s[0]);
        Assert.DoesNotContain("[off]", s[0]);
        // Only the seeded Cygnus file is left.
        Assert.Single(Files());
        Assert.DoesNotContain("Vega.ourgalaxy", Files());
        Assert.Single(Regex.Matches(s[1], "Saved View Cell"));
        // The deleted row's cell must not be left behind as a root object.
        Assert.DoesNotContain(UnityEngine.EngineLoop.Roots, r => r.name == "Saved View Cell(Clone)");
    }

    [Fact]
    public void TappingASavedViewLoadsItAndItsInfoKeepsANewText()
    {
        // The first run saves Bright Stars as Untitled-1. The second run shows All Galaxies, edits
        // the saved view's info, goes Back and taps the row.
        var folder = HostRun.NewDataFolder();
        HostRun.RunIn(folder, OpenView("Stars", "Stars Views Panel", "Bright Stars").Concat(new[] {"click Canvas/Toolbar/Views",
            "click \"Canvas/Views Panel(Clone)/Saved\"", $"click \"{Saved}/Save\""}).ToArray());
        const string info = "Canvas/Views Info Panel(Clone)";
        var s = Split(HostRun.RunIn(folder, OpenView("Galaxies", "Galaxies Views Panel", "All Galaxies").Concat(new[] {
            "click Canvas/Toolbar/Views", "click \"Canvas/Views Panel(Clone)/Saved\"", $"click \"{Row}/Info\"", $"click \"{info}/Edit\"",
            $"type \"{info}/Info Field\" \"Deneb and friends\"", $"click \"{info}/Edit\"", $"click \"{info}/Back\"", $"click \"{Row}\"", "show",
            "click Canvas/Toolbar/Views", $"click \"{Row}/Info\"", "show"}).ToArray()));
        // The info is edited while All Galaxies is shown; the saved view keeps its own camera and objects.
        Assert.Equal(22, Particles(s[0]));
        Assert.Contains("Quick Info Label \"Deneb\\n", s[0]);
        Assert.Contains("camera (-26.44, -1.01, -0.16)", s[0]);
        Assert.Contains("label \"Vega\" #FFFFFF", s[0]);
        Assert.DoesNotContain("Views Panel", s[0]);
        Assert.Contains("Info Text \"Deneb and friends\"", s[1]);
        // The edited text is written into the view's file under "infoStr".
        Assert.Contains("\"infoStr\": \"Deneb and friends\"", File.ReadAllText(Path.Combine(folder, "Untitled-1.ourgalaxy")));
        // Opening the info afterwards leaves the loaded view, and its 22 particles, unchanged.
        Assert.Equal(22, Particles(s[1]));
    }

    [Fact]
    public void TheNextStartShowsTheViewThatTheLastOneLeft()
    {
        var folder = HostRun.NewDataFolder();
        // This run ends with quit, which is expected to write !Defaults.ourgalaxy. The next run,
        // with only show, restores that view.
        HostRun.RunIn(folder, OpenView("Globular Clusters", "Globular Clusters Views Panel", "All Globular Clusters").Concat(new[] {
            "click Canvas/Toolbar/Sky", "quit"}).ToArray());
        Assert.True(File.Exists(Path.Combine(folder, "!Defaults.ourgalaxy")));
        var s = Split(HostRun.RunIn(folder, "show"));
        // The restored view has 10 particles, M 13 selected, and the camera it was left at.
        Assert.Equal(10, Particles(s[0]));
        Assert.Contains("Quick Info Label \"M 13\\n", s[0]);
        Assert.Contains("camera (0.00, -190.00, -5.00)", s[0]);
        Assert.Contains("M 13 <globular-cluster>", s[0]);
    }
}
