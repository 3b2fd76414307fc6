/*
 * Settings panel for labeling. Each checkbox or slider cell writes its new state into
 * OurGalaxy.settingsMgr.values and then asks OurGalaxy to refresh the affected labels. Start first
 * copies the stored settings into the controls. Slider changes are ignored until Start has
 * finished, so those initial assignments neither write back nor trigger relabeling. The two
 * brightness sliders are interactable only while their checkbox is on.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuLabelsScript : PanelScript
{
    public CheckedSliderCellScript labelStarsBrighterThanScript;
    public CheckedSliderCellScript labelDSOsBrighterThanScript;
    public CheckedCellScript showConstellationSectorsScript;
    public CheckedCellScript labelArmsScript;
    public CheckedCellScript showConstellationLabelsScript;
    public CheckedCellScript preferCommonNamesScript;

    /// <summary>
    /// False until Start has loaded every control; SliderChanged checks it.
    /// </summary>
    private bool _initialized;

    /// <summary>
    /// Toggles the clicked cell's checkbox before comparing it with the known cells, so the value
    /// stored is the new state. A cell without CheckedCellScript matches none of them and changes
    /// nothing.
    /// </summary>
    public override void CellClicked(GameObject cell)
    {
        var og = OurGalaxy.instance;
        var values = OurGalaxy.settingsMgr.values;
        var checkedCell = cell.GetComponent<CheckedCellScript>();
        if (checkedCell != null)
            checkedCell.IsChecked = !checkedCell.IsChecked;
        if (checkedCell == labelStarsBrighterThanScript)
        {
            values.labelBrightStars = labelStarsBrighterThanScript.IsChecked;
            labelStarsBrighterThanScript.sliderComp.interactable = values.labelBrightStars;
            og.LabelStarsChanged();
        }
        else if (checkedCell == labelDSOsBrighterThanScript)
        {
            values.labelDeepSky = labelDSOsBrighterThanScript.IsChecked;
            labelDSOsBrighterThanScript.sliderComp.interactable = values.labelDeepSky;
            og.LabelDSOsChanged();
        }
        else if (checkedCell == showConstellationSectorsScript)
        {
            values.showConstellationSectors = showConstellationSectorsScript.IsChecked;
            og.ShowConstellationSectorsChanged();
        }
        else if (checkedCell == labelArmsScript)
        {
            values.labelArms = labelArmsScript.IsChecked;
            og.LabelArmsChanged();
        }
        else if (checkedCell == showConstellationLabelsScript)
        {
            // SV and GV constellation-label settings are stored separately; showingSkyView decides
            // which one this checkbox edits.
            if (values.showingSkyView)
            {
                values.showConstellationLabelsSV = showConstellationLabelsScript.IsChecked;
                og.LabelConstellationsSVChanged();
            }
            else {
                values.showConstellationLabelsGV = showConstellationLabelsScript.IsChecked;
                og.LabelConstellationsGVChanged();
            }
        }
        else if (checkedCell == preferCommonNamesScript)
        {
            // Every existing label is removed and rebuilt in both views so names are read again
            // through DSO.DisplayName with the new preference.
            values.preferCommonNames = preferCommonNamesScript.IsChecked;
            og.RemoveAllLabels();
            og.UpdateDSOLabels(DSO.AllTypes);
            og.SkyViewScript.RemoveAllDSOLabels();
            og.SkyViewScript.UpdateDSOLabels();
        }
    }

    /// <summary>
    /// At the slider's maximum the text says every object is labeled. Otherwise it shows the limit
    /// to one decimal: 6.5 gives "Label DSOs Brighter Than Mag: 6.5".
    /// </summary>
    private void UpdateDSOsLabel(Text text, Slider slider)
    {
        if (slider.value == slider.maxValue)
            text.text = "Label All Deep Sky Objects";
        else
            text.text = string.Format("Label DSOs Brighter Than Mag: {0:N1}", slider.value);
    }

    /// <summary>
    /// Same rule as UpdateDSOsLabel, worded for stars.
    /// </summary>
    private void UpdateStarsLabel(Text text, Slider slider)
    {
        if (slider.value == slider.maxValue)
            text.text = "Label All Stars";
        else
            text.text = string.Format("Label Stars Brighter Than Mag: {0:N1}", slider.value);
    }

    /// <summary>
    /// Copies stored settings into the controls. The constellation checkbox shows the SV or GV
    /// setting depending on showingSkyView.
    /// </summary>
    private void Start()
    {
        var values = OurGalaxy.settingsMgr.values;
        labelStarsBrighterThanScript.IsChecked = values.labelBrightStars;
        labelStarsBrighterThanScript.sliderComp.interactable = values.labelBrightStars;
        labelStarsBrighterThanScript.SliderValue = values.labelBrightStarsLimit;
        UpdateStarsLabel(labelStarsBrighterThanScript.textComp, labelStarsBrighterThanScript.sliderComp);

        labelDSOsBrighterThanScript.IsChecked = values.labelDeepSky;
        labelDSOsBrighterThanScript.sliderComp.interactable = values.labelDeepSky;
        labelDSOsBrighterThanScript.SliderValue = values.labelDeepSkyLimit;
        UpdateDSOsLabel(labelDSOsBrighterThanScript.textComp, labelDSOsBrighterThanScript.sliderComp);

        labelArmsScript.IsChecked = values.labelArms;

        showConstellationSectorsScript.IsChecked = values.showConstellationSectors;

        showConstellationLabelsScript.IsChecked = values.showingSkyView ?
            values.showConstellationLabelsSV : values.showConstellationLabelsGV;

        preferCommonNamesScript.IsChecked = values.preferCommonNames;

        // set this now so we don't respond to these initial action triggers
        _initialized = true;
    }

    /// <summary>
    /// Ignored before Start completes. Otherwise it stores the slider value as the star or DSO
    /// magnitude limit, refreshes that slider's caption and triggers relabeling.
    /// </summary>
    public override void SliderChanged(GameObject cell)
    {
        if (_initialized)
        {
            var slider = cell.GetComponent<CheckedSliderCellScript>();
            if (slider != null)
            {
                if (slider == labelStarsBrighterThanScript)
                {
                    OurGalaxy.settingsMgr.values.labelBrightStarsLimit = slider.SliderValue;
                    UpdateStarsLabel(labelStarsBrighterThanScript.textComp, slider.sliderComp);
                    OurGalaxy.instance.LabelStarsChanged();
                }
                else if (slider == labelDSOsBrighterThanScript)
                {
                    OurGalaxy.settingsMgr.values.labelDeepSkyLimit = slider.SliderValue;
                    UpdateDSOsLabel(labelDSOsBrighterThanScript.textComp, slider.sliderComp);
                    OurGalaxy.instance.LabelDSOsChanged();
                }
            }
        }
    }

}
