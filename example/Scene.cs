// The scene the engine would load: the galaxy view's objects, the canvas, OurGalaxy, and a prefab for
// every panel that a script opens, each with only the children and wiring its script uses.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static UIBuilder;

public static class Scene
{
    /// <summary>
    /// One child of Galaxy is created per name. Build wires each to an OurGalaxy field by this
    /// exact string, so a renamed entry breaks the dictionary lookups below.
    /// </summary>
    public static readonly string[] StructureNames =
    {
        "Axes", "Thin Disk", "Thick Disk", "Galactic Bulge", "Stellar Halo", "Dark Matter Halo",
        "Constellation Sectors", "Arm Labels"
    };

    /// <summary>
    /// Creates the 3D objects and the canvas, then builds the panel prefabs. OurGalaxy is created
    /// last and gets references to all of them.
    /// </summary>
    public static void Build()
    {
        var camera = Node("Main Camera", null).AddComponent<Camera>();
        var target = Node("Target", null);
        var galaxy = Node("Galaxy", null);
        var structure = new Dictionary<string, GameObject>();
        foreach (var name in StructureNames)
            structure[name] = Node(name, galaxy.transform);
        var sun = Node("Sun", null);
        sun.transform.position = new Vector3(-26.5f, 0, -0.0558f);
        var labels = Node("Labels", null);
        var particles = Node("DSO Particles", null).AddComponent<ParticleSystem>();

        // The canvas must exist before OurGalaxy is wired, because skyViewScript is taken from the
        // canvas's sky view panel.
        var canvasScript = BuildCanvas();
        // Built once and shared: OurGalaxy holds it directly, and the search panel gets the same
        // prefab.
        var objectInfoPrefab = ObjectInfoPrefab();
        var viewsInfoPrefab = ViewsInfoPrefab();

        var ourGalaxyObj = Node("OurGalaxy", null);
        // The object stays inactive while its fields are filled and is activated only at the end.
        // Under Unity's rule that an inactive object's component start-up waits for activation,
        // the script sees every reference set.
        ourGalaxyObj.SetActive(false);
        var og = ourGalaxyObj.AddComponent<OurGalaxy>();
        og.cameraComp = camera;
        og.targetObj = target;
        og.galaxyObj = galaxy;
        og.sunObj = sun;
        og.axesObj = structure["Axes"];
        og.thinDiskObj = structure["Thin Disk"];
        og.thickDiskObj = structure["Thick Disk"];
        og.galacticBulgeObj = structure["Galactic Bulge"];
        og.stellarHaloObj = structure["Stellar Halo"];
        og.darkMatterHaloObj = structure["Dark Matter Halo"];
        og.constellationSectorsObj = structure["Constellation Sectors"];
        og.armLabelsObj = structure["Arm Labels"];
        og.labelsObj = labels;
        og.dsoParticleSystem = particles;
        og.canvasScript = canvasScript;
        og.skyViewScript = canvasScript.skyViewPanel.GetComponent<SkyViewScript>();
        og.objectInfoPanelPrefab = objectInfoPrefab;
        // The search and views prefabs take their inner prefabs as arguments, so every panel of a
        // kind links to the same shared prefab.
        og.searchPanelPrefab = SearchPrefab(objectInfoPrefab);
        og.viewsPanelPrefab = ViewsPrefab(viewsInfoPrefab);
        og.menuPanelPrefab = MenuPrefab();
        og.helpPanelPrefab = HelpPrefab();
        ourGalaxyObj.SetActive(true);
    }

