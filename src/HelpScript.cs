/*
 * Shows help pages loaded as text assets from Resources under Help_RTF, splitting each page into
 * text blocks and images inside a scroll view. Clicking a link in a text block either opens an
 * http or mailto address externally or navigates to the named page. A breadcrumb stack records
 * visited pages. Start pushes the first page, and Pop, GoBackClicked and HomeClicked never remove
 * that bottom entry, so UpdatePanel's Peek always finds a page once Start has run. The page name
 * debug-info builds screen diagnostics instead of loading an asset.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HelpScript : PanelScript, IPointerClickHandler
{
    public GameObject homeButton;
    public GameObject helpTextPrefab;
    public GameObject helpImagePrefab;
    public TMP_Text versionText;

    /// <summary>
    /// When non-empty at Start, this page replaces "index" as the first and home page; it is then
    /// cleared.
    /// </summary>
    public string initalLinkID = "";

    /// <summary>
    /// The bottom entry is the starting page; the top entry is the page on display.
    /// </summary>
    private readonly Stack<string> _breadcrumbs = new();
    /// <summary>
    /// Rebuilt by ProcessText for each page; OnPointerClick tests these blocks for links.
    /// </summary>
    private readonly List<TMP_Text> _textComps = new();

    private void AddTextComp(string text)
    {
        Transform contentTransform = scrollRect.content.transform;
        var textComp = Instantiate(helpTextPrefab, contentTransform, false).GetComponent<TMP_Text>();
        textComp.text = text;
        _textComps.Add(textComp);
    }

    /// <summary>
    /// Pop leaves the bottom entry in place, so going back from the starting page simply redisplays
    /// it.
    /// </summary>
    public void GoBackClicked()
    {
        Pop();
        if (_breadcrumbs.Count > 0)
            UpdatePanel(_breadcrumbs.Peek());
    }

    public void HomeClicked()
    {
        while (_breadcrumbs.Count > 1)
            _breadcrumbs.Pop();
        UpdatePanel(_breadcrumbs.Peek());
    }

    /// <summary>
    /// Reads Input.mousePosition and passes a null camera to FindIntersectingLink. Only the first
    /// text block with a link under the pointer is handled. An empty link ID does nothing, and http
    /// or mailto links open externally without touching the breadcrumbs.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        Vector3 mousePos = Input.mousePosition;
        foreach (var textComp in _textComps)
        {
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(textComp, mousePos, null);
            if (linkIndex != -1)
            {
                var link = textComp.textInfo.linkInfo[linkIndex];
                var linkID = link.GetLinkID();
                if (linkID.Length == 0)
                    return;
                bool nav = true;
                if (linkID.StartsWith("http") || linkID.StartsWith("mailto"))
                {
                    Application.OpenURL(linkID);
                    nav = false;
                }
                if (nav)
                {
                    Push(linkID);
                    UpdatePanel(linkID);
                }
                break;
            }
        }
    }

    private string Pop()
    {
        if (_breadcrumbs.Count > 1)
            return _breadcrumbs.Pop();
        return "";
    }

    /// <summary>
    /// Gathers lines into one text block until a line containing &lt;image&gt;. That line flushes
    /// the block, even an empty one, and adds an image, so text and images keep their order in the
    /// scroll content.
    /// </summary>
    private void ProcessText(string text)
    {
        string newText = "";
        var lineTokens = new string[] { "\r\n", "\n" };
        var lines = text.Split(lineTokens, System.StringSplitOptions.None);
        _textComps.Clear();
        foreach (string line in lines)
        {
            if (line.Contains("<image>"))
            {
                AddTextComp(newText);
                newText = "";
                bool shrink = false;
                // The line minus its tags is the Resources path of the sprite. A leading "!"
                // requests double the sprite's own size, and Replace removes every "!" in the
                // name.
                string imageName = line.Replace("<image>", "");
                imageName = imageName.Replace("</image>", "");
                if (imageName.StartsWith("!"))
                {
                    shrink = true;
                    imageName = imageName.Replace("!", "");
                }
                GameObject imageHolder = Object.Instantiate(helpImagePrefab, scrollRect.content.transform, false);
                Image helpImage = imageHolder.GetComponent<Image>();
                Sprite imageSprite = Resources.Load<Sprite>(imageName);
                helpImage.sprite = imageSprite;
                // The image holder was instantiated under the scroll content, so these are the
                // content's RectTransform and layout group.
                Transform imageParent = helpImage.transform.parent;
                RectTransform parentBounds = imageParent.GetComponent<RectTransform>();
                VerticalLayoutGroup vlg = imageParent.GetComponent<VerticalLayoutGroup>();
                LayoutElement layoutElement = imageHolder.GetComponent<LayoutElement>();
                if (shrink)
                {
                    // we double the size of the image because the resulting image is too small
                    layoutElement.preferredWidth = imageSprite.rect.width * 2;
                    layoutElement.preferredHeight = imageSprite.rect.height * 2;
                }
                else
                {
                    // Full-width images keep their aspect ratio. Example: content width 800 with
                    // 20 padding on each side gives 760; a 400 by 200 sprite then gets height 380.
                    layoutElement.preferredWidth = parentBounds.rect.width - vlg.padding.left - vlg.padding.right;
                    layoutElement.preferredHeight = layoutElement.preferredWidth * imageSprite.rect.height / imageSprite.rect.width;
                }
            }
            else
                newText += line + "\n";
        }
        // Text after the last image is kept only if non-empty; every line keeps a trailing
        // newline.
        if (newText.Length > 0)
            AddTextComp(newText);
    }

    private void Push(string linkID)
    {
        _breadcrumbs.Push(linkID);
    }

    /// <summary>
    /// UpdatePanel peeks at the breadcrumbs, so the push must come first.
    /// </summary>
    private void Start()
    {
        var startingLinkID = "index";
        if (initalLinkID.Length > 0)
            startingLinkID = initalLinkID;
        Push(startingLinkID);
        UpdatePanel(startingLinkID);
        initalLinkID = "";  // revert to default
        versionText.text = "Ver. " + Application.version;
    }

    /// <summary>
    /// Replaces the scroll content with the page named by fileName. It recolors text for night
    /// vision and sets the back, home and version controls from the breadcrumb depth.
    /// </summary>
    public void UpdatePanel(string fileName)
    {
        string text = "";
        if (fileName == "debug-info")
        {
            text += $"ScreenWidth = {Screen.width}, ScreenHeight = {Screen.height}\n";
            text += $"DPI = {Screen.dpi}\n";
            text += $"PixelScale = {Utility.PixelScale()}\n";
            text += $"ScreenScale = {OurGalaxy.instance.ScreenScale}\n";
            text += $"IsSmallScreen = {Utility.IsSmallScreen()}\n";
            text += $"PhysicalSize = {Screen.width / Screen.dpi:N1}\" x {Screen.height / Screen.dpi:N1}\"\n";
        }
        else
        {
            var filePath = "Help_RTF/" + fileName;
            var asset = (TextAsset)Resources.Load(filePath);
            text = asset.text;
        }
        // Destroy takes effect only at the end of the frame, so DetachChildren removes the old
        // children from the content at once, before the new page is built.
        foreach (Transform child in scrollRect.content.transform)
            Destroy(child.gameObject);
        scrollRect.content.transform.DetachChildren();
        ProcessText(text);
        foreach (var textComp in _textComps)
        {
            // In night vision all text is forced red, and overrideColorTags makes TextMeshPro
            // ignore color tags in the page.
            if (Utility.NightVision)
            {
                textComp.color = Color.red;
                textComp.overrideColorTags = true;
            }
            else
            {
                textComp.color = Color.white;
                textComp.overrideColorTags = false;
            }
        }
        // Scrolls back to the top of the new page.
        scrollRect.content.localPosition = Vector3.zero;
        // Back and home appear only on pages below the starting page; the version line appears
        // only when "index" is on top.
        backButton.SetActive(_breadcrumbs.Count > 1);
        homeButton.SetActive(_breadcrumbs.Count > 1);
        versionText.gameObject.SetActive(_breadcrumbs.Peek() == "index");
    }
}
