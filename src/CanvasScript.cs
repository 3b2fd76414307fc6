/*
 * Holds references to the toolbar, the zoom and view buttons, the sky-view panel and the status
 * labels. Each click handler forwards straight to the matching method on the shared
 * OurGalaxy.instance, so the behaviour lives there rather than here.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScript : MonoBehaviour
{
    public GameObject toolbar;
    public Button zoomInBtn;
    public Button zoomOutBtn;
    public Button galaxyBtn;
    public Button skyBtn;
    public Image galaxyBtnImage;
    public Image skyBtnImage;
    public GameObject skyViewPanel;
    public Text distanceLabel;
    public Text fovLabel;
    public Text quickInfoLabel;
    public Text fpsLabel;

    public void SearchClicked()
    {
        OurGalaxy.instance.SearchClicked();
    }
    public void InfoClicked()
    {
        OurGalaxy.instance.InfoClicked();
    }
    public void ViewsClicked()
    {
        OurGalaxy.instance.ViewsClicked();
    }
    public void MenuClicked()
    {
        OurGalaxy.instance.MenuClicked();
    }
    public void NightVisionClicked()
    {
        OurGalaxy.instance.NightVisionClicked();
    }
    public void HelpClicked()
    {
        OurGalaxy.instance.HelpClicked();
    }
    /// <summary>
    /// The pressed button is handed on unchanged to OurGalaxy.instance.ToggleSkyView.
    /// </summary>
    public void ToggleSkyView(Button button)
    {
        OurGalaxy.instance.ToggleSkyView(button);
    }
}
