/*
 * Runs the views panel, which switches between built-in view categories and custom views saved as
 * ".ourgalaxy" files in Application.persistentDataPath. A built-in cell opens a category panel
 * chosen by its index, and a custom cell loads its saved file into the settings manager.
 * RefreshCustomViews rebuilds _savedFiles and the cells together, so a cell's index is its
 * position in _savedFiles. A newly saved view stays editable by name until EditEnded or Delete
 * clears _nameOfEditableEntry, and the built-in or custom choice is kept in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ViewsPanelScript : ViewsScript, IEditEndedDelegate, IDeleteDelegate
{
    /// <summary>
    /// These are the two tabs: ToggleView treats a click from customBtn as custom and any other
    /// sender as built-in, and ShowingCustomToggled colors the selected tab light grey.
    /// </summary>
    public Button builtinBtn;
    public Button customBtn;
    // Built-in Views
    public GameObject builtinViewsScrollView;
    /// <summary>
    /// Active only in custom mode, while builtinViewsScrollView is active only in built-in mode.
    /// </summary>
    public GameObject customViewsPanel;
    // Custom Views
    public GameObject customViewsScrollView;
    /// <summary>
    /// Parent of the custom cells; RefreshCustomViews destroys its CustomViewsCellScript children
    /// and fills it again.
    /// </summary>
    public GameObject customViewsContentView;
    // Prefabs
    public GameObject starsViewsPanelPrefab;
    public GameObject obAssocViewsPanelPrefab;
    public GameObject ocViewsPanelPrefab;
    public GameObject dnViewsPanelPrefab;
    public GameObject pnViewsPanelPrefab;
    public GameObject gcViewsPanelPrefab;
    public GameObject glxViewsPanelPrefab;
    public GameObject messierViewsPanelPrefab;
    public GameObject structureViewsPanelPrefab;
    public GameObject tableCellPrefab;
    public GameObject customTableCellPrefab;
    // Buttons
    public Button saveBtn;
    public Button editBtn;
    public Text saveBtnText;
    public Text editBtnText;

    // PlayerPrefs for showing custom saved views
    private const string SHOWING_CUSTOM = "ShowingCustomSavedViews";

    /// <summary>
    /// Read in Start from the PlayerPrefs key, where any value above 0 means custom, and written
    /// back as 1 or 0 by ToggleView.
    /// </summary>
    private bool _showingCustom;

    // For saved views
    private bool _isEditing;
    /// <summary>
    /// File names with extension, in cell order; cellScript.index and IndexScript.index look
    /// entries up here, so the list changes only together with the cells, apart from the in-place
    /// rename in EditEnded.
    /// </summary>
    private readonly List<string> _savedFiles = new List<string>();
    /// <summary>
    /// Bare name of the view just written by SaveCurrrentViewClicked. Its cell opens in edit mode
    /// even when _isEditing is false, and while it is set, Save and Edit stay disabled; null when
    /// nothing is pending.
    /// </summary>
    private string _nameOfEditableEntry;

    /// <summary>
    /// In custom mode the index selects a saved file, whose settings are read before
    /// PopModalTo(null) is called; in built-in mode the index opens a category panel.
    /// </summary>
    public override void CellClicked(GameObject cell)
    {
        var cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null)
        {
            int index = cellScript.index;

            if (_showingCustom)
            {
                string savedViewsDir = Application.persistentDataPath;
                // An index past the end of _savedFiles is ignored.
                if (index < _savedFiles.Count)
                {
                    OurGalaxy.settingsMgr.ReadFromFile(Path.Combine(savedViewsDir, _savedFiles[index]));
                    OurGalaxy.instance.PopModalTo(null);
                }
                
                return;
            }
    
            // Index order must match the built-in cells, from 0 for stars to 8 for galactic
            // structure; any other index does nothing.
            switch (index)
            {
                case 0:
                    ShowStarsViewsPanel();
                    break;
                case 1:
                    ShowOBAssocViewsPanel();
                    break;
                case 2:
                    ShowOCViewsPanel();
                    break;
                case 3:
                    ShowDNViewsPanel();
                    break;
                case 4:
                    ShowPNViewsPanel();
                    break;
                case 5:
                    ShowGCViewsPanel();
                    break;
                case 6:
                    ShowGlxViewsPanel();
                    break;
                case 7:
                    ShowMessierViewsPanel();
                    break;
                case 8:
                    ShowStructureViewsPanel();
                    break;
                default:
                    return;
            }
        }
    }

    /// <summary>
    /// Deletes the file at the cell's index and rebuilds the list, so later cells move up by one:
    /// deleting index 1 of three turns the old index 2 into 1.
    /// </summary>
    public void Delete(GameObject cell)
    {
        var cellScript = cell.GetComponent<CellScript>();
        if (cellScript != null)
        {
            int index = cellScript.index;
            string filename = _savedFiles[index];
            string path = Path.Combine(Application.persistentDataPath, filename);
            File.Delete(path);
            
            // _nameOfEditableEntry holds the bare name, so the extension is stripped before
            // comparing; clearing it lets Save and Edit be enabled again.
            if (Path.GetFileNameWithoutExtension(filename) == _nameOfEditableEntry)
                _nameOfEditableEntry = null;
            RefreshCustomViews();
            UpdateCustomButtons();
        }
    }

    /// <summary>
    /// Edit mode is applied to each cell as it is created, so the list is rebuilt to switch every
    /// cell in or out of it.
    /// </summary>
    public void EditClicked()
    {
        _isEditing = !_isEditing;
        
        RefreshCustomViews();
        UpdateCustomButtons();
    }


    /// <summary>
    /// Renames the file only when the typed name is non-empty and differs from the label, which
    /// holds the old name without extension. A name that another file already has is refused, and
    /// the field shows the old name again.
    /// </summary>
    public void EditEnded(GameObject cell)
    {
        var cellScript = cell.GetComponent<CustomViewsCellScript>();
        if (cellScript != null)
        {
            var text = cellScript.inputField.text;
            var oldText = cellScript.mainText.text;
            // For example, renaming "Untitled-1" to "Orion" moves Untitled-1.ourgalaxy to
            // Orion.ourgalaxy in the same folder, while an empty field or an unchanged name leaves
            // the file alone.
            if (text.Length > 0 && text != oldText)
            {
                var savedViewsDir = Application.persistentDataPath;
                var oldFilename = oldText + ".ourgalaxy";
                var filename = text + ".ourgalaxy";
                var path = Path.Combine(savedViewsDir, filename);
                var oldPath = Path.Combine(savedViewsDir, oldFilename);
                try
                {
                    File.Move(oldPath, path);
                    _savedFiles[cellScript.index] = filename;
                    cellScript.mainText.text = text;
                }
                catch (IOException)
                {
                    cellScript.inputField.text = oldText;
                }
            }

            // Finishing the name of a newly saved view clears the pending name and rebuilds, which
            // takes its cell out of edit mode unless _isEditing is on.
            if (_nameOfEditableEntry != null)
            {
                _nameOfEditableEntry = null;
                RefreshCustomViews();
            }

            UpdateCustomButtons();
        }
    }

    /// <summary>
    /// The clicked object is the cell's right image, whose IndexScript got the cell's index in
    /// RefreshCustomViews; that index picks the file for the title and the full path.
    /// </summary>
    public void InfoButtonClicked(PointerEventData data)
    {
        GameObject obj = data.pointerClick;
        var indexScript = obj.GetComponent<IndexScript>();
        string filename = _savedFiles[indexScript.index];
        GameObject panel = Instantiate(viewsInfoPanelPrefab);
        var panelScript = panel.GetComponent<ViewsInfoScript>();
        panelScript.SetTitle(Path.GetFileNameWithoutExtension(filename));
        panelScript.SetInfoPath(Path.Combine(Application.persistentDataPath, filename), _showingCustom);
        OurGalaxy.instance.PushModal(panel);
    }

    /// <summary>
    /// Rebuilds the cells from the folder in the order Directory.GetFiles returns, with an index
    /// that counts only listed files; inputFields then holds only the fields of cells in edit mode.
    /// </summary>
    private void RefreshCustomViews()
    {
        inputFields.Clear();
        _savedFiles.Clear();
        // The old cells are destroyed at the frame's end; DetachChildren unparents them now, so the new
        // cells alone make up the content.
        foreach (var oldCell in customViewsContentView.GetComponentsInChildren<CustomViewsCellScript>(true))
            Destroy(oldCell.gameObject);
        customViewsScrollView.GetComponent<ScrollRect>().content.DetachChildren();
        string savedViewsDir = Application.persistentDataPath;
        string[] files = Directory.GetFiles(savedViewsDir);
        int index = 0;
        foreach (string file in files)
        {
            string filename = Path.GetFileName(file);
            string ext = Path.GetExtension(filename);
            string name = Path.GetFileNameWithoutExtension(filename);
            // Only ".ourgalaxy" files are listed, and a name beginning with "!" is skipped.
            if (ext == ".ourgalaxy" && !filename.StartsWith("!"))
            {
                _savedFiles.Add(filename);
                GameObject cell = Instantiate(customTableCellPrefab, customViewsContentView.transform, 
                    false);
                CustomViewsCellScript cellScript = cell.GetComponent<CustomViewsCellScript>();

                // Cells in edit mode send edit-ended and delete events to this object and start
                // with the name in their input field.
                if (_isEditing || name == _nameOfEditableEntry)
                {
                    cellScript.editEndedDelegate = gameObject;
                    cellScript.deleteDelegate = gameObject;
                    cellScript.inputField.text = name;
                    cellScript.SetEditMode(true);
                    inputFields.Add(cellScript.inputField);
                }

                cellScript.mainText.text = name;
                cellScript.clickedDelegate = gameObject;
                cellScript.index = index;
                cellScript.rightImage.GetComponent<IndexScript>().index = index;
                // The first trigger entry on the right image is wired to InfoButtonClicked, which
                // reads the index set just above.
                cellScript.rightImage.GetComponent<EventTrigger>().triggers[0].callback.AddListener(
                    delegate(BaseEventData data) { InfoButtonClicked((PointerEventData) data); });
                if (Utility.NightVision)
                    Utility.ColorizeForNightVision(cell);
                index++;
            }
        }
        // blankSpace was detached with the old cells, and setting its parent again puts it after
        // the new cells.
        blankSpace.transform.SetParent(customViewsContentView.transform);
    }

    /// <summary>
    /// Writes the current settings to the first free name from Untitled-1 to Untitled-999 and marks
    /// it for renaming; for example, if 1 and 2 exist, Untitled-3 is written. If all 999 names
    /// exist, nothing is written.
    /// </summary>
    public void SaveCurrrentViewClicked()
    {
        string savedViewsDir = Application.persistentDataPath;
        for (int n = 1; n < 1000; n++)
        {
            string path = Path.Combine(savedViewsDir, string.Format("Untitled-{0}{1}", n, ".ourgalaxy"));
            if (!File.Exists(path))
            {
                string filename = Path.GetFileName(path);
                _nameOfEditableEntry = Path.GetFileNameWithoutExtension(filename);
                // The info string is emptied in the live settings, so the new file carries an
                // empty one.
                OurGalaxy.settingsMgr.values.infoStr = "";
                OurGalaxy.settingsMgr.WriteToFile(path);
                break;
            }
        }
        RefreshCustomViews();
        UpdateCustomButtons();
    }

    public void Start()
    {
        // inputFields is created before ShowingCustomToggled, because in custom mode that calls
        // RefreshCustomViews, which clears the list.
        _showingCustom = PlayerPrefs.GetInt(SHOWING_CUSTOM, 0) > 0;

        inputFields = new List<InputField>();
        
        if (Utility.NightVision)
        {
            Utility.ColorizeForNightVision(builtinViewsScrollView);
            Utility.ColorizeForNightVision(customViewsScrollView);
        }
        
        ShowingCustomToggled();
    }

    /// <summary>
    /// Each Show...ViewsPanel method opens one category panel as a modal, and each Show...InfoPanel
    /// method shows that category's text from Resources.
    /// </summary>
    public void ShowStarsViewsPanel()
    {
        GameObject panel = Instantiate(starsViewsPanelPrefab);
        OurGalaxy.instance.PushModal(panel);
    }

    public void ShowStarsInfoPanel()
    {
        ShowInfoPanel("Stars", "Info/Builtin/Stars");
    }
    
    public void ShowOBAssocViewsPanel()
    {
        GameObject panel = Instantiate(obAssocViewsPanelPrefab);
        OurGalaxy.instance.PushModal(panel);
    }
    
    public void ShowOBAssocInfoPanel()
    {
        ShowInfoPanel("OB Associations", "Info/Builtin/OBAssociations");
    }

    public void ShowOCViewsPanel()
    {
        GameObject panel = Instantiate(ocViewsPanelPrefab);
        OurGalaxy.instance.PushModal(panel);
    }
    
    public void ShowOCInfoPanel()
    {
        ShowInfoPanel("Open Clusters", "Info/Builtin/OpenClusters");
    }

    public void ShowDNViewsPanel()
    {
        GameObject panel = Instantiate(dnViewsPanelPrefab);
        OurGalaxy.instance.PushModal(panel);
    }
    
    public void ShowDNInfoPanel()
    {
        ShowInfoPanel("Diffuse Nebulae", "Info/Builtin/DiffuseNebulae");
    }

    public void ShowPNViewsPanel()
    {
        GameObject panel = Instantiate(pnViewsPanelPrefab);
        OurGalaxy.instance.PushModal(panel);
    }
    
    public void ShowPNInfoPanel()
    {
        ShowInfoPanel("Planetary Nebulae", "Info/Builtin/PlanetaryNebulae");
    }

    public void ShowGCViewsPanel()
    {
        GameObject panel = Instantiate(gcViewsPanelPrefab);
        OurGalaxy.instance.PushModal(panel);
    }
    
    public void ShowGCInfoPanel()
    {
        ShowInfoPanel("Globular Clusters", "Info/Builtin/GlobularClusters");
    }

    public void ShowGlxViewsPanel()
    {
        GameObject panel = Instantiate(glxViewsPanelPrefab);
        OurGalaxy.instance.PushModal(panel);
    }

    public void ShowGlxInfoPanel()
    {
        ShowInfoPanel("Galaxies", "Info/Builtin/Galaxies");
    }
    
    public void ShowMessierViewsPanel()
    {
        GameObject panel = Instantiate(messierViewsPanelPrefab);
        OurGalaxy.instance.PushModal(panel);
    }
    
    public void ShowMessierInfoPanel()
    {
        ShowInfoPanel("Messier Objects", "Info/Builtin/Messier");
    }

    public void ShowStructureViewsPanel()
    {
        GameObject panel = Instantiate(structureViewsPanelPrefab);
        OurGalaxy.instance.PushModal(panel);
    }
    
    public void ShowStructureInfoPanel()
    {
        ShowInfoPanel("Galactic Structure", "Info/Builtin/Structure");
    }
    
    /// <summary>
    /// Colors the selected tab, rebuilds the custom list only when it will be shown, and activates
    /// just one of the two views.
    /// </summary>
    void ShowingCustomToggled()
    {
        Color selectedColor = new Color(0.90f, 0.9f, 0.9f, 1);
        Color unselectedColor = Color.gray;
        ColorBlock cb = builtinBtn.colors;
        cb.normalColor = _showingCustom ? unselectedColor:selectedColor;
        builtinBtn.colors = cb;
        cb = customBtn.colors;
        cb.normalColor = _showingCustom ? selectedColor:unselectedColor;
        customBtn.colors = cb;
        if (_showingCustom)
        {
            RefreshCustomViews();
        }
        builtinViewsScrollView.SetActive(!_showingCustom);
        customViewsPanel.SetActive(_showingCustom);
    }

    public void ToggleView(GameObject sender)
    {
        _showingCustom = sender == customBtn.gameObject;
        PlayerPrefs.SetInt(SHOWING_CUSTOM, _showingCustom ? 1:0);
        ShowingCustomToggled();
    }
    
    /// <summary>
    /// Save is enabled only outside edit mode with no pending new entry, and Edit is disabled only
    /// while a new entry awaits its name; night-vision colors are applied again afterwards.
    /// </summary>
    void UpdateCustomButtons()
    {
        editBtnText.text = _isEditing ? "End Editing" : "Edit";
        Utility.SetButtonEnabled(saveBtn, !_isEditing && _nameOfEditableEntry == null);
        Utility.SetButtonEnabled(editBtn, _nameOfEditableEntry == null);
        if (Utility.NightVision)
        {
            Utility.ColorizeForNightVision(saveBtn.gameObject);
            Utility.ColorizeForNightVision(editBtn.gameObject);
        }
    }
}
