/*
 * Drives a dismissable announcement panel. SetValues fills the title, message and button labels
 * and stores an optional link. Either button hides the panel, and the action button first opens
 * the link if one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnnouncementPanelScript : MonoBehaviour
{
    public Text titleText;
    public Text messageText;
    public Text okButtonText;
    public Text actionButtonText;
    public string actionURL;

    public void ActionClicked()
    {
        if (!string.IsNullOrEmpty(actionURL))
        {
            Application.OpenURL(actionURL);
        }
        gameObject.SetActive(false);
    }

    public void OKClicked()
    {
        gameObject.SetActive(false);
    }

    public void SetValues(string title, string msg, string okTitle, string actionTitle, string actionURLStr)
    {
        titleText.text = title;
        messageText.text = msg;
        okButtonText.text = okTitle;
        actionButtonText.text = actionTitle;
        actionURL = actionURLStr;
        // With no link, the action label's object is hidden, so only the OK choice remains
        // visible.
        if (string.IsNullOrEmpty(actionURL))
        {
            actionButtonText.gameObject.SetActive(false);
        }
        else
            actionButtonText.gameObject.SetActive(true);
    }
}
