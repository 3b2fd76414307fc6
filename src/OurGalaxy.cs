/*
 * Drives the galaxy view. Awake publishes the instance and a settings manager, and Start reads the
 * database and settings. Update zooms the camera toward or away from a target object and refreshes
 * the distance, field-of-view and FPS labels. ApplySettings and Show switch structure objects on
 * or off and mark catalogue objects Visible, then UpdateAfterAddOrRemove rebuilds particles and 3D
 * labels from that flag. The selection lives in SelectedDSO and shows as label colours and
 * quick-info text. Modal panels sit on a stack parented to the canvas, and each toolbar button
 * clears the stack and toggles its own panel.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The application: the galaxy view's camera, shown objects and labels, the sky view switch, and the
/// stack of modal panels opened from the toolbar.
/// </summary>
public class OurGalaxy : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; panels reach the application through it, so it is null before that.
    /// </summary>
    public static OurGalaxy instance;
    public static SettingsMgr settingsMgr;

    public Camera cameraComp;
    public GameObject targetObj;
    public GameObject galaxyObj;
    public GameObject sunObj;
    // Structure objects switched by the Visibility and Labels panels
    public GameObject axesObj;
    public GameObject thinDiskObj;
    public GameObject thickDiskObj;
    public GameObject galacticBulgeObj;
    public GameObject stellarHaloObj;
    public GameObject darkMatterHaloObj;
    public GameObject constellationSectorsObj;
    public GameObject armLabelsObj;
    // Parent of the 3D labels
    public GameObject labelsObj;
    public ParticleSystem dsoParticleSystem;
    public CanvasScript canvasScript;
    public SkyViewScript skyViewScript;
    // Panels opened from the toolbar
    public GameObject searchPanelPrefab;
    public GameObject objectInfoPanelPrefab;
    public GameObject viewsPanelPrefab;
    public GameObject menuPanelPrefab;
    public GameObject helpPanelPrefab;

    /// <summary>
    /// Sizes are in scene units. One scene unit stands for 1000 ly: positions are scaled by .001,
    /// and the distance label multiplies by 1000.
    /// </summary>
    private const float DSO_PARTICLE_SIZE = 0.1f;
    private const float STAR_PARTICLE_SIZE = 0.05f;
    /// <summary>
    /// Keeps a zooming camera off the target, where the offset would have no direction to
    /// normalise.
    /// </summary>
    private const float MIN_CAMERA_DISTANCE = 0.01f;

    private readonly List<GameObject> _modalPanels = new List<GameObject>();
    /// <summary>
    /// The prefab whose panel the toolbar last opened, compared in OpenToolbarPanel to make a
    /// second press close it.
    /// </summary>
    private GameObject _toolbarPanelPrefab;
    /// <summary>
    /// 1 while zoom-in is held, -1 while zoom-out is held, 0 otherwise.
    /// </summary>
    private int _zoomDirection;

    /// <summary>
    /// Recomputed on every read, so the colours follow the current night-vision state.
    /// </summary>
    public Color SunColor => DayOrNight(new Color(1f, 0.92f, 0.016f));
    public Color SelectedDSOColor => DayOrNight(new Color(0.2f, 1f, 0.2f));
    public Color UnselectedDSOColor => DayOrNight(Color.white);
    public DSO SelectedDSO { get; private set; }
    public float ScreenScale { get; private set; } = 1f;
    public bool HasModalPanels => _modalPanels.Count > 0;
    public SkyViewScript SkyViewScript => skyViewScript;

    private static Color DayOrNight(Color color)
    {
        return Utility.NightVision ? Utility.NightVisionColor(color) : color;
    }

    private void Awake()
    {
        instance = this;
        settingsMgr = new SettingsMgr();
        // SetScreenScale uses canvasScript, so that field must already be assigned when Awake
        // runs.
        SetScreenScale();
    }

    private void Start()
    {
        Database.ReadData();
        if (!settingsMgr.ReadFromDefaults())
        {
            // Runs only when ReadFromDefaults returns false.
            settingsMgr.ApplySettings();
        }
        ShowFPSChanged();
    }

    private void Update()
    {
        var camTransform = cameraComp.transform;
        var target = targetObj.transform.position;
        if (_zoomDirection != 0 && !settingsMgr.values.showingSkyView)
        {
            var offset = camTransform.position - target;
            // The distance changes by a fraction per second. Example: distance 10, zoom in,
            // deltaTime 0.02 gives 10 × 0.98 = 9.8; zoom out gives 10.2. The result never drops
            // below MIN_CAMERA_DISTANCE, even if a long frame makes the factor negative.
            var distance = Mathf.Max(MIN_CAMERA_DISTANCE, offset.magnitude * (1f - _zoomDirection * Time.deltaTime));
            camTransform.position = target + offset.normalized * distance;
        }
        var dist = Vector3.Distance(camTransform.position, target) * 1000f;
        canvasScript.distanceLabel.text = string.Format("Distance to target: {0:N0} ly", dist);
        canvasScript.fovLabel.text = string.Format("FOV: {0:F0}º", cameraComp.fieldOfView);
        // The FPS text is only computed while ShowFPSChanged has the label active.
        if (canvasScript.fpsLabel.gameObject.activeSelf)
        {
            canvasScript.fpsLabel.text = string.Format("FPS: {0:F0}", 1f / Time.deltaTime);
        }
    }

    private void OnApplicationQuit()
    {
        settingsMgr.WriteToDefaults();
    }

    public void SetScreenScale()
    {
        ScreenScale = Utility.PixelScale();
        canvasScript.transform.localScale = Vector3.one * ScreenScale;
    }

    // Modal panels

    public void PushModal(GameObject panel)
    {
        // With false the panel keeps its local layout, so the Place values set by UIBuilder.Panel
        // are relative to the canvas.
        panel.transform.SetParent(canvasScript.transform, false);
        _modalPanels.Add(panel);
        // Panels opened while night vision is on are colourised here, since NightVisionClicked
        // only recolours what exists when it is toggled.
        if (Utility.NightVision)
        {
            Utility.ColorizeForNightVision(panel);
        }
    }

    public void PopModal()
    {
        // Popping an empty stack does nothing.
        if (_modalPanels.Count > 0)
        {
            var panel = _modalPanels[_modalPanels.Count - 1];
            _modalPanels.RemoveAt(_modalPanels.Count - 1);
            Destroy(panel);
        }
    }

    /// <summary>
    /// Closes the panels above panel; null closes them all.
    /// </summary>
    public void PopModalTo(GameObject panel)
    {
        // If panel is not on the stack, the loop empties it, just as null does.
        while (_modalPanels.Count > 0 && _modalPanels[_modalPanels.Count - 1] != panel)
        {
            PopModal();
        }
    }

    /// <summary>
    /// A toolbar button closes the open panels, then opens its own panel unless that was the one open.
    /// </summary>
    private GameObject OpenToolbarPanel(GameObject prefab)
    {
        // Example: with Search open, pressing Search again closes it and opens nothing. With
        // Search open, pressing Views closes Search and opens Views. If the panel was closed by
        // its back button, the stack is empty, so the same button reopens it.
        var wasOpen = HasModalPanels && _toolbarPanelPrefab == prefab;
        PopModalTo(null);
        _toolbarPanelPrefab = wasOpen ? null : prefab;
        if (wasOpen)
        {
            return null;
        }
        // A fresh copy of the prefab, destroyed again by PopModal.
        var panel = Instantiate(prefab);
        PushModal(panel);
        return panel;
    }

    // Toolbar

    public void SearchClicked()
    {
        OpenToolbarPanel(searchPanelPrefab);
    }

    public void InfoClicked()
    {
        var panel = OpenToolbarPanel(objectInfoPanelPrefab);
        if (panel != null)
        {
            // Skipped when the press closed the panel; currentDSO may be null when nothing is
            // selected.
            panel.GetComponent<ObjectInfoScript>().currentDSO = SelectedDSO;
        }
    }

    public void ViewsClicked()
    {
        OpenToolbarPanel(viewsPanelPrefab);
    }

    public void MenuClicked()
    {
        OpenToolbarPanel(menuPanelPrefab);
    }

    public void HelpClicked()
    {
        OpenToolbarPanel(helpPanelPrefab);
    }

    public void NightVisionClicked()
    {
        Utility.NightVision = !Utility.NightVision;
        // Recolours the canvas tree, which includes any panels currently open.
        Utility.ColorizeForNightVision(canvasScript.gameObject);
        Database.sunDSO.GVLabelTextComp.color = SunColor;
        foreach (var cli in Database.ConstellationLabels.Where(c => c.gvLabelTextComp != null))
        {
            cli.gvLabelTextComp.color = UnselectedDSOColor;
        }
        // Reselecting the same object recolours every galaxy-view object label for the new mode.
        SelectDSO(SelectedDSO);
        skyViewScript.Layout();
        skyViewScript.UpdateConstLabelsVisibility();
        skyViewScript.UpdateDSOs();
    }

    public void ToggleSkyView(Button button)
    {
        // Only the sky button turns the sky view on; any other button shows the galaxy view.
        settingsMgr.values.showingSkyView = button == canvasScript.skyBtn;
        ShowSkyView(settingsMgr.values.showingSkyView);
    }

    private void ShowSkyView(bool show)
    {
        skyViewScript.SetViewActive(show);
        canvasScript.galaxyBtnImage.enabled = !show;
        canvasScript.skyBtnImage.enabled = show;
    }

    public void ZoomBtnDown(Button button)
    {
        // Any button other than zoomInBtn zooms out.
        var zoomIn = button == canvasScript.zoomInBtn;
        if (settingsMgr.values.showingSkyView)
        {
            skyViewScript.StartZoom(zoomIn ? ZoomType.ZoomIn : ZoomType.ZoomOut);
        }
        else
        {
            _zoomDirection = zoomIn ? 1 : -1;
        }
    }

    public void ZoomBtnUp(Button button)
    {
        // Stops both kinds of zoom, whichever view is showing.
        skyViewScript.StopZoom();
        _zoomDirection = 0;
    }

    // Settings and views

    public void ApplySettings(SettingsValues values)
    {
        ApplyCamera(values);
        axesObj.SetActive(values.showAxes);
        thinDiskObj.SetActive(values.showThinDisk);
        thickDiskObj.SetActive(values.showThickDisk);
        galacticBulgeObj.SetActive(values.showGalacticBulge);
        stellarHaloObj.SetActive(values.showStellarHalo);
        darkMatterHaloObj.SetActive(values.showDarkMatterHalo);
        constellationSectorsObj.SetActive(values.showConstellationSectors);
        armLabelsObj.SetActive(values.labelArms);
        LabelConstellationsGVChanged();

        // Labels are made again so that they follow preferCommonNames.
        RemoveAllLabels();
        foreach (var savedDSO in values.savedDSOs)
        {
            // A saved object not found in the catalogue is skipped.
            var dso = Database.FindDSOWith(savedDSO.Type, savedDSO.Names, savedDSO.Constellation);
            if (dso != null)
            {
                dso.ManuallyLabeled = savedDSO.ManuallyLabeled;
                ShowDSO(dso);
            }
        }
        // Particles and labels are rebuilt once, after all saved objects are shown.
        UpdateAfterAddOrRemove();
        // The selection is restored by matching its name string among visible objects. No match
        // leaves nothing selected.
        SelectDSO(Database.DeepSkyObjects.FirstOrDefault(d => d.Visible && d.CreateNamesStr() == values.selectedDSO));

        ShowSkyView(values.showingSkyView);
        skyViewScript.Layout();
        skyViewScript.UpdateConstLabelsVisibility();
    }

    /// <summary>
    /// Applies values, then shows exactly dsos. The selection stays only when clearSelection is false
    /// and the selected object is among dsos.
    /// </summary>
    public void Show(List<DSO> dsos, SettingsValues values, bool clearSelection)
    {
        // Captured first because removing the selected object inside RemoveAllDSOsOfType clears
        // SelectedDSO.
        var selected = SelectedDSO;
        settingsMgr.Apply(values);
        RemoveAllDSOsOfType(DSO.AllTypes);
        foreach (var dso in dsos)
        {
            ShowDSO(dso);
        }
        UpdateAfterAddOrRemove();
        // The old selection survives only if it is among the objects now shown.
        SelectDSO(!clearSelection && dsos.Contains(selected) ? selected : null);
    }

    // Shown objects

    public void ShowDSO(DSO dso)
    {
        dso.Visible = true;
        var (x, y, z) = Utility.Xyz(dso);
        // The same .001 scale is used for labels and for CenterOnSelectedObject.
        dso.ParticlePosition = new Vector3(x, y, z) * .001f;
    }

    public void RemoveDSO(DSO dso)
    {
        dso.Visible = false;
        // Cleared, so an object shown again is labelled only by the magnitude limits.
        dso.ManuallyLabeled = false;
        RemoveLabels(dso);
        if (dso == SelectedDSO)
        {
            SelectDSO(null);
        }
    }

    public void RemoveAllDSOsOfType(int[] types)
    {
        foreach (var dso in Database.DeepSkyObjects.Where(d => d.Visible && types.Contains(d.Type)))
        {
            RemoveDSO(dso);
        }
        UpdateAfterAddOrRemove();
    }

    public void UpdateAfterAddOrRemove()
    {
        UpdateParticles();
        UpdateDSOLabels(DSO.AllTypes);
        skyViewScript.UpdateDSOs();
    }

    private void UpdateParticles()
    {
        // When scaling is on, objects other than stars take their true width and height × .001,
        // but never less than the default size. Example: width 300, height 50 gives (0.3, 0.1,
        // 0.1). Stars are always a 0.05 cube.
        var scale = settingsMgr.values.scaleDSOs;
        var particles = new List<ParticleSystem.Particle>();
        foreach (var dso in Database.DeepSkyObjects.Where(d => d.Visible))
        {
            var size = dso.Type == DSO.STAR_TYPE ? STAR_PARTICLE_SIZE : DSO_PARTICLE_SIZE;
            dso.ParticleSize = scale && dso.Type != DSO.STAR_TYPE
                ? new Vector3(Mathf.Max(size, dso.TrueWidth * .001f), Mathf.Max(size, dso.TrueHeight * .001f), size)
                : new Vector3(size, size, size);
            particles.Add(new ParticleSystem.Particle
            {
                position = dso.ParticlePosition,
                startSize3D = dso.ParticleSize,
                startColor = Color.white
            });
        }
        // Replaces the system's particles with this set; with no visible objects it holds none.
        dsoParticleSystem.SetParticles(particles.ToArray(), particles.Count);
    }

    public void SelectDSO(DSO dso)
    {
        SelectedDSO = dso;
        // Only objects that have a label are recoloured, so the previously selected one returns to
        // the unselected colour.
        foreach (var shown in Database.DeepSkyObjects.Where(d => d.GVLabelTextComp != null))
        {
            shown.GVLabelTextComp.color = shown == dso ? SelectedDSOColor : UnselectedDSOColor;
        }
        skyViewScript.UpdateSelectedObject();
        // A null selection empties the quick-info text.
        canvasScript.quickInfoLabel.text = dso == null ? "" : dso.DisplayName + "\n" + dso.DetailText;
    }

    // Labels

    public (RectTransform, TMP_Text) CreateLabel(Vector3 position, string text, float fontSize, FontStyles fontStyle)
    {
        var labelObj = new GameObject(text);
        var textComp = labelObj.AddComponent<TextMeshPro>();
        textComp.text = text;
        textComp.fontSize = fontSize;
        textComp.fontStyle = fontStyle;
        textComp.color = UnselectedDSOColor;
        labelObj.AddComponent<AlignTowardsCameraScript>();
        var labelTransform = labelObj.GetComponent<RectTransform>();
        labelTransform.SetParent(labelsObj.transform, false);
        // Position is set after parenting, so it is a world position whatever labelsObj's
        // transform is.
        labelTransform.position = position;
        return (labelTransform, textComp);
    }

    private static bool IsLabeled(DSO dso, SettingsValues values)
    {
        if (dso.ManuallyLabeled)
        {
            // A manual label always wins over the magnitude limits.
            return true;
        }
        if (dso.Type == DSO.STAR_TYPE)
        {
            // A limit at or above its maximum labels every star. Otherwise only stars with
            // magnitude at or below the limit are labelled: with limit 6, magnitude 5.5 is
            // labelled and 6.5 is not.
            return values.labelBrightStars && (values.labelBrightStarsLimit >= SettingsMgr.LABEL_STARS_LIMIT_MAX
                || dso.Magnitude <= values.labelBrightStarsLimit);
        }
        return values.labelDeepSky && (values.labelDeepSkyLimit >= SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX
            || dso.Magnitude <= values.labelDeepSkyLimit);
    }

    /// <summary>
    /// Gives each shown object of the types a label when it is manually labeled or within the Labels
    /// panel's magnitude limit, and takes it from the others.
    /// </summary>
    public void UpdateDSOLabels(int[] types)
    {
        var values = settingsMgr.values;
        foreach (var dso in Database.DeepSkyObjects.Where(d => types.Contains(d.Type)))
        {
            // Hidden objects never keep or get a label.
            var labeled = dso.Visible && IsLabeled(dso, values);
            if (labeled && dso.GVLabelTransform == null)
            {
                (dso.GVLabelTransform, dso.GVLabelTextComp) = CreateLabel(dso.ParticlePosition, dso.DisplayName, 12f, FontStyles.Normal);
                // A new label takes the selected colour if its object is the current selection.
                dso.GVLabelTextComp.color = dso == SelectedDSO ? SelectedDSOColor : UnselectedDSOColor;
            }
            else if (!labeled && dso.GVLabelTransform != null)
            {
                // Also drops the object's sky-view label.
                RemoveLabels(dso);
            }
        }
        skyViewScript.UpdateDSOLabels();
    }

    private static void RemoveLabels(DSO dso)
    {
        if (dso.GVLabelTransform != null)
        {
            Destroy(dso.GVLabelTransform.gameObject);
            // References are nulled so later checks treat the object as unlabeled.
            dso.GVLabelTransform = null;
            dso.GVLabelTextComp = null;
        }
        if (dso.SVLabelTransform != null)
        {
            Destroy(dso.SVLabelTransform.gameObject);
            dso.SVLabelTransform = null;
            dso.SVLabelTextComp = null;
        }
    }

    public void RemoveAllLabels()
    {
        foreach (var dso in Database.DeepSkyObjects)
        {
            RemoveLabels(dso);
        }
    }

    public void LabelStarsChanged()
    {
        UpdateDSOLabels(DSO.StarTypes);
    }

    public void LabelDSOsChanged()
    {
        UpdateDSOLabels(DSO.DeepSkyTypes);
    }

    public void ShowConstellationSectorsChanged()
    {
        constellationSectorsObj.SetActive(settingsMgr.values.showConstellationSectors);
    }

    public void LabelArmsChanged()
    {
        armLabelsObj.SetActive(settingsMgr.values.labelArms);
    }

    public void LabelConstellationsGVChanged()
    {
        var show = settingsMgr.values.showConstellationLabelsGV;
        foreach (var cli in Database.ConstellationLabels)
        {
            if (show && cli.gvLabelTransform == null)
            {
                // Uses the same .001 scale as object positions. An abbreviation with no entry is
                // shown as it is.
                var position = new Vector3(cli.x, cli.y, cli.z) * .001f;
                var name = ConstellationData.ConstellationForAbbr(cli.name);
                (cli.gvLabelTransform, cli.gvLabelTextComp) = CreateLabel(position, name, 14f, FontStyles.Italic);
            }
            else if (!show && cli.gvLabelTransform != null)
            {
                Destroy(cli.gvLabelTransform.gameObject);
                cli.gvLabelTransform = null;
                cli.gvLabelTextComp = null;
            }
        }
    }

    public void LabelConstellationsSVChanged()
    {
        skyViewScript.UpdateConstLabelsVisibility();
    }

    // Visibility

    public void ShowAxesChanged()
    {
        axesObj.SetActive(settingsMgr.values.showAxes);
    }

    public void ShowThinDiskChanged()
    {
        thinDiskObj.SetActive(settingsMgr.values.showThinDisk);
    }

    public void ShowThickDiskChanged()
    {
        thickDiskObj.SetActive(settingsMgr.values.showThickDisk);
    }

    public void ShowGalacticBulgeChanged()
    {
        galacticBulgeObj.SetActive(settingsMgr.values.showGalacticBulge);
    }

    public void ShowStellarHaloChanged()
    {
        stellarHaloObj.SetActive(settingsMgr.values.showStellarHalo);
    }

    public void ShowDarkMatterHaloChanged()
    {
        darkMatterHaloObj.SetActive(settingsMgr.values.showDarkMatterHalo);
    }

    public void ScaleDeepSkyObjectsChanged()
    {
        UpdateParticles();
    }

    public void ShowFPSChanged()
    {
        // Only a stored value of 1 shows the label; a missing key counts as 0.
        canvasScript.fpsLabel.gameObject.SetActive(PlayerPrefs.GetInt("ShowFPS", 0) == 1);
    }

    // Orientation

    private void SetCamera(Vector3 position, Vector3 up)
    {
        var camTransform = cameraComp.transform;
        camTransform.position = position;
        // The camera turns to face the target, with up as the hint for its roll.
        camTransform.LookAt(targetObj.transform.position, up);
    }

    private void CenterOn(Vector3 position)
    {
        var offset = cameraComp.transform.position - targetObj.transform.position;
        targetObj.transform.position = position;
        // The camera keeps its offset and up vector, so it moves with the target without turning.
        SetCamera(position + offset, cameraComp.transform.up);
    }

    private float TargetDistance => Vector3.Distance(cameraComp.transform.position, targetObj.transform.position);

    private void ApplyCamera(SettingsValues values)
    {
        cameraComp.fieldOfView = values.cameraFieldOfView;
        targetObj.transform.position = new Vector3(values.targetX, values.targetY, values.targetZ);
        SetCamera(new Vector3(values.cameraX, values.cameraY, values.cameraZ),
            new Vector3(values.cameraUpX, values.cameraUpY, values.cameraUpZ));
    }

    public void ResetOrientation()
    {
        // A default-constructed SettingsValues supplies the default camera placement.
        ApplyCamera(new SettingsValues());
    }

    /// <summary>
    /// Looks down on the plane from galactic north, at the same distance from the target.
    /// </summary>
    public void OrientToFace()
    {
        // Example: target at the origin, distance 5: camera at (0, 0, -5), with y up.
        SetCamera(targetObj.transform.position + new Vector3(0f, 0f, -TargetDistance), Vector3.up);
    }

    /// <summary>
    /// Looks along the plane, at the same distance from the target.
    /// </summary>
    public void OrientToEdge()
    {
        // Example: target at the origin, distance 5: camera at (0, -5, 0), with -z as up.
        SetCamera(targetObj.transform.position + new Vector3(0f, -TargetDistance, 0f), new Vector3(0f, 0f, -1f));
    }

    public void CenterOnGalacticCore()
    {
        CenterOn(galaxyObj.transform.position);
    }

    public void CenterOnSun()
    {
        CenterOn(sunObj.transform.position);
    }

    public void CenterOnSelectedObject()
    {
        if (SelectedDSO != null)
        {
            var (x, y, z) = Utility.Xyz(SelectedDSO);
            // Same scale as the object's particle, so the view centres on it. Does nothing when
            // nothing is selected.
            CenterOn(new Vector3(x, y, z) * .001f);
        }
    }
}
