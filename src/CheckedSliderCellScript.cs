/*
 * Adds a slider to a checked cell; SliderValue reads and writes the slider's value directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckedSliderCellScript : CheckedCellScript
{
    public Slider sliderComp;

    public GameObject sliderDelegate;

    public float SliderValue
    {
        get => sliderComp.value;
        set
        {
            sliderComp.value = value;
        }
    }
}
