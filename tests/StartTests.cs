/*
 * Checks the screen the host prints at start, and the way toolbar buttons and Back open and close
 * panels.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheGalaxyViewWithToolbarAndSunLabel()
    {
        var screen = HostRun.Run("show");
        // The catalogue loaded at start is expected to hold exactly 71 objects.
        Assert.Equal(71, Database.DeepSkyObjects.Count);
        Assert.Contains("label \"Sun\" #FFEB04", screen);
        // The four-space indent and trailing newline require each toolbar button to appear on a
        // line of its own at toolbar depth.
        foreach (var button in new[] {"Search", "Info", "Views", "Menu", "Night Vision", "Help", "Galaxy", "Sky", "Zoom In", "Zoom Out"})
            Assert.Contains($"    {button}\n", screen);
        Assert.Contains("Distance to target: 150,000 ly", screen);
        Assert.DoesNotContain("Sky View", screen);
    }

    [Fact]
    public void SubPanelBackReturnsToTheMenu()
    {
        // Back in a sub-panel closes only that panel; the menu under it stays open.
        var screens = GalaxyViewTests.Split(HostRun.Run("click Canvas/Toolbar/Menu", "click \"Canvas/Menu Panel(Clone)/Scroll View/Content/Orientation\"",
            "show", "click \"Canvas/Orientation Panel(Clone)/Back\"", "show"));
        Assert.Contains("Menu Panel(Clone)", screens[0]);
        Assert.Contains("Orientation Panel(Clone)", screens[0]);
        Assert.Contains("Menu Panel(Clone)", screens[1]);
        Assert.DoesNotContain("Orientation Panel(Clone)", screens[1]);
    }

    [Fact]
    public void ToolbarButtonOpensItsPanelAndClosesItAgain()
    {
        // A second click on the same toolbar button closes the panel it opened.
        var screens = GalaxyViewTests.Split(HostRun.Run("click Canvas/Toolbar/Views", "show", "click Canvas/Toolbar/Views", "show"));
        Assert.Contains("Views Panel(Clone)", screens[0]);
        Assert.Contains("Galactic Structure", screens[0]);
        Assert.DoesNotContain("Views Panel(Clone)", screens[1]);
    }
}
