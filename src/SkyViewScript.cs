/*
 * Draws an interactive sky map on a UI panel from galactic coordinates: a grid every 20 degrees,
 * constellation line segments, bright stars, the currently visible deep-sky objects and their
 * labels, and constellation names. Longitude 0 sits at the horizontal centre and longitude 180 at
 * both side edges, and latitude +90 to -90 runs top to bottom, inside a 2:1 inner frame. Zoom
 * scale and pan offset live in the shared settings values, not in this component. Pointer drags
 * pan, two-finger drags, the scroll wheel and held zoom buttons zoom; each change clamps the
 * offsets and then UpdatePositions moves every drawn element. Start must run before anything is
 * positioned, because UpdatePositions does nothing until HasStarted is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Vectrosity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Continuous zoom state set by StartZoom and StopZoom; while it is ZoomIn or ZoomOut, Update
/// applies a 5% zoom step every 0.05 seconds.
/// </summary>
public enum ZoomType
{
    None,
    ZoomIn,
    ZoomOut
}

public class SkyViewScript : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    private const float MIN_USER_SCALE = 1.0f;
    private const float MAX_USER_SCALE = 10.0f;
    private const float TOP_MARGIN = 60f;
    private const float SIDE_MARGIN = 60f;

    public GameObject gridLabelPrefab;
    public GameObject dsoLabelPrefab;
    public GameObject constLabelPrefab;
    public RectTransform panelTransform;
    public RectTransform outerPanelTransform;
    public RectTransform innerPanelTransform;
    public Texture lineTexture;

    public Sprite starSprite,
        obAssocSprite,
        ocSprite,
        dnESprite,
        dnRSprite,
        dnERSprite,
        pnSprite,
        gcSprite,
        glxSprite;

    /// <summary>
    /// Fixed pixel sizes of each non-star symbol type; stars are sized from their magnitude
    /// instead.
    /// </summary>
    private readonly Vector2 _dsoSize = new Vector2(18, 18);
    private readonly Vector2 _planetarySize = new Vector2(25, 25);
    private readonly Vector2 _globularSize = new Vector2(18, 18);
    private readonly Vector2 _galaxySize = new Vector2(24, 18);
    private readonly Vector2 _obAssocSize = new Vector2(39, 39);
    /// <summary>
    /// Becomes 2 instead of 60 on screens shorter than 5 inches, which also hides the bottom row of
    /// longitude labels.
    /// </summary>
    private float _bottomMargin = 60f;
    /// <summary>
    /// Stars at or below this magnitude are drawn as constellation background stars; set in Start
    /// to 4.5 on small screens and 5.0 otherwise.
    /// </summary>
    private double _starMagLimit;
    /// <summary>
    /// Negative infinity is the sentinel for no drag in progress; OnDrag treats the first event
    /// after it as the drag start and only records the position.
    /// </summary>
    private Vector2 _lastDragPos = Vector2.negativeInfinity;
    /// <summary>
    /// Finger positions from the previous pinch event, with the same negative infinity sentinel
    /// meaning no pinch is in progress.
    /// </summary>
    private Vector2[] _lastZoomPositions = new[] {Vector2.negativeInfinity, Vector2.negativeInfinity};

    public ZoomType ZoomType { get; set; }

    private readonly List<VectorLine> _vectorLines = new List<VectorLine>();
    private readonly List<DSO> _constStarDSOs = new List<DSO>();
    private readonly List<DSO> _visibleDSOs = new List<DSO>();
    private readonly List<ConstLine> _constLineData = new List<ConstLine>();
    private readonly List<RectTransform> _topGridLabels = new List<RectTransform>();
    private readonly List<RectTransform> _bottomGridLabels = new List<RectTransform>();
    private readonly List<RectTransform> _leftGridLabels = new List<RectTransform>();
    private readonly List<RectTransform> _rightGridLabels = new List<RectTransform>();
    /// <summary>
    /// Set by any pan or pinch step since the last pointer down, so that releasing after a drag is
    /// not treated as a click.
    /// </summary>
    private bool _dragged;
    /// <summary>
    /// Seconds since the last held-button zoom step, reset to zero after each step.
    /// </summary>
    private float _timeAccumulator;
    public bool HasStarted { get; private set; }

    /// <summary>
    /// Pixels per degree is inner frame width / 360; because the frame is kept at 2:1, the same
    /// value also covers 180 degrees of latitude over its height.
    /// </summary>
    private float _panelWidth, _panelHeight;
    private Rect _innerFrame, _outerFrame;
    private float _pixelsPerDegree;
    /// <summary>
    /// Scale and offsets captured when a zoom or drag starts; ScaleAndConstrainUserOffset divides
    /// by the saved scale to zoom about the frame centre.
    /// </summary>
    private float _initialUserScale, _initialUserOffsetX, _initialUserOffsetY;
    private VectorLine _latitudeLines, _longitudeLines, _constLines;
    private Sprite[] _dsoSprites;

    /// <summary>
    /// Clamps each offset to the range [size - size * scale, 0] so the scaled map always covers the
    /// inner frame. Example: width 720 at scale 2 allows offsetX from -720 to 0; at scale 1 the
    /// only allowed offset is 0.
    /// </summary>
    private void ConstrainUserOffset()
    {
        var s = OurGalaxy.settingsMgr.values;
        s.skyViewUserOffsetX = Math.Min(s.skyViewUserOffsetX, 0);
        s.skyViewUserOffsetX = Math.Max(_innerFrame.width - (_innerFrame.width * s.skyViewUserScale),
            s.skyViewUserOffsetX);

        s.skyViewUserOffsetY = Math.Min(0, s.skyViewUserOffsetY);
        s.skyViewUserOffsetY = Math.Max(_innerFrame.height - (_innerFrame.height * s.skyViewUserScale),
            s.skyViewUserOffsetY);
    }

    /// <summary>
    /// Builds an Image child of the inner panel, anchored at its lower-left corner so that
    /// anchoredPosition equals the mapped canvas coordinates. Stars get a square size from
    /// Utility.LinearFunction of their magnitude; every other type uses one of the fixed size
    /// fields.
    /// </summary>
    private RectTransform CreateDSOImage(DSO dso, Sprite sprite)
    {
        var go = new GameObject();
        var img = go.AddComponent<Image>();
        img.sprite = sprite;
        var rectTransform = go.GetComponent<RectTransform>();
        rectTransform.name = dso.DisplayName;
        rectTransform.SetParent(innerPanelTransform);
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.zero;
        var x = MapLonToCanvasX(dso.GalLon);
        var y = MapLatToCanvasY(dso.GalLat);
        rectTransform.anchoredPosition = new Vector2(x, y);
        if (Utility.NightVision)
        {
            img.color = Utility.NightVisionColor(img.color);
        }

        if (dso.Type == DSO.STAR_TYPE)
        {
            var size = Utility.LinearFunction(dso.Magnitude, -1f, 8f, 6f, 1.25f);
            rectTransform.sizeDelta = new Vector2(size, size);
        }
        else
        {
            var size = _dsoSize;
            if (dso.Type == DSO.PN_TYPE)
            {
                size = _planetarySize;
            }
            else if (dso.Type == DSO.GC_TYPE)
            {
                size = _globularSize;
            }
            else if (dso.Type == DSO.GLX_TYPE)
            {
                size = _galaxySize;
            }
            else if (dso.Type == DSO.OB_ASSOC_TYPE)
            {
                size = _obAssocSize;
            }

            rectTransform.sizeDelta = size;
        }

        return rectTransform;
    }

    /// <summary>
    /// Creates the sky view label from the prefab, stores it on the DSO, and places it at the
    /// symbol's corner; UpdateDSOLabelPosition reads SVImageTransform, so the image must already
    /// exist.
    /// </summary>
    private void CreateDSOLabel(DSO dso)
    {
        var prefab = Instantiate(dsoLabelPrefab, innerPanelTransform);
        var labelText = prefab.GetComponent<Text>();
        labelText.text = dso.DisplayName;
        var labelTransform = prefab.GetComponent<RectTransform>();
        dso.SVLabelTransform = labelTransform;
        dso.SVLabelTextComp = labelText;
        UpdateDSOLabelPosition(dso);
        SetLabelColor(dso);
    }

    /// <summary>
    /// Grid labels are parented to the outer panel, so they sit in the margins around the inner
    /// frame and are positioned in outer-panel coordinates.
    /// </summary>
    private RectTransform CreateGridLabel(int degrees)
    {
        var go = Instantiate(gridLabelPrefab, outerPanelTransform);
        go.GetComponent<Text>().text = $"{degrees}º";
        var rt = go.GetComponent<RectTransform>();
        return rt;
    }

    /// <summary>
    /// Tests symbols from the end of the list back to the start, so the one added last is tested
    /// first, and selects only the first hit. Star symbols are small, so their rect is enlarged
    /// four times just for the hit test and restored afterwards, whether or not the test hits.
    /// </summary>
    public void HandleClick(PointerEventData eventData)
    {
        Vector2 point = eventData.position;
        for (var i = _visibleDSOs.Count - 1; i >= 0; i--)
        {
            var dso = _visibleDSOs[i];
            var rect = dso.SVImageTransform;
            var delta = rect.sizeDelta;
            if (dso.Type == DSO.STAR_TYPE)
            {
                rect.sizeDelta *= 4f;
            }

            if (RectTransformUtility.RectangleContainsScreenPoint(rect, point))
            {
                OurGalaxy.instance.SelectDSO(dso);
                Debug.Log("Clicked on: " + dso.DisplayName);
                // Restores the star's size before leaving the loop; for other types this assigns
                // back the same value.
                rect.sizeDelta = delta;
                break;
            }

            if (dso.Type == DSO.STAR_TYPE)
            {
                rect.sizeDelta = delta;
            }
        }
    }

    public void Layout()
    {
        // Need to force an update the layout of the SkyView
        panelTransform.hasChanged = true;
        LayoutIfNeeded();
    }

    /// <summary>
    /// Screen.height / Screen.dpi gives the screen height in inches. If Unity reports a dpi of 0,
    /// the division gives infinity, and the 60 margin is used.
    /// </summary>
    private void LayoutIfNeeded()
    {
        float height = Screen.height / Screen.dpi;
        _bottomMargin = height < 5f ? 2f : 60f;

        // Only recomputes when the panel's transform has changed since the flag was last cleared,
        // which Layout forces.
        if (panelTransform.hasChanged)
        {
            panelTransform.hasChanged = false;
            var rect = panelTransform.rect;
            _panelWidth = rect.width;
            _panelHeight = rect.height;
            // Fits the largest 2:1 frame inside the margins. Example: a 1000x400 panel with a 60
            // bottom margin has 280 pixels of height, which is less than (1000 - 120) / 2 = 440,
            // so the frame becomes 560x280 and is centred at x = 220.
            if (_panelHeight - 60f - _bottomMargin < (_panelWidth - 120f) / 2f)
            {
                // Constrain to height
                var th = _panelHeight - (60f + _bottomMargin);
                var tw = th * 2f;
                var tx = (_panelWidth - tw) / 2.0f;
                _innerFrame = new Rect(tx, 60f, tw, th);
            }
            else
            {
                // Constrain to width
                var tw = _panelWidth - 120f;
                var th = tw / 2f;
                var ty = (_panelHeight - th) / 2.0f;
                _innerFrame = new Rect(60f, ty, tw, th);
            }

            // The outer frame is the inner frame plus 60 on the left, right and top, and the
            // bottom margin below.
            _outerFrame.x = _innerFrame.x - 60f;
            _outerFrame.y = _innerFrame.y - 60f;
            _outerFrame.width = _innerFrame.width + 120f;
            _outerFrame.height = _innerFrame.height + 60f + _bottomMargin;

            outerPanelTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, _outerFrame.x,
                _outerFrame.width);
            outerPanelTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, _outerFrame.y,
                _outerFrame.height);
            innerPanelTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 60f, _innerFrame.width);
            innerPanelTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 60f,
                _innerFrame.height);

            // Every mapping call depends on this value, so UpdatePositions has to run after it
            // changes.
            _pixelsPerDegree = _innerFrame.width / 360;

            UpdatePositions();
        }
    }

    /// <summary>
    /// Reads the constellation lines resource and skips lines starting with #. Each remaining line
    /// holds four comma-separated numbers, the longitude and latitude of each end of one segment,
    /// parsed with the invariant culture. A line whose numbers fail to parse is logged and left
    /// out.
    /// </summary>
    private void LoadConstellationLines()
    {
        var ic = CultureInfo.InvariantCulture;

        // Convert the constellations lines file into a list of ConstLines.
        _constLineData.Clear();
        var text = ((TextAsset) Resources.Load("Database/constellationLines", typeof(TextAsset))).text;
        var lines = text
            .Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries)
            .Where(x => !x.StartsWith("#"));
        foreach (var line in lines)
        {
            var values = line.Split(',');
            var point1Lon = values[0].Trim();
            var point1Lat = values[1].Trim();
            var point2Lon = values[2].Trim();
            var point2Lat = values[3].Trim();
            try
            {
                var pt1Lon = float.Parse(point1Lon, NumberStyles.Any, ic);
                var pt1Lat = float.Parse(point1Lat, NumberStyles.Any, ic);
                var pt2Lon = float.Parse(point2Lon, NumberStyles.Any, ic);
                var pt2Lat = float.Parse(point2Lat, NumberStyles.Any, ic);

                var cl = new ConstLine
                {
                    point1Lon = pt1Lon,
                    point1Lat = pt1Lat,
                    point2Lon = pt2Lon,
                    point2Lat = pt2Lat
                };
                _constLineData.Add(cl);
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }
    }

    /// <summary>
    /// Keeps every star at or below the magnitude limit as a background star, creating its image on
    /// first use and otherwise only moving the existing one.
    /// </summary>
    private void LoadConstellationStars()
    {
        _constStarDSOs.Clear();
        foreach (var dso in Database.DeepSkyObjects)
        {
            if (dso.Type == DSO.STAR_TYPE && dso.Magnitude <= _starMagLimit)
            {
                _constStarDSOs.Add(dso);
                if (dso.SVImageTransform == null)
                {
                    dso.SVImageTransform = CreateDSOImage(dso, starSprite);
                }
                else
                {
                    var x = MapLonToCanvasX(dso.GalLon);
                    var y = MapLatToCanvasY(dso.GalLat);
                    dso.SVImageTransform.anchoredPosition = new Vector2(x, y);
                }
            }
        }
    }

    /// <summary>
    /// Measures degrees leftward from 180 and wraps past 0, so x increases as longitude decreases.
    /// Examples at scale 1 with no offset: lon 180 gives dist 0 (left edge), lon 0 gives 180
    /// (centre), lon 181 gives 359 (near the right edge). The result is then scaled and shifted by
    /// the user's zoom and pan.
    /// </summary>
    private float MapLonToCanvasX(float lon)
    {
        var s = OurGalaxy.settingsMgr.values;
        float dist;
        if (lon <= 180)
        {
            dist = 180 - lon;
        }
        else
        {
            dist = 180 + (360 - lon);
        }

        return s.skyViewUserOffsetX + (dist * _pixelsPerDegree * s.skyViewUserScale);
    }

    /// <summary>
    /// Maps latitude 90 to the frame top and -90 to the bottom at scale 1, because 180 *
    /// pixelsPerDegree equals the frame height. The offset is subtracted, so a more negative
    /// offsetY moves the map up.
    /// </summary>
    private float MapLatToCanvasY(float lat)
    {
        var s = OurGalaxy.settingsMgr.values;
        var a = 90 - lat;

        return _innerFrame.height - (s.skyViewUserOffsetY + (a * _pixelsPerDegree * s.skyViewUserScale));
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Only drags that are inside the inner frame pan or zoom the map.
        if (RectTransformUtility.RectangleContainsScreenPoint(innerPanelTransform, eventData.position))
        {
            if (Input.touchSupported && Input.touchCount == 2 &&
                Application.platform != RuntimePlatform.OSXPlayer)
            {
                // Zoom
                var zoomPos = new[] {Input.GetTouch(0).position, Input.GetTouch(1).position};
                // The first pinch event only stores the finger positions and takes the zoom
                // snapshot; later events zoom by the ratio of the current to the previous finger
                // distance. Example: fingers 100 pixels apart, then 110 apart, gives ZoomBy(1.1).
                if (_lastZoomPositions[0].Equals(Vector2.negativeInfinity))
                {
                    // First zoom event
                    _lastZoomPositions = new[] {Input.GetTouch(0).position, Input.GetTouch(1).position};
                    StartZoom(ZoomType.None);
                }
                else
                {
                    // Second or subsequent zoom events
                    var zoomDist = Vector2.Distance(zoomPos[0], zoomPos[1]);
                    var lastZoomDist = Vector2.Distance(_lastZoomPositions[0], _lastZoomPositions[1]);
                    ZoomBy(zoomDist / lastZoomDist);
                    _dragged = true;
                    _lastZoomPositions = zoomPos;
                    // Clears the drag anchor, so a single-finger drag after the pinch starts from
                    // its own first position and the map does not jump.
                    _lastDragPos = Vector2.negativeInfinity;
                }
            }
            else
            {
                if (_lastDragPos.Equals(Vector2.negativeInfinity))
                {
                    _lastDragPos = eventData.position;
                    // Starting a pan cancels any half-finished pinch, so the next two-finger
                    // gesture starts again with a first zoom event.
                    _lastZoomPositions = new[] {Vector2.negativeInfinity, Vector2.negativeInfinity};
                    StartDrag();
                }
                else
                {
                    var pos = eventData.position;
                    var deltaX = pos.x - _lastDragPos.x;
                    var deltaY = pos.y - _lastDragPos.y;
                    PanBy(deltaX, deltaY);
                    _lastDragPos = pos;
                    _dragged = true;
                }
            }
        }
    }

    /// <summary>
    /// Clicks that end a pan or pinch are ignored, as are clicks outside the inner frame.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_dragged)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(innerPanelTransform, eventData.position))
            {
                HandleClick(eventData);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        OurGalaxy.instance.PopModalTo(null);
        _dragged = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // On touch platforms other than the macOS player, both gesture anchors are reset on
        // release; otherwise only the drag anchor is reset.
        if (Input.touchSupported && Application.platform != RuntimePlatform.OSXPlayer)
        {
            _lastDragPos = Vector2.negativeInfinity;
            _lastZoomPositions = new[] {Vector2.negativeInfinity, Vector2.negativeInfinity};
        }
        else
        {
            _lastDragPos = Vector2.negativeInfinity;
        }
    }

    /// <summary>
    /// Screen y increases upward but MapLatToCanvasY subtracts offsetY, so the offset is decreased
    /// to make the map follow the pointer upward.
    /// </summary>
    public void PanBy(float deltaX, float deltaY)
    {
        var s = OurGalaxy.settingsMgr.values;
        s.skyViewUserOffsetX += deltaX;
        s.skyViewUserOffsetY -= deltaY;
        ConstrainUserOffset();
        UpdatePositions();
    }

    /// <summary>
    /// Destroys every sky view image and label held by the database objects and the three vector
    /// lines, clearing each reference so later passes create them again.
    /// </summary>
    public void PrepareForReload()
    {
        foreach (var dso in Database.DeepSkyObjects)
        {
            if (dso.SVImageTransform != null)
            {
                Destroy(dso.SVImageTransform.gameObject);
                dso.SVImageTransform = null;
            }

            if (dso.SVLabelTransform != null)
            {
                Destroy(dso.SVLabelTransform.gameObject);
                dso.SVLabelTransform = null;
                dso.SVLabelTextComp = null;
            }
        }

        foreach (var cli in Database.ConstellationLabels)
        {
            if (cli.svLabelTransform != null)
            {
                Destroy(cli.svLabelTransform.gameObject);
                cli.svLabelTransform = null;
                cli.svLabelTextComp = null;
            }
        }

        VectorLine.Destroy(ref _constLines);
        VectorLine.Destroy(ref _latitudeLines);
        VectorLine.Destroy(ref _longitudeLines);
        _constLines = null;
        _latitudeLines = null;
        _longitudeLines = null;
    }

    public void RemoveAllDSOLabels()
    {
        foreach (var dso in _visibleDSOs)
        {
            if (dso.SVLabelTransform != null)
            {
                Destroy(dso.SVLabelTransform.gameObject);
                dso.SVLabelTransform = null;
                dso.SVLabelTextComp = null;
            }
        }
    }

    /// <summary>
    /// Zooms about the centre of the inner frame using the snapshot taken by StartZoom, StartDrag
    /// or ScrollIfNeeded. Example: width 720, starting offsetX 0 and scale going from 1 to 2 gives
    /// offsetX = -((360 - 0) * 2 - 360) = -360, so the point that was at x = 360 stays at 360.
    /// </summary>
    private void ScaleAndConstrainUserOffset()
    {
        var s = OurGalaxy.settingsMgr.values;
        var centerX = _innerFrame.width / 2.0f;
        var centerY = _innerFrame.height / 2.0f;
        var scaleChange = s.skyViewUserScale / _initialUserScale;
        s.skyViewUserOffsetX = -(((centerX - _initialUserOffsetX) * scaleChange) - centerX);
        s.skyViewUserOffsetY = -(((centerY - _initialUserOffsetY) * scaleChange) - centerY);
        ConstrainUserOffset();
    }

    private void ScrollIfNeeded()
    {
        if (OurGalaxy.instance.HasModalPanels)
        {
            return;
        }

        var s = OurGalaxy.settingsMgr.values;

        // A positive wheel value zooms out by 0.95 and a negative one zooms in by 1 / 0.95, about
        // 1.053; the snapshot is taken for every wheel event.
        var scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0.0f)
        {
            _initialUserScale = s.skyViewUserScale;
            _initialUserOffsetX = s.skyViewUserOffsetX;
            _initialUserOffsetY = s.skyViewUserOffsetY;
            ZoomBy(scroll > 0 ? 0.95f : 1.0f / 0.95f);
        }
    }

    public void SetViewActive(bool active)
    {
        panelTransform.gameObject.SetActive(active);
        foreach (var vectorLine in _vectorLines)
        {
            vectorLine.active = active;
        }

        // The first UpdateDSOLabels runs over the previous visible set, before UpdateVisibleDSOs
        // rebuilds the list; the second runs over the new set.
        if (active)
        {
            UpdateDSOLabels();
            UpdateVisibleDSOs();
            UpdateDSOLabels();
            UpdatePositions();
            UpdateConstLabelsVisibility();
        }
    }

    private void SetLabelColor(DSO dso)
    {
        if (dso.SVLabelTransform != null)
        {
            var og = OurGalaxy.instance;
            var go = dso.SVLabelTransform.gameObject;
            // The selected object gets OurGalaxy's selected colour and every other object the
            // unselected colour.
            Color color = dso == og.SelectedDSO ? og.SelectedDSOColor : og.UnselectedDSOColor;
            go.GetComponent<Text>().color = color;
        }
    }

    public void Start()
    {
        // Set first, because Layout below reaches UpdatePositions, which does nothing until this
        // flag is true.
        HasStarted = true;

        OurGalaxy.instance.SetScreenScale();

        _starMagLimit = Utility.IsSmallScreen() ? 4.5 : 5.0;
        // UpdateVisibleDSOs indexes this array with Utility.DSOIndex, so the order here decides
        // which sprite each object type gets.
        _dsoSprites = new[]
        {
            starSprite,
            obAssocSprite,
            ocSprite,
            dnESprite,
            dnRSprite,
            dnERSprite,
            pnSprite,
            gcSprite,
            glxSprite
        };

        // Discrete lines draw each consecutive pair of points as a separate segment, which lets
        // each grid line and constellation segment be one pair.
        _latitudeLines = new VectorLine("Horizontal Lines", new List<Vector2>(), null, 1.0f, LineType.Discrete);
        _vectorLines.Add(_latitudeLines);

        _longitudeLines = new VectorLine("Vertical Lines", new List<Vector2>(), null, 1.0f, LineType.Discrete);
        _vectorLines.Add(_longitudeLines);

        _constLines = new VectorLine("Constellation Lines", new List<Vector2>(), lineTexture, 2.5f, LineType.Discrete);
        _vectorLines.Add(_constLines);

        foreach (var vectorLine in _vectorLines)
        {
            // Parenting the lines to the inner panel at zero offset lets them share the canvas
            // coordinates used by the images and labels.
            var rt = vectorLine.rectTransform;
            rt.SetParent(innerPanelTransform);
            rt.anchoredPosition = Vector2.zero;
        }

        LoadConstellationLines();
        LoadConstellationStars();
        // Layout computes the frame and scale and then positions everything; the calls after it
        // update the visible objects and their labels.
        Layout();

        UpdateVisibleDSOs();
        UpdateDSOLabels();
        UpdatePositions();
    }

    public void StartDrag()
    {
        var s = OurGalaxy.settingsMgr.values;
        _initialUserOffsetX = s.skyViewUserOffsetX;
        _initialUserOffsetY = s.skyViewUserOffsetY;
        _initialUserScale = s.skyViewUserScale;
    }

    public void StartZoom(ZoomType zoomType)
    {
        var s = OurGalaxy.settingsMgr.values;
        ZoomType = zoomType;
        _initialUserScale = s.skyViewUserScale;
        _initialUserOffsetX = s.skyViewUserOffsetX;
        _initialUserOffsetY = s.skyViewUserOffsetY;
        _timeAccumulator = 0;
    }

    public void StopZoom()
    {
        ZoomType = ZoomType.None;
    }

    private void Update()
    {
        if (OurGalaxy.instance.HasModalPanels)
        {
            return;
        }

        LayoutIfNeeded();
        ScrollIfNeeded();
        if (ZoomType != ZoomType.None)
        {
            _timeAccumulator += Time.deltaTime;
            // Throttles held-button zooming to one 5% step per 0.05 seconds. Example: holding for
            // 1 second gives about 20 steps, about 1.05^20 ≈ 2.65 times the scale before the 10x
            // cap.
            if (_timeAccumulator >= 0.05)
            {
                Zoom();
                _timeAccumulator = 0;
            }
        }

        // Vector lines are redrawn every frame while the object is active.
        if (gameObject.activeSelf)
        {
            foreach (var vectorLine in _vectorLines)
            {
                vectorLine.Draw();
            }
        }
    }

    private void UpdateConstLabelPosition(ConstLabelInfo info)
    {
        var rectTransform = info.svLabelTransform;
        if (rectTransform != null)
        {
            var x = MapLonToCanvasX(info.galLon);
            var y = MapLatToCanvasY(info.galLat);
            rectTransform.anchoredPosition = new Vector2(x, y);
        }
    }

    private void UpdateConstLabelPositions()
    {
        if (OurGalaxy.settingsMgr.values.showConstellationLabelsSV)
        {
            foreach (var clinfo in Database.ConstellationLabels)
            {
                UpdateConstLabelPosition(clinfo);
            }
        }
    }

    /// <summary>
    /// When the setting is on, missing labels are created and existing ones are recoloured, red in
    /// night vision and white otherwise. When it is off, all labels are destroyed.
    /// </summary>
    public void UpdateConstLabelsVisibility()
    {
        if (OurGalaxy.settingsMgr.values.showConstellationLabelsSV)
        {
            var color = Utility.NightVision ? Color.red : Color.white;
            foreach (var clinfo in Database.ConstellationLabels)
            {
                if (clinfo.svLabelTransform == null)
                {
                    var prefab = Instantiate(constLabelPrefab, innerPanelTransform);
                    var labelText = prefab.GetComponent<Text>();
                    labelText.text = clinfo.name;
                    labelText.color = color;
                    var labelTransform = prefab.GetComponent<RectTransform>();
                    clinfo.svLabelTransform = labelTransform;
                    clinfo.svLabelTextComp = labelText;
                    UpdateConstLabelPosition(clinfo);
                }
                else
                {
                    var labelText = clinfo.svLabelTransform.gameObject.GetComponent<Text>();
                    labelText.color = color;
                }
            }
        }
        else
        {
            foreach (var clinfo in Database.ConstellationLabels)
            {
                if (clinfo.svLabelTransform != null)
                {
                    Destroy(clinfo.svLabelTransform.gameObject);
                    clinfo.svLabelTransform = null;
                    clinfo.svLabelTextComp = null;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds every segment from the parsed data. Points are multiplied by ScreenScale, unlike
    /// the anchoredPositions given to UI images.
    /// </summary>
    private void UpdateConstLines()
    {
        var screenScale = OurGalaxy.instance.ScreenScale;
        var s = OurGalaxy.settingsMgr.values;
        _constLines.points2.Clear();
        foreach (var con in _constLineData)
        {
            var pt1x = MapLonToCanvasX(con.point1Lon) * screenScale;
            var pt1y = MapLatToCanvasY(con.point1Lat) * screenScale;
            var pt2x = MapLonToCanvasX(con.point2Lon) * screenScale;
            var pt2y = MapLatToCanvasY(con.point2Lat) * screenScale;

            // Mapping multi-line segments fail, so don't draw them if any distance across the viewport is too far 
            // for that segment
            var pt1Crossed = con.point1Lon > 180 ? 360 : 0;
            var pt2Crossed = con.point2Lon >= 180 ? 360 : 0;
            if (pt1Crossed != pt2Crossed)
            {
                var gap = 360 * _pixelsPerDegree * s.skyViewUserScale;
                if (Math.Abs(pt1x - pt2x) > gap / 2.0f)
                {
                    continue;
                }
            }

            _constLines.points2.Add(new Vector2(pt1x, pt1y));
            _constLines.points2.Add(new Vector2(pt2x, pt2y));
        }

        _constLines.SetColor(Utility.NightVision ? Color.red : Color.white);
    }

    /// <summary>
    /// A visible object gets a sky view label only while it has a label in the other view
    /// (GVLabelTransform); otherwise any sky view label it has is destroyed. An existing label is
    /// moved back under the inner panel if it has been reparented elsewhere.
    /// </summary>
    public void UpdateDSOLabels()
    {
        var og = OurGalaxy.instance;
        foreach (var dso in _visibleDSOs)
        {
            if (dso.GVLabelTransform != null)
            {
                if (dso.SVLabelTransform == null)
                {
                    CreateDSOLabel(dso);
                }
                else if (dso.SVLabelTransform.parent != innerPanelTransform)
                {
                    dso.SVLabelTransform.SetParent(innerPanelTransform, false);
                }

                dso.SVLabelTextComp.color =
                    dso == og.SelectedDSO ? og.SelectedDSOColor : og.UnselectedDSOColor;
            }
            else if (dso.SVLabelTransform != null)
            {
                Destroy(dso.SVLabelTransform.gameObject);
                dso.SVLabelTransform = null;
                dso.SVLabelTextComp = null;
            }
        }
    }

    /// <summary>
    /// Places the label at the symbol's top-right corner: position plus half the scaled size.
    /// Example: an 18x18 symbol at scale 1 at (100, 50) puts the label at (109, 59).
    /// </summary>
    private void UpdateDSOLabelPosition(DSO dso)
    {
        var symTransform = dso.SVImageTransform;
        var labelTransform = dso.SVLabelTransform;
        if (labelTransform != null)
        {
            var p = symTransform.anchoredPosition;
            var x = p.x;
            var y = p.y;
            var sz = symTransform.sizeDelta;
            var scale = symTransform.localScale;
            var w = (scale.x * sz.x) / 2;
            var h = (scale.y * sz.y) / 2;
            var pos = new Vector2(x + w, y + h);
            labelTransform.anchoredPosition = pos;
        }
    }

    public void UpdateDSOs()
    {
        UpdateVisibleDSOs();
        UpdateDSOLabels();
    }

    private void UpdateGrid()
    {
        var screenScale = OurGalaxy.instance.ScreenScale;
        var bgColor = Utility.NightVision ? new Color32(127, 0, 0, 255) : new Color32(75, 75, 75, 255);
        var zeroColor = Utility.NightVision ? new Color32(200, 0, 0, 255) : new Color32(255, 0, 0, 255);

        // Grid labels are created only on the first call, then reused by index: 19 for longitude
        // and 9 for latitude in each row.
        var newLabels = _topGridLabels.Count == 0;

        // Longitude lines
        _longitudeLines.points2.Clear();
        var gl = 0;
        for (var i = 0; i <= 360; i += 20)
        {
            float x;
            // Longitude 180 maps to the left edge, so the last line uses a value just above 180,
            // which maps to the right edge; it is also labelled 180.
            if (i < 360)
            {
                x = MapLonToCanvasX(i);
            }
            else
            {
                x = MapLonToCanvasX(180.00002f);
            }

            _longitudeLines.points2.Add(new Vector2(x, 0) * screenScale);
            _longitudeLines.points2.Add(new Vector2(x, _innerFrame.height) * screenScale);
            if (newLabels)
            {
                var n = i < 360 ? i : 180;
                _topGridLabels.Add(CreateGridLabel(n));
                _bottomGridLabels.Add(CreateGridLabel(n));
            }

            // Adds the 60 left margin to convert an inner-frame x to outer-panel x; a label is
            // shown only when its line falls within the inner frame's width.
            var dx = 60f + x;
            var visible = dx >= 60f && dx <= (_outerFrame.width - 60f);
            var l1 = _topGridLabels[gl];
            l1.anchoredPosition = new Vector2(dx, -30);
            l1.gameObject.SetActive(visible);
            var l2 = _bottomGridLabels[gl];
            l2.anchoredPosition = new Vector2(dx, -_outerFrame.height + 30);
            // Bottom labels are hidden while the small-screen bottom margin is in use.
            l2.gameObject.SetActive(visible && _bottomMargin == 60f);
            gl++;
        }

        _longitudeLines.SetColor(bgColor);
        // Segment 0 is the longitude 0 line, so it is drawn in the highlight colour.
        _longitudeLines.SetColor(zeroColor, 0);

        // Latitude lines
        gl = 0;
        _latitudeLines.points2.Clear();
        for (var i = 80; i >= -80; i -= 20)
        {
            var y = MapLatToCanvasY(i);
            _latitudeLines.points2.Add(new Vector2(0, y) * screenScale);
            _latitudeLines.points2.Add(new Vector2(_innerFrame.width, y) * screenScale);
            if (newLabels)
            {
                _leftGridLabels.Add(CreateGridLabel(i));
                _rightGridLabels.Add(CreateGridLabel(i));
            }

            // Shifts the inner-frame y into outer-panel coordinates measured from the top; a label
            // is shown only when it falls between the top margin and the bottom margin.
            var ny = y + _bottomMargin - _outerFrame.height;
            var visible = ny < -60f && ny > -_outerFrame.height + _bottomMargin;
            var l3 = _leftGridLabels[gl];
            l3.anchoredPosition = new Vector2(30, ny);
            l3.gameObject.SetActive(visible);
            var l4 = _rightGridLabels[gl];
            l4.anchoredPosition = new Vector2(_outerFrame.width - 30, ny);
            l4.gameObject.SetActive(visible);
            gl++;
        }

        _latitudeLines.SetColor(bgColor);
        // Segment 4 is latitude 0 (80, 60, 40, 20, 0), so the equator is drawn in the highlight
        // colour.
        _latitudeLines.SetColor(zeroColor, 4);
    }

    /// <summary>
    /// Repositions the grid, the constellation lines, the background stars, the visible objects and
    /// their labels, and the constellation names. A star can be in both object lists and is then
    /// simply placed twice at the same position.
    /// </summary>
    private void UpdatePositions()
    {
        if (HasStarted)
        {
            UpdateGrid();
            UpdateConstLines();
            UpdatePositionsOfDSOs(_constStarDSOs);
            UpdatePositionsOfDSOs(_visibleDSOs);
            UpdateConstLabelPositions();
        }
    }

    private void UpdatePositionsOfDSOs(List<DSO> dsos)
    {
        foreach (var dso in dsos)
        {
            var t = dso.SVImageTransform;
            if (t != null)
            {
                var x = MapLonToCanvasX(dso.GalLon);
                var y = MapLatToCanvasY(dso.GalLat);
                t.anchoredPosition = new Vector2(x, y);
                UpdateDSOLabelPosition(dso);
            }
        }
    }

    public void UpdateSelectedObject()
    {
        foreach (var dso in _visibleDSOs)
        {
            SetLabelColor(dso);
        }
    }

    /// <summary>
    /// Returns before Start has filled the sprites. Visible stars are tinted light blue at double
    /// scale. A star that is no longer visible but is within the magnitude limit goes back to a
    /// white background star at scale 1. Any other object that is no longer visible has its image
    /// destroyed.
    /// </summary>
    private void UpdateVisibleDSOs()
    {
        if (_dsoSprites == null)
        {
            return;
        }

        var color = new Color(0.5f, 0.5f, 1.0f);
        if (Utility.NightVision)
        {
            color = Utility.NightVisionColor(color);
        }

        _visibleDSOs.Clear();
        foreach (var dso in Database.DeepSkyObjects)
        {
            if (dso.Visible)
            {
                _visibleDSOs.Add(dso);
                if (dso.SVImageTransform == null)
                {
                    var index = Utility.DSOIndex(dso);
                    dso.SVImageTransform = CreateDSOImage(dso, _dsoSprites[index]);
                }
                else
                {
                    var x = MapLonToCanvasX(dso.GalLon);
                    var y = MapLatToCanvasY(dso.GalLat);
                    dso.SVImageTransform.anchoredPosition = new Vector2(x, y);
                }

                if (dso.Type == DSO.STAR_TYPE)
                {
                    var img = dso.SVImageTransform.gameObject.GetComponent<Image>();
                    img.color = color;
                    dso.SVImageTransform.localScale = Vector3.one * 2;
                }
            }
            else if (dso.SVImageTransform != null)
            {
                if (dso.Type != DSO.STAR_TYPE || dso.Magnitude > _starMagLimit)
                {
                    Destroy(dso.SVImageTransform.gameObject);
                    dso.SVImageTransform = null;
                }
                else
                {
                    var img = dso.SVImageTransform.gameObject.GetComponent<Image>();
                    img.color = Utility.NightVision ? Utility.NightVisionColor(Color.white) : Color.white;
                    dso.SVImageTransform.localScale = Vector3.one;
                }
            }
        }
    }

    private void Zoom()
    {
        // Zoom out uses 1 / 1.05 rather than 0.95, so an equal number of in and out steps returns
        // to the same scale, apart from clamping.
        var zoomPercent = 1.0f;
        if (ZoomType != ZoomType.None)
        {
            if (ZoomType == ZoomType.ZoomIn)
            {
                zoomPercent = 1.05f;
            }
            else if (ZoomType == ZoomType.ZoomOut)
            {
                zoomPercent = 1 / 1.05f;
            }

            ZoomBy(zoomPercent);
        }
    }

    public void ZoomBy(float percent)
    {
        var s = OurGalaxy.settingsMgr.values;
        // Clamps the scale to [1, 10]: a factor below 1 can only reach the lower bound and any
        // other factor only the upper one. Example: 9.8 * 1.05 = 10.29 becomes 10.
        if (percent < 1)
        {
            s.skyViewUserScale = Math.Max(MIN_USER_SCALE, percent * s.skyViewUserScale);
        }
        else
        {
            s.skyViewUserScale = Math.Min(MAX_USER_SCALE, percent * s.skyViewUserScale);
        }

        ScaleAndConstrainUserOffset();
        UpdatePositions();
    }

    /// <summary>
    /// One constellation segment read from the lines resource, with both ends in the same longitude
    /// and latitude degrees that MapLonToCanvasX and MapLatToCanvasY expect.
    /// </summary>
    private struct ConstLine
    {
        public float point1Lon;
        public float point1Lat;
        public float point2Lon;
        public float point2Lat;
    }
}
