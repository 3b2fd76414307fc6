// Builds the scene's UI objects in code, as the engine would load them from a scene or a prefab.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class UIBuilder
{
    /// <summary>
    /// One shared instance each: every cell made by CheckedCell points at these same two sprites.
    /// </summary>
    public static readonly Sprite CheckedSprite = new Sprite("checked", 16, 16);
    public static readonly Sprite UncheckedSprite = new Sprite("unchecked", 16, 16);

    public static GameObject Node(string name, Transform parent)
    {
        var go = new GameObject(name);
        // With false the child keeps its local position, rotation and scale rather than its world
        // ones. A null parent leaves a root object, which is how Panel starts.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    public static RectTransform Rt(GameObject go) => go.GetComponent<RectTransform>();

    public static GameObject Place(GameObject go, Vector2 anchor, Vector2 position, Vector2 size)
    {
        var rt = Rt(go);
        // Both anchors on one point make sizeDelta the real size and anchoredPosition an offset
        // from that point.
        rt.anchorMin = rt.anchorMax = anchor;
        rt.anchoredPosition = position;
        rt.sizeDelta = size;
        return go;
    }

    public static GameObject Stretch(GameObject go, float top = 0, float bottom = 0)
    {
        var rt = Rt(go);
        rt.Stretch();
        // Example: top 110, bottom 10 gives a height 120 less than the parent's and a centre moved
        // down (10 - 110) / 2 = 50. That leaves a 110 gap above and a 10 gap below.
        rt.sizeDelta = new Vector2(0, -top - bottom);
        rt.anchoredPosition = new Vector2(0, (bottom - top) / 2);
        return go;
    }

    public static Text Label(string name, Transform parent, string text)
    {
        var text1 = Node(name, parent).AddComponent<Text>();
        text1.text = text;
        // A default size only; callers such as Panel resize the label afterwards with Place.
        Rt(text1.gameObject).sizeDelta = new Vector2(300, 30);
        return text1;
    }

    public static Button Button(string name, Transform parent, string text, UnityAction onClick)
    {
        var go = Node(name, parent);
        go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        // With a null onClick the button gets no listener. With a null text it gets no child
        // label.
        if (onClick != null)
            button.onClick.AddListener(onClick);
        Rt(go).sizeDelta = new Vector2(100, 40);
        if (text != null)
            Stretch(Label("Text", go.transform, text).gameObject);
        return button;
    }

    /// <summary>A list cell reporting its clicks to the panel.</summary>
    public static T Cell<T>(string name, Transform parent, int index, GameObject clickedDelegate) where T : CellScript, new()
    {
        var go = Node(name, parent);
        go.AddComponent<Image>();
        var cell = go.AddComponent<T>();
        cell.index = index;
        // The cell keeps its row index and the object its clicks are reported to.
        cell.clickedDelegate = clickedDelegate;
        Rt(go).sizeDelta = new Vector2(100, 44);
        return cell;
    }

    public static SimpleDisclosureCellScript TextCell(string text, Transform parent, int index, GameObject clickedDelegate)
    {
        var cell = Cell<SimpleDisclosureCellScript>(text, parent, index, clickedDelegate);
        cell.mainText = Label("Text", cell.transform, text);
        return cell;
    }

    public static T CheckedCell<T>(string text, Transform parent, GameObject clickedDelegate) where T : CheckedCellScript, new()
    {
        // Checked cells are always given index 0.
        var cell = Cell<T>(text, parent, 0, clickedDelegate);
        cell.textComp = Label("Text", cell.transform, text);
        cell.rightImageComp = Node("Check", cell.transform).AddComponent<Image>();
        cell.checkedSprite = CheckedSprite;
        cell.uncheckedSprite = UncheckedSprite;
        // Every checked cell starts unchecked, set only after its image and both sprites are
        // assigned.
        cell.IsChecked = false;
        return cell;
    }

    /// <summary>A modal panel: title, back button, and a scroll view whose content stacks its cells.</summary>
    public static T Panel<T>(string name, string title) where T : PanelScript, new()
    {
        // The root has no parent here, so its placement (centred, 30 up, 640×680) takes effect
        // once PushModal parents it to the canvas.
        var go = Place(Node(name, null), new Vector2(0.5f, 0.5f), new Vector2(0, 30), new Vector2(640, 680));
        go.AddComponent<Image>();
        var panel = go.AddComponent<T>();
        panel.titleObj = Place(Label("Title", go.transform, title).gameObject, new Vector2(0.5f, 1), new Vector2(0, -25), new Vector2(400, 40));
        // The back button calls the panel's own BackClicked, which pops the top modal.
        panel.backButton = Place(Button("Back", go.transform, "Back", panel.BackClicked).gameObject, new Vector2(0, 1), new Vector2(60, -25), new Vector2(100, 40));
        panel.scrollRect = ScrollView("Scroll View", go.transform);
        // Leaves 110 free above the scroll view for the title and back button, and 10 below it.
        Stretch(panel.scrollRect.gameObject, 110, 10);
        panel.blankSpace = Node("Blank Space", panel.scrollRect.content);
        // Blank space is created as the first child of the content, 20 tall. Prefab later moves it
        // to the end of the list.
        Rt(panel.blankSpace).sizeDelta = new Vector2(100, 20);
        return panel;
    }

    public static ScrollRect ScrollView(string name, Transform parent)
    {
        var scrollView = Node(name, parent).AddComponent<ScrollRect>();
        // Content fills the scroll view, and the vertical layout group stacks its cells inside a
        // padding of 10 on every side.
        var content = Stretch(Node("Content", scrollView.transform));
        content.AddComponent<VerticalLayoutGroup>().padding = new RectOffset(10, 10, 10, 10);
        scrollView.content = Rt(content);
        return scrollView;
    }

    /// <summary>A button beside a cell's text that calls an action of the panel.</summary>
    public static void InfoButton(Transform cell, UnityAction onClick)
    {
        // Anchored at the cell's right middle, with its centre 30 in from the right edge, 40×40.
        Place(Button("Info", cell, "i", onClick).gameObject, new Vector2(1, 0.5f), new Vector2(-30, 0), new Vector2(40, 40));
    }

    /// <summary>A prefab; a panel's blank space ends its list.</summary>
    public static GameObject Prefab(string name, Func<GameObject> recipe) => GameObject.CreatePrefab(name, () =>
    {
        var go = recipe();
        // The recipe may add cells after Panel created the blank space, so it is moved back to the
        // end here. The null-conditionals skip prefabs without a PanelScript or without a blank
        // space.
        go.GetComponent<PanelScript>()?.blankSpace?.transform.SetAsLastSibling();
        return go;
    });
}
