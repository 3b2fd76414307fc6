/*
 * A list cell for a saved view, with a read mode and an edit mode. SetEditMode swaps the label and
 * side images for an input field and a delete icon. Delete and edit-end events go to interfaces
 * looked up on the delegate objects; if a delegate object lacks its interface component, nothing
 * happens.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomViewsCellScript : CellScript
{
    public GameObject editEndedDelegate;
    public GameObject deleteDelegate;
    public Text mainText;
    public InputField inputField;
    public Image leftImage;
    public Image rightImage;
    public Image deleteImage;
    private bool _editMode;

    public void DeleteClicked()
    {
        var del = deleteDelegate.GetComponent<IDeleteDelegate>();
        del?.Delete(gameObject);
    }

    public void EditTextEnded()
    {
        var del = editEndedDelegate.GetComponent<IEditEndedDelegate>();
        del?.EditEnded(gameObject);
    }

    public void SetEditMode(bool editMode)
    {
        _editMode = editMode;
        mainText.gameObject.SetActive(!_editMode);
        inputField.gameObject.SetActive(_editMode);
        leftImage.gameObject.SetActive(!_editMode);
        rightImage.gameObject.SetActive(!_editMode);
        deleteImage.gameObject.SetActive(_editMode);
    }

    public void ShowInfoClinked()
    {
    }
}
