/*
 * Drives the app through HostRun with text steps such as click, type, slide, hold and show, most
 * of them naming an object by its path under Canvas, and checks the text the host prints. OpenView
 * and MenuPanel build the clicks that open a view or a menu panel. Screens joins step lists into
 * one run and cuts the output into one string per shown screen, and Particles and Labels read
 * values out of one screen. Tests that need objects saved in advance write them with MixedDefaults
 * and start the host in that folder through RunIn.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The galaxy view's jobs, driven through the host as a user does.</summary>
public class GalaxyViewTests
{
    /// <summary>
    /// These are paths in the host's object tree, and since they hold spaces, the steps quote them.
    /// </summary>
    public const string Views = "Canvas/Views Panel(Clone)/Built-in Views/Content";
    public const string Menu = "Canvas/Menu Panel(Clone)/Scroll View/Content";
    public const string Info = "Canvas/Object Info Panel(Clone)";

    public static string[] OpenView(string category, string panel, string cell) => new[]
    {
        "click Canvas/Toolbar/Views", $"click \"{Views}/{category}\"", $"click \"Canvas/{panel}(Clone)/Scroll View/Content/{cell}\""
    };

    /// <summary>
    /// With no cells the panel name is never used, which is why
    /// MenuRemovesStarsDeepSkyObjectsAndLabels can pass null and get only the two menu clicks.
    /// </summary>
    public static string[] MenuPanel(string entry, string panel, params string[] cells) =>
        new[] {"click Canvas/Toolbar/Menu", $"click \"{Menu}/{entry}\""}
            .Concat(cells.Select(c => $"click \"Canvas/{panel}(Clone)/Scroll View/Content/{c}\"")).ToArray();

    /// <summary>The screen printed by each show; what came between two shows ends the first one.</summary>
    public static string[] Screens(params string[][] steps) => Split(HostRun.Run(steps.SelectMany(s => s).ToArray()));

    /// <summary>
    /// Cuts at each line that is exactly Canvas and drops whatever came before the first such line,
    /// so output lines log, Canvas, A, Canvas, B give the two screens A and B.
    /// </summary>
    public static string[] Split(string output) => Regex.Split(output, "(?m)^Canvas$").Skip(1).ToArray();

    public static string[] Show = {"show"};

    /// <summary>
    /// Reads the first particles: count on the screen; a screen without one makes int.Parse throw.
    /// </summary>
    public static int Particles(string screen) => int.Parse(Regex.Match(screen, @"particles: (\d+)").Groups[1].Value);

    /// <summary>
    /// Matches case-sensitively after two spaces, so lines such as Quick Info Label are not taken;
    /// names come in printed order, joined by commas.
    /// </summary>
    public static string Labels(string screen) => string.Join(",", Regex.Matches(screen, "  label \"([^\"]*)\"").Select(m => m.Groups[1].Value));

    /// <summary>A data folder whose saved defaults show Deneb, Vega, M 13 and M 31, Vega selected.</summary>
    public static string MixedDefaults()
    {
        // Only Vega is marked manuallyLabeled, and the camera starts at (-26.5, -2, 0) with up
        // along -z, the start that OrientationActionsMoveCameraAndTarget moves from.
        var folder = HostRun.NewDataFolder();
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "!Defaults.ourgalaxy"), "{\"selectedDSO\": \"Alpha Lyr, Vega, HR 7001\", " +
            "\"cameraX\": -26.5, \"cameraY\": -2, \"cameraZ\": 0, \"cameraUpZ\": -1, \"targetX\": -26.5, \"objects\": [" +
            "{\"typeStr\": \"Star\", \"names\": \"Alpha Cyg, Deneb, HR 7924\", \"constellation\": \"Cyg\"}," +
            "{\"typeStr\": \"Star\", \"names\": \"Alpha Lyr, Vega, HR 7001\", \"constellation\": \"Lyr\", \"manuallyLabeled\": true}," +
            "{\"typeStr\": \"GC\", \"names\": \"M 13, NGC 6205, Hercules Globular Cluster\", \"constellation\": \"Her\"}," +
            "{\"typeStr\": \"Glx\", \"names\": \"M 31, NGC 224, Andromeda Galaxy\", \"constellation\": \"And\"}]}");
        return folder;
    }

    [Fact]
    public void BuiltInViewReplacesTheShownObjectsAndClosesThePanels()
    {
        var s = Screens(OpenView("Stars", "Stars Views Panel", "Bright Stars"), Show,
            OpenView("Globular Clusters", "Globular Clusters Views Panel", "All Globular Clusters"), Show);
        Assert.Equal(22, Particles(s[0]));
        Assert.Contains("Quick Info Label \"Deneb\\nMag 1.25 Star in Cygnus\"", s[0]);
        Assert.Contains("camera (-26.44, -1.01, -0.16)", s[0]);
        Assert.Contains("structure: Axes\n", s[0]);
        Assert.DoesNotContain("Panel(Clone)", s[0]);
        Assert.Equal(10, Particles(s[1]));
        Assert.Contains("Quick Info Label \"M 13\\n", s[1]);
        Assert.Contains("structure: \n", s[1]);
    }

    [Fact]
    public void ShowKeepsTheSelectionOnlyWhenAskedAndItIsAmongTheResults()
    {
        var s = Screens(OpenView("Globular Clusters", "Globular Clusters Views Panel", "All Globular Clusters"),
            OpenView("Messier Objects", "Messier Views Panel", "Messier Globular Clusters"), Show,
            OpenView("Messier Objects", "Messier Views Panel", "Messier Open Clusters"), Show);
        // Both views are chosen before a single show, so only the Messier one is seen: four
        // globular clusters, with M 13 printed in #33FF33.
        Assert.Contains("label \"M 13\" #33FF33", s[0]);
        Assert.Equal(4, Particles(s[0]));
        // M 13 is not an open cluster, so it is not kept as the selection and the quick info label
        // prints no text.
        Assert.Contains("Quick Info Label\n", s[1]);
    }

    [Fact]
    public void ObjectInfoShowsTheSelectedObjectAndItsActions()
    {
        var s = Screens(OpenView("Stars", "Stars Views Panel", "Bright Stars"), new[] {"click Canvas/Toolbar/Info"}, Show,
            new[] {$"click \"{Info}/Scroll View/Content/Search Web\"", $"click \"{Info}/Toolbar/Add to View\""}, Show,
            new[] {$"click \"{Info}/Toolbar/Center\"", "show", "click Canvas/Toolbar/Info", $"click \"{Info}/Toolbar/Remove from View\""}, Show,
            new[] {"click Canvas/Toolbar/Info"}, Show);
        Assert.Contains("Title \"Deneb\"", s[0]);
        Assert.Contains("Value Text \"Alpha Cyg, Deneb, HR 7924\"", s[0]);
        Assert.Contains("Add to View [off]", s[0]);
        // The Search Web click comes after the first show, yet its OpenURL line lands in s[0],
        // because Split cuts only at Canvas lines.
        Assert.Contains("OpenURL: https://duckduckgo.com/?q=Alpha%20Cyg%2C%20Deneb%2C%20HR%207924%20Star", s[0]);
        // The disabled Add to View does nothing: the panel stays open.
        Assert.Contains("Title \"Deneb\"", s[1]);
        Assert.Contains("target (-26.24, 2.60, -0.15)", s[2]);
        Assert.Equal(21, Particles(s[3]));
        Assert.DoesNotContain("label \"Deneb\"", s[3]);
        // After Deneb's removal the info panel describes the galaxy itself and offers no Add to
        // View.
        Assert.Contains("Title \"The Galaxy\"", s[4]);
        Assert.Contains("Value Text \"Barred Spiral; Type Sbc\"", s[4]);
        Assert.Contains("Description \"\\nThe Milky Way is a barred spiral", s[4]);
        Assert.DoesNotContain("Add to View", s[4]);
    }

    [Fact]
    public void ObjectInfoOfADeepSkyObjectAndOfTheSun()
    {
        var s = Screens(OpenView("Diffuse Nebulae", "Diffuse Nebulae Views Panel", "All Diffuse Nebulae"),
            new[] {"click Canvas/Toolbar/Search", "type \"Canvas/Search Panel(Clone)/Search Field\" \"m 42\"",
                "click \"Canvas/Search Panel(Clone)/Scroll View/Content/Result Cell(Clone)\""}, Show);
        // The query m 42 is typed in lower case and still reaches M 42, whose size prints in
        // arcminutes with two decimals.
        Assert.Contains("Value Text \"Emission + Reflection Nebula\"", s[0]);
        Assert.Contains("Value Text \"85.00' x 60.00'\"", s[0]);
        Assert.Contains("Add to View [off]", s[0]);
        // A second Screens call is a separate host run; here sol finds the Sun by its other name.
        s = Screens(new[] {"click Canvas/Toolbar/Search", "type \"Canvas/Search Panel(Clone)/Search Field\" sol",
            "click \"Canvas/Search Panel(Clone)/Scroll View/Content/Result Cell(Clone)\""}, Show);
        Assert.Contains("Value Text \"Sun, Sol\"", s[0]);
        Assert.Contains("Value Text \"G2V\"", s[0]);
        Assert.DoesNotContain("Constellation:", s[0]);
    }

    [Fact]
    public void LabelsFollowTheMagnitudeLimitsAndTheLabelsPanel()
    {
        const string labels = "Canvas/Labels Panel(Clone)/Scroll View/Content";
        var s = Screens(OpenView("Stars", "Stars Views Panel", "All Stars"), MenuPanel("Labels", "Labels Panel"),
            new[] {$"slide \"{labels}/Label Stars\" 0"}, Show, new[] {$"slide \"{labels}/Label Stars\" 6"}, Show,
            new[] {$"click \"{labels}/Prefer Common Names\"", $"click \"{labels}/Show Constellation Labels\"",
                $"click \"{labels}/Label Arms\"", $"click \"{labels}/Show Constellation Sectors\""}, Show);
        // The Sun heads each label list, and with the limit at 0 only the four stars brighter than
        // that are added.
        Assert.Equal("Sun,Sirius,Canopus,Rigil Kentaurus,Arcturus", Labels(s[0]));
        Assert.Contains("Text \"Label Stars Brighter Than Mag: 0.0\"", s[0]);
        // At 6 the text changes to Label All Stars and 28 names print, the Sun's included.
        Assert.Equal(28, Labels(s[1]).Split(',').Length);
        Assert.Contains("Text \"Label All Stars\"", s[1]);
        // With common names off, stars print catalogue names such as Alpha CMa, and the
        // constellation switch adds Canis Major.
        Assert.Contains("label \"Alpha CMa\"", s[2]);
        Assert.Contains("label \"Canis Major\"", s[2]);
        Assert.Contains("structure: Axes, Constellation Sectors, Arm Labels\n", s[2]);
    }

    [Fact]
    public void DeepSkyLabelsAtTheLimitAndTheMaximum()
    {
        const string labels = "Canvas/Labels Panel(Clone)/Scroll View/Content";
        var s = Screens(OpenView("Planetary Nebulae", "Planetary Nebulae Views Panel", "All Planetary Nebulae"),
            MenuPanel("Labels", "Labels Panel"), new[] {$"slide \"{labels}/Label DSOs\" 8.8"}, Show);
        // At 8.8 the deep sky slider labels four of the seven planetary nebulae, after the Sun.
        Assert.Equal("Sun,Ring Nebula,Dumbbell Nebula,Helix Nebula,Cat's Eye Nebula", Labels(s[0]));
    }

    [Fact]
    public void VisibilityCellsSwitchStructureSizesAndFps()
    {
        const string visibility = "Visibility Panel";
        var cells = new[] {"Show Galactic Axes", "Show Thin Disk", "Show Thick Disk", "Show Galactic Bulge", "Show Stellar Halo",
            "Show Dark Matter Halo", "Scale Deep Sky Objects", "Show FPS"};
        var s = Screens(OpenView("Galaxies", "Galaxies Views Panel", "All Galaxies"), Show, MenuPanel("Visibility", visibility, cells), Show,
            new[] {"click Canvas/Toolbar/Menu"}, MenuPanel("Visibility", visibility, "Show Galactic Axes"), Show);
        Assert.Contains("largest 0.1\n", s[0]);
        Assert.DoesNotContain("FPS Label", s[0]);
        // Each click toggles one cell: the axes are gone here and return after one more click,
        // while the five disk, bulge and halo parts have come on.
        Assert.Contains("structure: Thin Disk, Thick Disk, Galactic Bulge, Stellar Halo, Dark Matter Halo\n", s[1]);
        Assert.Contains("largest 140.3", s[1]);
        Assert.Contains("FPS Label \"FPS: 20\"", s[1]);
        Assert.Contains("structure: Axes, Thin Disk", s[2]);
    }

    [Fact]
    public void MenuRemovesStarsDeepSkyObjectsAndLabels()
    {
        var folder = MixedDefaults();
        var steps = new[] {"Remove All Stars", "Remove All Labels", "Remove All Deep Sky Objects"}
            .SelectMany(entry => MenuPanel(entry, null).Concat(Show)).ToArray();
        var s = Split(HostRun.RunIn(folder, steps));
        // Removing the two stars leaves M 13 and M 31.
        Assert.Equal(2, Particles(s[0]));
        Assert.Equal("Sun", Labels(s[1]));
        Assert.Equal(0, Particles(s[2]));
        Assert.DoesNotContain("Menu Panel", s[2]);
    }

    [Fact]
    public void OrientationActionsMoveCameraAndTarget()
    {
        const string o = "Orientation Panel";
        var folder = MixedDefaults();
        var steps = new[] {"Face-on", "Edge-on", "Center on Galactic Core", "Center on Sun", "Center on Selected Object", "Reset"}
            .SelectMany(c => MenuPanel("Orientation", o, c).Concat(Show)).ToArray();
        var s = Split(HostRun.RunIn(folder, steps));
        // Face-on puts the camera 2 units from the target along -z with y up.
        Assert.Contains("camera (-26.50, 0.00, -2.00) up (0.00, 1.00, 0.00) target (-26.50, 0.00, 0.00)", s[0]);
        Assert.Contains("camera (-26.50, -2.00, 0.00) up (0.00, 0.00, -1.00)", s[1]);
        Assert.Contains("camera (0.00, -2.00, 0.00) up (0.00, 0.00, -1.00) target (0.00, 0.00, 0.00)", s[2]);
        // The distance reads 2,000 ly after centring, and the two steps before it kept camera and
        // target 2 units apart.
        Assert.Contains("Distance to target: 2,000 ly", s[3]);
        Assert.Contains("target (-26.50, 0.00, -0.06)", s[3]);
        Assert.Contains("target (-26.49, 0.02, -0.06)", s[4]);
        // Reset puts the camera 150 units out on -y, looking at the origin.
        Assert.Contains("camera (0.00, -150.00, 0.00) up (0.00, 0.00, -1.00) target (0.00, 0.00, 0.00)", s[5]);
    }

    [Fact]
    public void ZoomButtonsMoveTheCameraToAndFromTheTarget()
    {
        var s = Screens(new[] {"hold \"Canvas/Toolbar/Zoom In\" 1"}, Show, new[] {"hold \"Canvas/Toolbar/Zoom Out\" 0.5"}, Show);
        // Only the leading digits are checked: 53,... after one second of Zoom In, then a value
        // starting with 8 after half a second of Zoom Out.
        Assert.Contains("Distance to target: 53,", s[0]);
        Assert.Contains("Distance to target: 8", s[1]);
    }
}
