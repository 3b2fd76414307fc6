using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of every modal panel: its cells report clicks here, and its back button closes the panel.
/// </summary>
public class PanelScript : MonoBehaviour, IClickedDelegate
{
    public ScrollRect scrollRect;
    public GameObject backButton;
    public GameObject titleObj;
    public GameObject blankSpace;
    public List<InputField> inputFields = new List<InputField>();

    public virtual void CellClicked(GameObject cell)
    {
    }

    public virtual void SliderChanged(GameObject cell)
    {
    }

    public void BackClicked()
    {
        OurGalaxy.instance.PopModal();
    }
}