    private static CanvasScript BuildCanvas()
    {
        var canvas = Node("Canvas", null);
        var cs = canvas.AddComponent<CanvasScript>();
        // The sky view is the canvas's first child, created before the toolbar and labels.
        cs.skyViewPanel = BuildSkyView(canvas.transform);

        var toolbar = Node("Toolbar", canvas.transform);
        var rt = Rt(toolbar);
        // The toolbar is anchored along the whole bottom edge with its pivot at the bottom, and is
        // 60 high.
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = new Vector2(1, 0);
        rt.pivot = new Vector2(0.5f, 0);
        rt.sizeDelta = new Vector2(0, 60);
        cs.toolbar = toolbar;
        // Advances by 110 per button, so the ten buttons get x = 60, 170, 280 … 1050 in the order
        // they are created below.
        var x = 60f;
        // The local function captures x, so the order of the calls below is the order along the
        // bar.
        Button ToolbarButton(string name, UnityEngine.Events.UnityAction onClick)
        {
            var button = Button(name, toolbar.transform, name, onClick);
            Place(button.gameObject, new Vector2(0, 0.5f), new Vector2(x, 0), new Vector2(100, 44));
            x += 110;
            return button;
        }
        ToolbarButton("Search", cs.SearchClicked);
        ToolbarButton("Info", cs.InfoClicked);
        ToolbarButton("Views", cs.ViewsClicked);
        ToolbarButton("Menu", cs.MenuClicked);
        ToolbarButton("Night Vision", cs.NightVisionClicked);
        ToolbarButton("Help", cs.HelpClicked);
        // Galaxy and Sky are created without a handler and then given one. The lambda reads
        // cs.galaxyBtn at click time, after ToolbarButton's result has been stored in that field.
        cs.galaxyBtn = ToolbarButton("Galaxy", null);
        cs.galaxyBtn.onClick.AddListener(() => cs.ToggleSkyView(cs.galaxyBtn));
        // Each of the two buttons gets its own "Selected" child image, but both images share one
        // sprite object.
        cs.galaxyBtnImage = Node("Selected", cs.galaxyBtn.transform).AddComponent<Image>();
        cs.skyBtn = ToolbarButton("Sky", null);
        cs.skyBtn.onClick.AddListener(() => cs.ToggleSkyView(cs.skyBtn));
        cs.skyBtnImage = Node("Selected", cs.skyBtn.transform).AddComponent<Image>();
        cs.galaxyBtnImage.sprite = cs.skyBtnImage.sprite = new Sprite("selected", 100, 4);
        cs.zoomInBtn = ToolbarButton("Zoom In", null);
        // The zoom buttons get no onClick listener; each carries a ZoomBtnScript instead.
        cs.zoomInBtn.gameObject.AddComponent<ZoomBtnScript>();
        cs.zoomOutBtn = ToolbarButton("Zoom Out", null);
        cs.zoomOutBtn.gameObject.AddComponent<ZoomBtnScript>();

        // The four labels start empty.
        cs.distanceLabel = Place(Label("Distance Label", canvas.transform, "").gameObject, new Vector2(0, 1), new Vector2(160, -20), new Vector2(300, 30)).GetComponent<Text>();
        cs.fovLabel = Place(Label("FOV Label", canvas.transform, "").gameObject, new Vector2(0, 1), new Vector2(160, -50), new Vector2(300, 30)).GetComponent<Text>();
        cs.quickInfoLabel = Place(Label("Quick Info Label", canvas.transform, "").gameObject, new Vector2(1, 1), new Vector2(-160, -35), new Vector2(300, 60)).GetComponent<Text>();
        cs.fpsLabel = Place(Label("FPS Label", canvas.transform, "").gameObject, new Vector2(1, 0), new Vector2(-80, 80), new Vector2(120, 30)).GetComponent<Text>();
        return cs;
    }

