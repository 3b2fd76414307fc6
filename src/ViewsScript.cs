/*
 * Base for the views panels: ShowInfoPanel opens a ViewsInfoScript modal with the given title,
 * filled from a Resources text asset at that path.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ViewsScript : PanelScript
{
    public GameObject viewsInfoPanelPrefab;

    protected void ShowInfoPanel(string title, string filename)
    {
        var panel = Instantiate(viewsInfoPanelPrefab);
        var panelScript = panel.GetComponent<ViewsInfoScript>();
        panelScript.SetTitle(title);
        var infoFile = Resources.Load<TextAsset>(filename);
        panelScript.SetInfoText(infoFile.text, false);
        OurGalaxy.instance.PushModal(panel);
    }
}
