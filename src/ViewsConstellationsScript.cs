/*
 * Lists every constellation that has a star in the database and turns a click into a view of its
 * stars from the Sun. Start gathers the distinct abbreviations into _constellations and builds one
 * cell per entry, with its position as index. CellClicked and ShowInfoForCell map that index back
 * through the list, so the list must not change after Start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A cell for each constellation of the star catalogue; a cell shows that constellation's stars,
/// seen from the Sun.
/// </summary>
public class ViewsConstellationsScript : ViewsScript
{
    public GameObject constellationCellPrefab;

    // Abbreviations of the listed constellations, in cell order
    private readonly List<string> _constellations = new List<string>();

    public void Start()
    {
        // Sorting uses the full names that ConstellationForAbbr returns, so the cells run in
        // string order of name, not of abbreviation.
        _constellations.AddRange(Database.DeepSkyObjects.Where(dso => dso.Type == DSO.STAR_TYPE)
            .Select(dso => dso.Constellation).Distinct().OrderBy(ConstellationData.ConstellationForAbbr));
        var content = scrollRect.content;
        for (var i = 0; i < _constellations.Count; i++)
        {
            var cell = Instantiate(constellationCellPrefab, content, false);
            var cellScript = cell.GetComponent<ConstellationsCellScript>();
            cellScript.mainText.text = ConstellationData.ConstellationForAbbr(_constellations[i]);
            cellScript.index = i;
            cellScript.clickedDelegate = gameObject;
            cellScript.viewsConstellationScript = this;
        }
        // blankSpace is moved under the content after all cells are built, so it becomes the last
        // child.
        blankSpace.transform.SetParent(content);
    }

    public override void CellClicked(GameObject cell)
    {
        var cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null)
        {
            var abbr = _constellations[cellScript.index];
            var searchResults = Database.DeepSkyObjects
                .Where(dso => dso.Type == DSO.STAR_TYPE && dso.Constellation == abbr).ToList();
            // First throws when no label has this abbreviation, so each constellation that has
            // stars needs a label.
            var label = Database.ConstellationLabels.First(cli => cli.name == abbr);

            var settings = new SettingsValues();
            settings.labelBrightStars = true;
            settings.labelBrightStarsLimit = SettingsMgr.LABEL_STARS_LIMIT_MAX;
            var sun = OurGalaxy.instance.sunObj.transform.position;
            settings.SetCameraPosition(sun.x, sun.y, sun.z);
            // Label coordinates are scaled down by 1000; for example, a label at x 5000 gives a
            // target x of 5.
            settings.SetTargetPosition(label.x * .001f, label.y * .001f, label.z * .001f);
            OurGalaxy.instance.Show(searchResults, settings, true);
            OurGalaxy.instance.PopModalTo(null);
        }
    }

    public void ShowInfoForCell(ConstellationsCellScript cell)
    {
        var abbr = _constellations[cell.index];
        ShowInfoPanel(ConstellationData.ConstellationForAbbr(abbr), "Info/Builtin/Stars/Constellations/" + abbr);
    }
}