    private static GameObject BuildSkyView(Transform canvas)
    {
        // The panel carries the SkyViewScript. The outer panel is its child and the inner panel is
        // the outer panel's child.
        var panel = Stretch(Node("Sky View", canvas), 0, 60);
        panel.AddComponent<Image>();
        var sv = panel.AddComponent<SkyViewScript>();
        sv.panelTransform = Rt(panel);
        sv.outerPanelTransform = Rt(Node("Outer Panel", panel.transform));
        sv.innerPanelTransform = Rt(Node("Inner Panel", sv.outerPanelTransform));
        // Each call makes a separate prefab. Its factory builds an unparented, empty 120 × 20
        // label with the given anchor and pivot.
        GameObject TextPrefab(string name, Vector2 anchor, Vector2 pivot) => Prefab(name, () =>
        {
            var label = Label(name, null, "");
            var rt = Rt(label.gameObject);
            rt.anchorMin = rt.anchorMax = anchor;
            rt.pivot = pivot;
            rt.sizeDelta = new Vector2(120, 20);
            return label.gameObject;
        });
        // Grid labels are anchored at the top-left corner with a centred pivot. DSO labels use the
        // bottom-left corner for both anchor and pivot. Constellation labels are anchored at the
        // bottom-left corner with a centred pivot.
        sv.gridLabelPrefab = TextPrefab("Grid Label", new Vector2(0, 1), new Vector2(0.5f, 0.5f));
        sv.dsoLabelPrefab = TextPrefab("DSO Label", Vector2.zero, Vector2.zero);
        sv.constLabelPrefab = TextPrefab("Constellation Label", Vector2.zero, new Vector2(0.5f, 0.5f));
        // One 16 × 16 sprite per object kind, each with its own name, so show can tell the kinds
        // apart.
        sv.starSprite = new Sprite("star", 16, 16);
        sv.obAssocSprite = new Sprite("ob-association", 16, 16);
        sv.ocSprite = new Sprite("open-cluster", 16, 16);
        sv.dnESprite = new Sprite("emission-nebula", 16, 16);
        sv.dnRSprite = new Sprite("reflection-nebula", 16, 16);
        sv.dnERSprite = new Sprite("emission-reflection-nebula", 16, 16);
        sv.pnSprite = new Sprite("planetary-nebula", 16, 16);
        sv.gcSprite = new Sprite("globular-cluster", 16, 16);
        sv.glxSprite = new Sprite("galaxy", 16, 16);
        // Started on first showing, after the catalogues are read.
        panel.SetActive(false);
        return panel;
    }

    private static GameObject MenuPrefab()
    {
        // The three sub-panel prefabs are built first because the menu panel below holds
        // references to them.
        var orientation = Prefab("Orientation Panel", () =>
        {
            var panel = Panel<MenuOrientationScript>("Orientation Panel", "Orientation");
            var names = new[] {"Reset", "Face-on", "Edge-on", "Center on Galactic Core", "Center on Sun", "Center on Selected Object"};
            // TextCell gets each cell's position i, so the cells keep the order of the names
            // array.
            for (var i = 0; i < names.Length; i++)
                TextCell(names[i], panel.scrollRect.content, i, panel.gameObject);
            return panel.gameObject;
        });
        var labels = Prefab("Labels Panel", () =>
        {
            var panel = Panel<MenuLabelsScript>("Labels Panel", "Labels");
            var content = panel.scrollRect.content;
            // A checked cell 80 high with a child Slider ranged min..max. Moving the slider calls
            // SliderChanged with this cell's object, which lets the panel tell its two sliders
            // apart.
            CheckedSliderCellScript SliderCell(string name, float min, float max)
            {
                var cell = CheckedCell<CheckedSliderCellScript>(name, content, panel.gameObject);
                Rt(cell.gameObject).sizeDelta = new Vector2(100, 80);
                cell.sliderComp = Node("Slider", cell.transform).AddComponent<Slider>();
                cell.sliderComp.minValue = min;
                cell.sliderComp.maxValue = max;
                cell.sliderDelegate = panel.gameObject;
                // The lambda captures the local cell, so each slider reports its own cell.
                cell.sliderComp.onValueChanged.AddListener(_ => panel.SliderChanged(cell.gameObject));
                return cell;
            }
            // The slider limits come from SettingsMgr's constants, so the slide command's values
            // are bounded by them.
            panel.labelStarsBrighterThanScript = SliderCell("Label Stars", SettingsMgr.LABEL_STARS_LIMIT_MIN, SettingsMgr.LABEL_STARS_LIMIT_MAX);
            panel.labelDSOsBrighterThanScript = SliderCell("Label DSOs", SettingsMgr.LABEL_DEEP_SKY_LIMIT_MIN, SettingsMgr.LABEL_DEEP_SKY_LIMIT_MAX);
            panel.showConstellationSectorsScript = CheckedCell<CheckedCellScript>("Show Constellation Sectors", content, panel.gameObject);
            panel.labelArmsScript = CheckedCell<CheckedCellScript>("Label Arms", content, panel.gameObject);
            panel.showConstellationLabelsScript = CheckedCell<CheckedCellScript>("Show Constellation Labels", content, panel.gameObject);
            panel.preferCommonNamesScript = CheckedCell<CheckedCellScript>("Prefer Common Names", content, panel.gameObject);
            return panel.gameObject;
        });
        var visibility = Prefab("Visibility Panel", () =>
        {
            var panel = Panel<MenuVisibilityScript>("Visibility Panel", "Visibility");
            var content = panel.scrollRect.content;
            // Every visibility cell is a plain checked cell delegating to this panel.
            CheckedCellScript Cell(string name) => CheckedCell<CheckedCellScript>(name, content, panel.gameObject);
            panel.showGalacticAxesScript = Cell("Show Galactic Axes");
            panel.showThinDiskScript = Cell("Show Thin Disk");
            panel.showThickDiskScript = Cell("Show Thick Disk");
            panel.showGalacticBulgeScript = Cell("Show Galactic Bulge");
            panel.showStellarHaloScript = Cell("Show Stellar Halo");
            panel.showDarkMatterHaloScript = Cell("Show Dark Matter Halo");
            panel.scaleDeepSkyObjectsScript = Cell("Scale Deep Sky Objects");
            panel.showFPSScript = Cell("Show FPS");
            return panel.gameObject;
        });
        return Prefab("Menu Panel", () =>
        {
            var panel = Panel<MenuScript>("Menu Panel", "Menu");
            panel.orientationPanelPrefab = orientation;
            panel.labelsPanelPrefab = labels;
            panel.visibilityPanelPrefab = visibility;
            // The first three names match the three sub-panel prefabs held above; the last three
            // are plain cells with no sub-panel.
            var names = new[] {"Orientation", "Labels", "Visibility", "Remove All Stars", "Remove All Deep Sky Objects", "Remove All Labels"};
            for (var i = 0; i < names.Length; i++)
                TextCell(names[i], panel.scrollRect.content, i, panel.gameObject);
            return panel.gameObject;
        });
    }

