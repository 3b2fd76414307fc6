/*
 * Keeps a panel of checkbox cells in step with display settings. Start copies the stored values
 * into each cell's checked state. CellClicked flips the clicked cell, writes its new state back
 * and tells OurGalaxy.instance to react. Seven toggles are stored in OurGalaxy.settingsMgr.values,
 * while the FPS toggle is stored in PlayerPrefs under "ShowFPS".
 */
using UnityEngine;

public class MenuVisibilityScript : PanelScript
{
	public CheckedCellScript showGalacticAxesScript;
	public CheckedCellScript showThinDiskScript;
	public CheckedCellScript showThickDiskScript;
	public CheckedCellScript showStellarHaloScript;
	public CheckedCellScript showGalacticBulgeScript;
	public CheckedCellScript showDarkMatterHaloScript;
	public CheckedCellScript scaleDeepSkyObjectsScript;

	public CheckedCellScript showFPSScript;

	/// <summary>
	/// The cell is toggled before the comparisons, so the value written back is always the new
	/// state. A cell without a CheckedCellScript leaves ccScript null, which matches none of the
	/// assigned fields.
	/// </summary>
	public override void CellClicked(GameObject cell)
	{
		CheckedCellScript ccScript = cell.GetComponent<CheckedCellScript>();
		if (ccScript != null)
		{
			// cells only contain CheckedCellScript on the left for our purposes
			ccScript.IsChecked = ! ccScript.IsChecked;
		}

		if (ccScript == showGalacticAxesScript)
		{
			OurGalaxy.settingsMgr.values.showAxes = ccScript.IsChecked;
			OurGalaxy.instance.ShowAxesChanged();
		}
		else if (ccScript == showThinDiskScript)
		{
			OurGalaxy.settingsMgr.values.showThinDisk = ccScript.IsChecked;
			OurGalaxy.instance.ShowThinDiskChanged();
		}
		else if (ccScript == showThickDiskScript)
		{
			OurGalaxy.settingsMgr.values.showThickDisk = ccScript.IsChecked;
			OurGalaxy.instance.ShowThickDiskChanged();
		}
		else if (ccScript == showGalacticBulgeScript)
		{
			OurGalaxy.settingsMgr.values.showGalacticBulge = ccScript.IsChecked;
			OurGalaxy.instance.ShowGalacticBulgeChanged();
		}
		else if (ccScript == showStellarHaloScript)
		{
			OurGalaxy.settingsMgr.values.showStellarHalo = ccScript.IsChecked;
			OurGalaxy.instance.ShowStellarHaloChanged();
		}
		else if (ccScript == showDarkMatterHaloScript)
		{
			OurGalaxy.settingsMgr.values.showDarkMatterHalo = ccScript.IsChecked;
			OurGalaxy.instance.ShowDarkMatterHaloChanged();
		}
		else if (ccScript == scaleDeepSkyObjectsScript)
		{
			OurGalaxy.settingsMgr.values.scaleDSOs = ccScript.IsChecked;
			OurGalaxy.instance.ScaleDeepSkyObjectsChanged();
		}
		else if (ccScript == showFPSScript)
		{
			// The FPS flag is stored as 1 or 0 in PlayerPrefs, not in the settings values. Start
			// reads it back with a default of 0, so it stays off until it has been set.
			bool show = ccScript.IsChecked;
			PlayerPrefs.SetInt("ShowFPS", show ? 1 : 0);
			OurGalaxy.instance.ShowFPSChanged();
		}
	}

	/// <summary>
	/// Assigning IsChecked here only sets the display. Nothing is written back and no Changed
	/// callback is fired.
	/// </summary>
	void Start()
	{
		SettingsValues values = OurGalaxy.settingsMgr.values;

		showGalacticAxesScript.IsChecked = values.showAxes;
		showThinDiskScript.IsChecked = values.showThinDisk;
		showThickDiskScript.IsChecked = values.showThickDisk;
		showGalacticBulgeScript.IsChecked = values.showGalacticBulge;
		showStellarHaloScript.IsChecked = values.showStellarHalo;
		showDarkMatterHaloScript.IsChecked = values.showDarkMatterHalo;
		scaleDeepSkyObjectsScript.IsChecked = values.scaleDSOs;

		showFPSScript.IsChecked = (PlayerPrefs.GetInt("ShowFPS", 0) > 0);
	}
}
