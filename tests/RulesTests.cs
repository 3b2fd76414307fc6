/*
 * Unit tests that call code directly instead of going through the host. Coordinate strings are
 * parsed, formatted back and converted to galactic coordinates. Scripts never opened through the
 * host are built on bare GameObjects, wired up by hand, and driven through their public methods.
 */
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CoordsTests
{
    [Fact]
    public void ParsesAndFormatsRaAndDec()
    {
        // Worked RA: (20 + 41/60 + 25.9/3600) × 15 = 20.690528 × 15 = 310.3579 degrees. Dec: −(16
        // + 42/60 + 58/3600) = −16.7161. Both are checked to 3 decimals.
        Assert.Equal(310.3579f, Coords.ParseRaStr("20 41 25.9"), 3);
        Assert.Equal(-16.7161f, Coords.ParseDecStr("-16 42 58"), 3);
        // Round trips format seconds with two decimals, so 25.9 comes back as 25.90.
        Assert.Equal("20h 41m 25.90s", Coords.ToHhmmss(Coords.ParseRaStr("20 41 25.9")));
        Assert.Equal("-16º 42' 58.00\"", Coords.ToDdmmss(Coords.ParseDecStr("-16 42 58")));
    }

    [Fact]
    public void ConvertsDenebToGalactic()
    {
        var galactic = new GalacticCoords();
        CoordsTransform.Equa2000ToGalactic(new Coords(Coords.ParseRaStr("20 41 25.9"), Coords.ParseDecStr("45 16 49")), galactic);
        // Each galactic value only has to fall within a one-degree window.
        Assert.InRange(galactic.Lon, 83.8f, 84.8f);
        Assert.InRange(galactic.Lat, 1.5f, 2.5f);
    }
}

public class UnopenedScriptsTests
{
    /// <summary>
    /// Each helper object is parented under the panel's GameObject so it lives in the same
    /// hierarchy.
    /// </summary>
    private static T AddText<T>(GameObject parent, string name) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    [Fact]
    public void AnnouncementPanelShowsValuesAndOpensItsAction()
    {
        var go = new GameObject("Announcement");
        var panel = go.AddComponent<AnnouncementPanelScript>();
        panel.titleText = AddText<Text>(go, "Title");
        panel.messageText = AddText<Text>(go, "Message");
        panel.okButtonText = AddText<Text>(go, "OK");
        panel.actionButtonText = AddText<Text>(go, "Action");

        // A non-empty URL is given, so ActionClicked is expected to open it and hide the panel.
        panel.SetValues("New", "A new version", "OK", "Get it", "https://example.org/new");
        Assert.Equal("A new version", panel.messageText.text);
        panel.ActionClicked();
        Assert.Equal("https://example.org/new", Application.lastOpenedURL);
        Assert.False(go.activeSelf);

        go.SetActive(true);
        // The panel was hidden by the last click, so it is shown again first. An empty URL must
        // then hide the action button.
        panel.SetValues("New", "No link", "OK", "Get it", "");
        Assert.False(panel.actionButtonText.gameObject.activeSelf);
        panel.OKClicked();
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void DropdownSampleReportsTheSelection()
    {
        var go = new GameObject("Dropdowns");
        var sample = go.AddComponent<DropdownSample>();
        var text = AddText<TextMeshProUGUI>(go, "Text");
        var without = AddText<TMP_Dropdown>(go, "Without");
        var with = AddText<TMP_Dropdown>(go, "With");
        // The fields are private and set by name through reflection. If they are renamed, GetField
        // returns null and SetValue throws.
        foreach (var (field, value) in new (string, object)[] {("text", text), ("dropdownWithoutPlaceholder", without), ("dropdownWithPlaceholder", with)})
            typeof(DropdownSample).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(sample, value);

        // A value of −1 on the dropdown with a placeholder means nothing is chosen, which gives
        // the error text.
        with.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
        without.value = 2;
        with.value = 1;
        sample.OnButtonClick();
        // The message lists the dropdown without a placeholder first, then the one with it.
        Assert.Equal("Selected values:\n2 - 1", text.text);
    }
}