    /// <summary>A views panel with a cell for each view and an info button beside it.</summary>
    private static GameObject ViewsCategoryPrefab<T>(string name, string title, GameObject viewsInfoPrefab,
        Action<T> setUp, params (string cell, Action<T> info)[] cells) where T : ViewsScript, new()
    {
        // The factory adds one text cell per entry, in order, with an info button beside it. The
        // button calls that entry's action with the panel this factory built.
        return Prefab(name, () =>
        {
            var panel = Panel<T>(name, title);
            panel.viewsInfoPanelPrefab = viewsInfoPrefab;
            for (var i = 0; i < cells.Length; i++)
            {
                // The action is copied to a local because the for variable i is shared by all
                // iterations. A lambda reading cells[i] at click time would see i equal to
                // cells.Length and throw.
                var info = cells[i].info;
                InfoButton(TextCell(cells[i].cell, panel.scrollRect.content, i, panel.gameObject).transform, () => info(panel));
            }
            // Runs after the cells are added; null for most categories, which need no extra
            // prefab.
            setUp?.Invoke(panel);
            return panel.gameObject;
        });
    }

    private static GameObject ViewsPrefab(GameObject viewsInfoPrefab)
    {
        // A cell prefab with an info button wired to the cell's own script. Only the
        // constellations panel receives it, through setUp.
        var constellationCell = Prefab("Constellation Cell", () =>
        {
            var cell = Cell<ConstellationsCellScript>("Constellation Cell", null, 0, null);
            cell.mainText = Label("Text", cell.transform, "");
            InfoButton(cell.transform, cell.ShowInfoClinked);
            return cell.gameObject;
        });
        // Built before the stars panel, which links to it; it has no fixed cells and gets only the
        // cell prefab.
        var constellations = ViewsCategoryPrefab<ViewsConstellationsScript>("Constellation Views Panel", "Constellations",
            viewsInfoPrefab, p => p.constellationCellPrefab = constellationCell);
        // The stars panel's setUp links the constellation panel, and its last cell,
        // Constellations, has an info action like the others.
        var stars = ViewsCategoryPrefab<ViewsStarsScript>("Stars Views Panel", "Stars", viewsInfoPrefab,
            p => p.constViewsPanelPrefab = constellations,
            ("All Stars", p => p.ShowAllStarsInfo()), ("Bright Stars", p => p.ShowBrightStarsInfo()),
            ("Nearby Stars", p => p.ShowNearbyStarsInfo()), ("High Metallicity Stars", p => p.ShowHighMetallicityStarsInfo()),
            ("Low Metallicity Stars", p => p.ShowLowMetallicityStarsInfo()), ("Constellations", p => p.ShowConstellationViewsInfo()));
        var obAssoc = ViewsCategoryPrefab<ViewsOBAssocScript>("OB Associations Views Panel", "OB Associations", viewsInfoPrefab, null,
            ("All OB Associations", p => p.ShowAllOBAssociationsInfo()));
        var oc = ViewsCategoryPrefab<ViewsOpenClustersScript>("Open Clusters Views Panel", "Open Clusters", viewsInfoPrefab, null,
            ("All Open Clusters", p => p.ShowAllOpenClustersInfo()), ("Young Open Clusters", p => p.ShowYoungOpenClustersInfo()),
            ("Old Open Clusters", p => p.ShowOldOpenClustersInfo()), ("High Metallicity Clusters", p => p.ShowHighMetallicityClustersInfo()),
            ("Low Metallicity Clusters", p => p.ShowLowMetallicityClustersInfo()));
        var dn = ViewsCategoryPrefab<ViewsDiffuseNebulaeScript>("Diffuse Nebulae Views Panel", "Diffuse Nebulae", viewsInfoPrefab, null,
            ("All Diffuse Nebulae", p => p.ShowAllDiffuseNebulaeInfo()));
        var pn = ViewsCategoryPrefab<ViewsPlanetaryNebulaeScript>("Planetary Nebulae Views Panel", "Planetary Nebulae", viewsInfoPrefab, null,
            ("All Planetary Nebulae", p => p.ShowAllPlanetaryNebulaeInfo()), ("Bright Planetary Nebulae", p => p.ShowBrightPlanetaryNebulaeInfo()));
        var gc = ViewsCategoryPrefab<ViewsGlobularClustersScript>("Globular Clusters Views Panel", "Globular Clusters", viewsInfoPrefab, null,
            ("All Globular Clusters", p => p.ShowAllGlobularClustersInfo()), ("High Metallicity Globulars", p => p.ShowHighMetallicityGlobularsInfo()),
            ("Low Metallicity Globulars", p => p.ShowLowMetallicityGlobularsInfo()), ("Core-Collapsed Globulars", p => p.ShowCoreCollapsedGlobularsInfo()),
            ("Non Core-Collapsed Globulars", p => p.ShowNonCoreCollapsedGlobularsInfo()));
        var glx = ViewsCategoryPrefab<ViewsGalaxiesScript>("Galaxies Views Panel", "Galaxies", viewsInfoPrefab, null,
            ("All Galaxies", p => p.ShowAllGalaxiesInfo()));
        var messier = ViewsCategoryPrefab<ViewsMessierScript>("Messier Views Panel", "Messier Objects", viewsInfoPrefab, null,
            ("All Messier Objects", p => p.ShowAllMessierObjectsInfo()), ("Messier Open Clusters", p => p.ShowMessierOpenClustersInfo()),
            ("Messier Diffuse Nebulae", p => p.ShowMessierDiffuseNebulaeInfo()), ("Messier Planetary Nebulae", p => p.ShowMessierPlanetaryNebulaeInfo()),
            ("Messier Globular Clusters", p => p.ShowMessierGlobularClustersInfo()), ("Messier Galaxies", p => p.ShowMessierGalaxiesInfo()));
        var structure = ViewsCategoryPrefab<ViewsStructureScript>("Structure Views Panel", "Galactic Structure", viewsInfoPrefab, null,
            ("Thin Disk", p => p.ShowThinDiskInfo()), ("Thick Disk", p => p.ShowThickDiskInfo()),
            ("Galactic Bulge", p => p.ShowGalacticBulgeInfo()), ("Stellar Halo", p => p.ShowStellarHaloInfo()),
            ("Dark Matter Halo", p => p.ShowDarkMatterHaloInfo()));
        var customCell = Prefab("Saved View Cell", () =>
        {
            // A saved view cell starts with its name label shown and its name field and Delete
            // button hidden. Ending an edit in the field calls EditTextEnded.
            var cell = Cell<CustomViewsCellScript>("Saved View Cell", null, 0, null);
            cell.mainText = Label("Name", cell.transform, "");
            cell.inputField = Node("Name Field", cell.transform).AddComponent<InputField>();
            cell.inputField.onEndEdit.AddListener(_ => cell.EditTextEnded());
            cell.inputField.gameObject.SetActive(false);
            cell.leftImage = Node("Icon", cell.transform).AddComponent<Image>();
            // The info image sits 30 in from the right edge, and the Delete button at 60 in.
            cell.rightImage = Place(Node("Info", cell.transform), new Vector2(1, 0.5f), new Vector2(-30, 0), new Vector2(40, 40)).AddComponent<Image>();
            // The info image also carries an IndexScript and an EventTrigger holding one new
            // entry.
            cell.rightImage.gameObject.AddComponent<IndexScript>();
            cell.rightImage.gameObject.AddComponent<EventTrigger>().triggers.Add(new EventTrigger.Entry());
            cell.deleteImage = Place(Button("Delete", cell.transform, "Delete", cell.DeleteClicked).gameObject,
                new Vector2(1, 0.5f), new Vector2(-60, 0), new Vector2(100, 40)).GetComponent<Image>();
            cell.deleteImage.gameObject.SetActive(false);
            return cell.gameObject;
        });

        return Prefab("Views Panel", () =>
        {
            // One panel holds both lists. The Built-in and Saved buttons sit side by side at x =
            // -55 and 55, and each passes its own object to ToggleView.
            var panel = Panel<ViewsPanelScript>("Views Panel", "Views");
            panel.viewsInfoPanelPrefab = viewsInfoPrefab;
            panel.starsViewsPanelPrefab = stars;
            panel.obAssocViewsPanelPrefab = obAssoc;
            panel.ocViewsPanelPrefab = oc;
            panel.dnViewsPanelPrefab = dn;
            panel.pnViewsPanelPrefab = pn;
            panel.gcViewsPanelPrefab = gc;
            panel.glxViewsPanelPrefab = glx;
            panel.messierViewsPanelPrefab = messier;
            panel.structureViewsPanelPrefab = structure;
            panel.customTableCellPrefab = customCell;
            panel.builtinBtn = Place(Button("Built-in", panel.transform, "Built-in", null).gameObject, new Vector2(0.5f, 1), new Vector2(-55, -75), new Vector2(100, 36)).GetComponent<Button>();
            // The lambda reads panel.builtinBtn at click time, after the assignment above it.
            panel.builtinBtn.onClick.AddListener(() => panel.ToggleView(panel.builtinBtn.gameObject));
            panel.customBtn = Place(Button("Saved", panel.transform, "Saved", null).gameObject, new Vector2(0.5f, 1), new Vector2(55, -75), new Vector2(100, 36)).GetComponent<Button>();
            panel.customBtn.onClick.AddListener(() => panel.ToggleView(panel.customBtn.gameObject));

            // The panel's own scroll view lists the built-in categories.
            panel.builtinViewsScrollView = panel.scrollRect.gameObject;
            // Renamed so Find paths and show output address the built-in list as "Built-in Views".
            panel.scrollRect.gameObject.name = "Built-in Views";
            // The array order is the cell order, and each category's info button calls the panel's
            // matching Show…InfoPanel method.
            var categories = new (string name, UnityEngine.Events.UnityAction info)[]
            {
                ("Stars", panel.ShowStarsInfoPanel), ("OB Associations", panel.ShowOBAssocInfoPanel),
                ("Open Clusters", panel.ShowOCInfoPanel), ("Diffuse Nebulae", panel.ShowDNInfoPanel),
                ("Planetary Nebulae", panel.ShowPNInfoPanel), ("Globular Clusters", panel.ShowGCInfoPanel),
                ("Galaxies", panel.ShowGlxInfoPanel), ("Messier Objects", panel.ShowMessierInfoPanel),
                ("Galactic Structure", panel.ShowStructureInfoPanel)
            };
            for (var i = 0; i < categories.Length; i++)
                InfoButton(TextCell(categories[i].name, panel.scrollRect.content, i, panel.gameObject).transform, categories[i].info);

            // The saved views area is a child of the panel, separate from the built-in scroll
            // view. It has its own scroll view, with Save near its top-left and Edit near its
            // top-right.
            var saved = Stretch(Node("Saved Views", panel.transform), 110, 10);
            panel.customViewsPanel = saved;
            var scroll = ScrollView("Scroll View", saved.transform);
            Stretch(scroll.gameObject, 50, 0);
            panel.customViewsScrollView = scroll.gameObject;
            panel.customViewsContentView = scroll.content.gameObject;
            panel.saveBtn = Place(Button("Save", saved.transform, "Save", panel.SaveCurrrentViewClicked).gameObject, new Vector2(0, 1), new Vector2(60, -20), new Vector2(100, 36)).GetComponent<Button>();
            // GetComponentInChildren finds the Text label that Button created inside each button.
            panel.saveBtnText = panel.saveBtn.GetComponentInChildren<Text>();
            panel.editBtn = Place(Button("Edit", saved.transform, "Edit", panel.EditClicked).gameObject, new Vector2(1, 1), new Vector2(-60, -20), new Vector2(100, 36)).GetComponent<Button>();
            panel.editBtnText = panel.editBtn.GetComponentInChildren<Text>();
            return panel.gameObject;
        });
    }

