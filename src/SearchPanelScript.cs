/*
 * Lists the catalogue objects whose name matches the typed text and opens an info panel for a
 * clicked one. SearchEditEnded clears the old cells and searches with the trimmed text. It then
 * builds one cell per result, whose index is its position in _results. CellClicked reads that
 * index back, so the cells and _results must come from the same search.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the catalogue objects with a name part equal to the typed text; a listed object opens its
/// info panel.
/// </summary>
public class SearchPanelScript : PanelScript
{
    public InputField searchField;
    public GameObject resultCellPrefab;
    public GameObject objectInfoPanelPrefab;

    private List<DSO> _results = new List<DSO>();

    public void SearchEditEnded()
    {
        var content = scrollRect.content;
        foreach (var cell in content.GetComponentsInChildren<DSOCellScript>(true))
        {
            Destroy(cell.gameObject);
        }
        var text = searchField.text.Trim();
        // Empty or all-space text skips the search and gives an empty list, so no cells are built;
        // any other text is passed as the only search term.
        _results = text.Length == 0 ? new List<DSO>() : Search.FindObjectsByName(new[] {text});
        for (var i = 0; i < _results.Count; i++)
        {
            var cell = Instantiate(resultCellPrefab, content, false);
            var cellScript = cell.GetComponent<DSOCellScript>();
            cellScript.mainText.text = _results[i].DisplayName;
            cellScript.detailText.text = _results[i].DetailText;
            cellScript.index = i;
            cellScript.clickedDelegate = gameObject;
        }
    }

    public override void CellClicked(GameObject cell)
    {
        // The clicked cell's index picks the object from the latest result list.
        var dso = _results[cell.GetComponent<CellScript>().index];
        var panel = Instantiate(objectInfoPanelPrefab);
        var panelScript = panel.GetComponent<ObjectInfoScript>();
        panelScript.currentDSO = dso;
        panelScript.ShowBackButton(true);
        OurGalaxy.instance.PushModal(panel);
    }
}
