using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ViewsInfoScript : PanelScript
{
    public Text textField;
    public TMP_InputField inputField;
    public Button editBtn;
    public Text editBtnText;
    public GameObject scrollview;

    private bool _editable = false;
    private bool _editing = false;
    private bool _hasDescription = false;
    private string _infoPath;
    private Vector2 _oldAnchoredPosition = new Vector2();
    private Vector2 _oldSizeDelta = new Vector2();
    private bool _movedUp = false;

    private string placeholderStr = "No informational text has been set for this view.\n\nTap Edit to add text.";

    private static float LeftSafeInset() 
    {
#if UNITY_IOS
        return Screen.safeArea.xMin;
#endif 
        return 0;
    }

    private static float RightSafeInset() 
    {
#if UNITY_IOS 
        return Screen.width - Screen.safeArea.xMax;
#endif 
        return 0;
    }

    public void EditClicked()
    {
        if (!_editing) 
        {
            _editing = true;
            editBtnText.text = "End Edit";

            scrollview.SetActive(false);
            if (_hasDescription)
            {
                inputField.text = textField.text;
            }
            else
            {
                inputField.text = "";
            }

            inputField.gameObject.SetActive(true);

            inputField.ActivateInputField();
            inputField.caretPosition = 0;

            inputField.Select();

            return;
        }

        // We are in the middle of an edit. A touch on Edit ends the edit
        _editing = false;
        EndEdit();
    }

    public void EndEdit()
    {
        Debug.Log("EndEdit");

        editBtnText.text = "Edit";
        _editing = false;

        inputField.gameObject.SetActive(false);

        SetInfoText(inputField.text, _editable);

        scrollview.SetActive(true);

        // Save the edit
        SettingsMgr mgr = new SettingsMgr();
        mgr.ReadFromFile(_infoPath, false);
        mgr.values.infoStr = inputField.text;
        mgr.WriteToFile(_infoPath, false);

        // For mobile, resize our panel back to the original size
        if (Utility.IsMobile())
        {
            RectTransform rt = GetComponent<RectTransform>();
            rt.anchoredPosition = _oldAnchoredPosition;
            rt.sizeDelta = _oldSizeDelta;
            _movedUp = false;
        }
    }

    public void InputFieldSelected()
    {
        Debug.Log("InputFieldSelected");

        if (_editing && Utility.IsMobile())
        {
            // Need to wait a little for the keyboard to display otherwise we might
            // get our keyboard height too soon and be wrong
            Invoke("MoveInputFieldUp", 0.5f);
        }
    }

    private void MoveInputFieldUp()
    {
        float screenScale = OurGalaxy.instance.ScreenScale;
        RectTransform rt = GetComponent<RectTransform>();
		int keyboardHeight = Utility.GetKeyboardHeight(false);

        // A second select during the edit keeps the layout saved before the first move.
        if (!_movedUp)
        {
            _oldAnchoredPosition = rt.anchoredPosition;
            _oldSizeDelta = rt.sizeDelta;
            _movedUp = true;
        }

        Vector2 pos = rt.anchoredPosition;
        Vector2 size = rt.sizeDelta;

        float leftInset = 0f;
        float rightInset = 0f;
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            leftInset = LeftSafeInset() / screenScale;
            rightInset = RightSafeInset() / screenScale;
        }

        pos.x = leftInset;
        pos.y = keyboardHeight / screenScale;
        size.x = Screen.width / screenScale - leftInset - rightInset;
        size.y = (Screen.height - keyboardHeight - 20) / screenScale;
        rt.anchoredPosition = pos;
        rt.sizeDelta = size;
    }

    public void SetInfoPath(string path, bool editable)
    {
        _infoPath = path;
        _editable = editable;

        SettingsMgr mgr = new SettingsMgr();
        mgr.ReadFromFile(_infoPath, false);
        string text = mgr.values.infoStr;

        SetInfoText(text, editable);
    }

    public void SetInfoText(string text, bool editable)
    {
        _hasDescription = text.Length > 0;
        if (_hasDescription)
        {
            textField.text = text;
            textField.alignment = TextAnchor.UpperLeft;
            textField.fontStyle = FontStyle.Normal;
        }
        else
        {
            textField.text = placeholderStr;
            textField.alignment = TextAnchor.UpperCenter;
            textField.fontStyle = FontStyle.Italic;
        }

        editBtn.gameObject.SetActive(editable);
    }

    public void SetTitle(string title)
    {
        titleObj.GetComponent<Text>().text = title;
    }
}