    private static GameObject ViewsInfoPrefab()
    {
        return Prefab("Views Info Panel", () =>
        {
            // The title is empty, and the read-only text lives in the scroll content, 400 high.
            var panel = Panel<ViewsInfoScript>("Views Info Panel", "");
            panel.scrollview = panel.scrollRect.gameObject;
            panel.textField = Label("Info Text", panel.scrollRect.content, "");
            Rt(panel.textField.gameObject).sizeDelta = new Vector2(100, 400);
            // The edit field starts hidden. Selecting it calls InputFieldSelected.
            panel.inputField = Stretch(Node("Info Field", panel.transform), 110, 10).AddComponent<TMP_InputField>();
            panel.inputField.onSelect.AddListener(_ => panel.InputFieldSelected());
            panel.inputField.gameObject.SetActive(false);
            panel.editBtn = Place(Button("Edit", panel.transform, "Edit", panel.EditClicked).gameObject, new Vector2(1, 1), new Vector2(-60, -25), new Vector2(100, 40)).GetComponent<Button>();
            panel.editBtnText = panel.editBtn.GetComponentInChildren<Text>();
            return panel.gameObject;
        });
    }

    private static GameObject ObjectInfoPrefab()
    {
        // Each info cell has a title label and a value label, 30 high.
        var infoCell = Prefab("Info Cell", () =>
        {
            var cell = Node("Info Cell", null);
            Rt(cell).sizeDelta = new Vector2(100, 30);
            Label("Title Text", cell.transform, "");
            Label("Value Text", cell.transform, "");
            return cell;
        });
        return Prefab("Object Info Panel", () =>
        {
            var panel = Panel<ObjectInfoScript>("Object Info Panel", "");
            // The object info panel starts with its back button hidden.
            panel.backButton.SetActive(false);
            panel.infoCellPrefab = infoCell;
            panel.contentView = panel.scrollRect.content.gameObject;
            panel.descText = Label("Description", panel.scrollRect.content, "").gameObject;
            // The toolbar is centred below the panel. Its three buttons sit at x = -160, 0 and 160
            // in the order Add, Center, Remove.
            panel.toolbar = Place(Node("Toolbar", panel.transform), new Vector2(0.5f, 0), new Vector2(0, -30), new Vector2(640, 50));
            Button ToolbarButton(string name, float x, UnityEngine.Events.UnityAction onClick) =>
                Place(Button(name, panel.toolbar.transform, name, onClick).gameObject, new Vector2(0.5f, 0.5f), new Vector2(x, 0), new Vector2(150, 40)).GetComponent<Button>();
            panel.addButton = ToolbarButton("Add to View", -160, panel.AddToView);
            panel.centerButton = ToolbarButton("Center", 0, panel.CenterInView);
            panel.removeButton = ToolbarButton("Remove from View", 160, panel.RemoveFromView);
            // These two buttons go into the scroll content, not the toolbar.
            panel.searchWebButton = Button("Search Web", panel.scrollRect.content, "Search Web", panel.SearchWebClicked).gameObject;
            panel.openInSkySafariButton = Button("Open in Sky App", panel.scrollRect.content, "Open in Sky App", panel.OpenInSkySafari).gameObject;
            return panel.gameObject;
        });
    }

    private static GameObject HelpPrefab()
    {
        var textPrefab = Prefab("Help Text", () =>
        {
            // The help text is TextMeshPro at size 20 and 400 high; the help images carry a
            // LayoutElement.
            var text = Node("Help Text", null).AddComponent<TextMeshProUGUI>();
            text.fontSize = 20;
            Rt(text.gameObject).sizeDelta = new Vector2(100, 400);
            return text.gameObject;
        });
        var imagePrefab = Prefab("Help Image", () =>
        {
            var image = Node("Help Image", null).AddComponent<Image>();
            image.gameObject.AddComponent<LayoutElement>();
            return image.gameObject;
        });
        return Prefab("Help Panel", () =>
        {
            var panel = Panel<HelpScript>("Help Panel", "Help");
            panel.helpTextPrefab = textPrefab;
            panel.helpImagePrefab = imagePrefab;
            // Existing listeners are removed first, so the back button calls only GoBackClicked,
            // whatever Panel attached to it.
            panel.backButton.GetComponent<Button>().onClick.RemoveAllListeners();
            panel.backButton.GetComponent<Button>().onClick.AddListener(panel.GoBackClicked);
            // The Home button is placed 170 in from the left edge of the panel's top.
            panel.homeButton = Place(Button("Home", panel.transform, "Home", panel.HomeClicked).gameObject, new Vector2(0, 1), new Vector2(170, -25), new Vector2(100, 40));
            panel.versionText = Place(Node("Version", panel.transform), new Vector2(1, 1), new Vector2(-80, -25), new Vector2(140, 30)).AddComponent<TextMeshProUGUI>();
            return panel.gameObject;
        });
    }

    private static GameObject SearchPrefab(GameObject objectInfoPrefab)
    {
        var resultCell = Prefab("Result Cell", () =>
        {
            // A result cell has name and detail labels and an image.
            var cell = Cell<DSOCellScript>("Result Cell", null, 0, null);
            cell.mainText = Label("Name", cell.transform, "");
            cell.detailText = Label("Detail", cell.transform, "");
            cell.dsoImage = Node("Image", cell.transform).AddComponent<Image>();
            return cell.gameObject;
        });
        return Prefab("Search Panel", () =>
        {
            var panel = Panel<SearchPanelScript>("Search Panel", "Search");
            // The search panel starts with its back button hidden.
            panel.backButton.SetActive(false);
            panel.resultCellPrefab = resultCell;
            panel.objectInfoPanelPrefab = objectInfoPrefab;
            panel.searchField = Place(Node("Search Field", panel.transform), new Vector2(0.5f, 1), new Vector2(0, -75), new Vector2(400, 36)).AddComponent<InputField>();
            // A search runs when editing of the field ends, which the type command triggers
            // through onEndEdit.
            panel.searchField.onEndEdit.AddListener(_ => panel.SearchEditEnded());
            return panel.gameObject;
        });
    }
}
