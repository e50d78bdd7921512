using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Singleton dialog driven through the Display overloads. Each overload sets every element it uses,
/// so no state needs to carry over from the previous dialog. The icon and no-icon overloads of
/// equal length differ only in a leading Sprite versus string. A literal null as the first argument
/// therefore fails to compile as ambiguous, so cast it to pick one.
/// </summary>
public class ModalPanel : MonoBehaviour
{
    /// <summary>
    /// Dismiss hides only this object. The dialog child is never deactivated here, so it shows
    /// again whenever this object is reactivated.
    /// </summary>
    public GameObject modalPanelObject;             // Panel object that serves as a background to block off any interactions with GameObjects under the modal panel
    public GameObject modalDialogPanelGameObject;   // Modal dialog panel game object which contains an icon, heading, body, input field and two buttons

    // An icon with an image component
    public Image iconImage;

    // Heading with a text element for heading
    public Text headingText;

    // Body with a text element for main content
    public Text bodyText;

    // Primary input field (single-line)
    public InputField primaryInputField;
    public Text primaryInputFieldPlaceholderText;

    // Secondary input field (single-line)
    public InputField secondaryInputField;
    public Text secondaryInputFieldPlaceholderText;

    // Cancel button with a text element for button caption
    public Button cancelButton;
    public Text cancelButtonCaptionText;

    // Default button with a text element for button caption
    public Button defaultButton;
    public Text defaultButtonCaptionText;

    // Singleton instance
    static ModalPanel modalPanel;

    // Find the modal panel in the scene if none is cached and return
    // its singleton instance
    public static ModalPanel Instance()
    {
        // The implicit bool conversion on UnityEngine.Object treats a destroyed panel as null too,
        // so a stale cache after a scene change triggers a fresh search.
        if (!modalPanel)
        {
            // FindObjectOfType skips inactive objects, so the ModalPanel script must sit on an
            // active GameObject even while the dialog itself is hidden.
            modalPanel = FindObjectOfType(typeof(ModalPanel)) as ModalPanel;       
            if (!modalPanel)
            {
                // The call still returns null after logging, so callers must handle a null result.
                Debug.LogError("There needs to be one active ModalPanel script on a GameObject in your scene.");
            }
        }
        return modalPanel;
    }

    // Adjusts the panel size, to fit within the bounds of the screen
    void AdjustPanelSize()
    {
        RectTransform rt = modalDialogPanelGameObject.GetComponent<RectTransform>();
        // sizeDelta is in canvas units, while Screen.width and height are in pixels. Dividing by
        // the canvas scale factor puts both in the same units. For example, a 1920x1080 screen at
        // scale 1.5 gives bounds of 1280x720.
        float canvasScaleFactor = modalPanelObject.GetComponentInParent<Canvas>().scaleFactor;
        // This throws if the background panel has no Canvas among its parents.
        float panelMaxWidthBounds = Screen.width / canvasScaleFactor;
        float panelMaxHeightBounds = Screen.height / canvasScaleFactor;
        // sizeDelta matches the visible size only when the panel's anchors coincide. With
        // stretched anchors it is an offset, and the comparison below no longer measures the real
        // size.
        float panelActualWidth = rt.sizeDelta.x;
        float panelActualHeight = rt.sizeDelta.y;

        // Adjust height and width sizes to fit within the bounds of the screen
        if (panelActualWidth > panelMaxWidthBounds || panelActualHeight > panelMaxHeightBounds)
        {
            // Each side is clamped to its bound. A 1400x500 panel against 1280x720 bounds becomes
            // 1280x500. The size is never restored afterwards, so a later smaller dialog keeps it.
            rt.sizeDelta = new Vector2(Mathf.Min(panelActualWidth, panelMaxWidthBounds), Mathf.Min(panelActualHeight, panelMaxHeightBounds));
        }
    }

    // Display the modal panel with buttonPanel panel
    public void Display(Sprite icon, string heading, string body, 
                        string cancelButtonCaption, string defaultButtonCaption, 
                        UnityAction cancelButtonAction, UnityAction defaultButtonAction)
    {
        // The size is fitted before the panel is shown, so the first visible frame already uses
        // the clamped size.
        AdjustPanelSize();

        modalPanelObject.SetActive(true);

        iconImage.gameObject.SetActive(true);
        primaryInputField.gameObject.SetActive(false);
        secondaryInputField.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(true);
        defaultButton.gameObject.SetActive(true);

        // Destroy existing actions
        cancelButton.onClick.RemoveAllListeners();
        // Clearing first is needed because onClick keeps listeners across calls. Without it, every
        // earlier dialog's action would fire as well. Only listeners added from code are removed;
        // ones set in the Inspector stay.
        defaultButton.onClick.RemoveAllListeners();

        // Assign new actions
        cancelButton.onClick.AddListener(cancelButtonAction);
        defaultButton.onClick.AddListener(defaultButtonAction);

        // Set icon
        iconImage.sprite = icon;

        // Set heading text
        if (heading == string.Empty)
        {
            headingText.gameObject.SetActive(false);
        }
        else
        {
            headingText.gameObject.SetActive(true);
            headingText.text = heading;
        }

        // Set body text
        if (body == string.Empty)
        {
            bodyText.gameObject.SetActive(false);
        }
        else
        {
            bodyText.gameObject.SetActive(true);
            bodyText.text = body;
        }

        // Button captions
        if (cancelButtonCaption == string.Empty)
        {
            cancelButtonCaptionText.text = "Cancel";
        }
        else
        {
            cancelButtonCaptionText.text = cancelButtonCaption;
        }

        if (defaultButtonCaption == string.Empty)
        {
            defaultButtonCaptionText.text = "OK";
        }
        else
        {
            defaultButtonCaptionText.text = defaultButtonCaption;
        }
    }

    // Display the modal panel with buttonPanel panel (no icon)
    public void Display(string heading, string body,
                        string cancelButtonCaption, string defaultButtonCaption, 
                        UnityAction cancelButtonAction, UnityAction defaultButtonAction)
    {
        AdjustPanelSize();

        modalPanelObject.SetActive(true);

        iconImage.gameObject.SetActive(false);
        primaryInputField.gameObject.SetActive(false);
        secondaryInputField.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(true);
        defaultButton.gameObject.SetActive(true);

        // Destroy existing actions
        cancelButton.onClick.RemoveAllListeners();
        defaultButton.onClick.RemoveAllListeners();

        // Assign new actions
        cancelButton.onClick.AddListener(cancelButtonAction);
        defaultButton.onClick.AddListener(defaultButtonAction);

        // Set icon
        iconImage.sprite = null;

        // Set heading text
        if (heading == string.Empty)
        {
            headingText.gameObject.SetActive(false);
        }
        else
        {
            headingText.gameObject.SetActive(true);
            headingText.text = heading;
        }

        // Set body text
        if (body == string.Empty)
        {
            bodyText.gameObject.SetActive(false);
        }
        else
        {
            bodyText.gameObject.SetActive(true);
            bodyText.text = body;
        }

        // Button captions
        if (cancelButtonCaption == string.Empty)
        {
            cancelButtonCaptionText.text = "Cancel";
        }
        else
        {
            cancelButtonCaptionText.text = cancelButtonCaption;
        }

        if (defaultButtonCaption == string.Empty)
        {
            defaultButtonCaptionText.text = "OK";
        }
        else
        {
            defaultButtonCaptionText.text = defaultButtonCaption;
        }
    }

    // Overloaded Display function, this modal panel has buttonPanel OK button only and a button callback function, and with icon
    public void Display(Sprite icon, string heading, string body, string defaultButtonCaption, UnityAction defaultButtonAction)
    {
        AdjustPanelSize();

        modalPanelObject.SetActive(true);

        iconImage.gameObject.SetActive(true);
        primaryInputField.gameObject.SetActive(false);
        secondaryInputField.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        defaultButton.gameObject.SetActive(true);

        // Destroy existing actions
        cancelButton.onClick.RemoveAllListeners();
        // The cancel listeners are cleared even though the button is hidden. This keeps an action
        // from an earlier two-button dialog from lingering on it.
        defaultButton.onClick.RemoveAllListeners();

        // Assign new actions
        defaultButton.onClick.AddListener(defaultButtonAction);

        // Set icon
        iconImage.sprite = icon;

        // Set heading text
        if (heading == string.Empty)
        {
            headingText.gameObject.SetActive(false);
        }
        else
        {
            headingText.gameObject.SetActive(true);
            headingText.text = heading;
        }

        // Set body text
        if (body == string.Empty)
        {
            bodyText.gameObject.SetActive(false);
        }
        else
        {
            bodyText.gameObject.SetActive(true);
            bodyText.text = body;
        }

        // Button captions
        if (defaultButtonCaption == string.Empty)
        {
            defaultButtonCaptionText.text = "OK";
        }
        else
        {
            defaultButtonCaptionText.text = defaultButtonCaption;
        }
    }

    // Overloaded Display function, this modal panel has buttonPanel OK button only and a button callback function, and without icon
    public void Display(string heading, string body, string defaultButtonCaption, UnityAction defaultButtonAction)
    {
        AdjustPanelSize();

        modalPanelObject.SetActive(true);

        iconImage.gameObject.SetActive(false);
        primaryInputField.gameObject.SetActive(false);
        secondaryInputField.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        defaultButton.gameObject.SetActive(true);

        // Destroy existing actions
        cancelButton.onClick.RemoveAllListeners();
        defaultButton.onClick.RemoveAllListeners();

        // Assign new actions
        defaultButton.onClick.AddListener(defaultButtonAction);

        // Set icon
        iconImage.sprite = null;

        // Set heading text
        if (heading == string.Empty)
        {
            headingText.gameObject.SetActive(false);
        }
        else
        {
            headingText.gameObject.SetActive(true);
            headingText.text = heading;
        }

        // Set body text
        if (body == string.Empty)
        {
            bodyText.gameObject.SetActive(false);
        }
        else
        {
            bodyText.gameObject.SetActive(true);
            bodyText.text = body;
        }

        // Button captions
        if (defaultButtonCaption == string.Empty)
        {
            defaultButtonCaptionText.text = "OK";
        }
        else
        {
            defaultButtonCaptionText.text = defaultButtonCaption;
        }
    }

    // Overloaded Display function, this modal panel has a text input field
    // and buttonPanel panel with action buttons
    public void Display(Sprite icon, string heading, string body, string inputPlaceholder,
                        string cancelButtonCaption, string defaultButtonCaption,
                        UnityAction cancelButtonAction, UnityAction defaultButtonAction)
    {
        AdjustPanelSize();

        modalPanelObject.SetActive(true);

        iconImage.gameObject.SetActive(true);
        primaryInputField.gameObject.SetActive(true);
        secondaryInputField.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(true);
        defaultButton.gameObject.SetActive(true);

        // Destroy existing actions
        cancelButton.onClick.RemoveAllListeners();
        defaultButton.onClick.RemoveAllListeners();

        // Assign new actions
        cancelButton.onClick.AddListener(cancelButtonAction);
        defaultButton.onClick.AddListener(defaultButtonAction);

        // Set icon
        iconImage.sprite = icon;

        // Set heading text
        if (heading == string.Empty)
        {
            headingText.gameObject.SetActive(false);
        }
        else
        {
            headingText.gameObject.SetActive(true);
            headingText.text = heading;
        }

        // Set body text
        if (body == string.Empty)
        {
            bodyText.gameObject.SetActive(false);
        }
        else
        {
            bodyText.gameObject.SetActive(true);
            bodyText.text = body;
        }

        // No fallback is applied here, unlike the captions. An empty or null placeholder is shown
        // as given, and the field's typed text is left untouched.
        primaryInputFieldPlaceholderText.text = inputPlaceholder;

        // Button captions
        if (cancelButtonCaption == string.Empty)
        {
            cancelButtonCaptionText.text = "Cancel";
        }
        else
        {
            cancelButtonCaptionText.text = cancelButtonCaption;
        }

        if (defaultButtonCaption == string.Empty)
        {
            defaultButtonCaptionText.text = "OK";
        }
        else
        {
            defaultButtonCaptionText.text = defaultButtonCaption;
        }
    }

    // Overloaded Display function, this modal panel has a text input field
    // and buttonPanel panel with an OK button only, with icon
    public void Display(Sprite icon, string heading, string body, string inputPlaceholder,
                        string defaultButtonCaption, UnityAction defaultButtonAction)
    {
        AdjustPanelSize();

        modalPanelObject.SetActive(true);

        iconImage.gameObject.SetActive(true);
        primaryInputField.gameObject.SetActive(true);
        secondaryInputField.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        defaultButton.gameObject.SetActive(true);

        // Destroy existing actions
        cancelButton.onClick.RemoveAllListeners();
        defaultButton.onClick.RemoveAllListeners();

        // Assign new actions
        defaultButton.onClick.AddListener(defaultButtonAction);

        // Set icon
        iconImage.sprite = icon;

        // Set heading text
        if (heading == string.Empty)
        {
            headingText.gameObject.SetActive(false);
        }
        else
        {
            headingText.gameObject.SetActive(true);
            headingText.text = heading;
        }

        // Set body text
        if (body == string.Empty)
        {
            bodyText.gameObject.SetActive(false);
        }
        else
        {
            bodyText.gameObject.SetActive(true);
            bodyText.text = body;
        }

        primaryInputFieldPlaceholderText.text = inputPlaceholder;

        // Button captions
        if (defaultButtonCaption == string.Empty)
        {
            defaultButtonCaptionText.text = "OK";
        }
        else
        {
            defaultButtonCaptionText.text = defaultButtonCaption;
        }
    }

    // Overloaded Display function, this modal panel has a text input field
    // and buttonPanel panel with action buttons, without icon
    public void Display(string heading, string body, string inputPlaceholder,
                        string cancelButtonCaption, string defaultButtonCaption,
                        UnityAction cancelButtonAction, UnityAction defaultButtonAction)
    {
        AdjustPanelSize();

        modalPanelObject.SetActive(true);

        iconImage.gameObject.SetActive(false);
        primaryInputField.gameObject.SetActive(true);
        secondaryInputField.gameObject.SetActive(false);

        // These interactable flags are reset to true, so a false set elsewhere on these controls
        // does not carry into this dialog. The other overloads do not reset them.
        primaryInputField.interactable = true;

        cancelButton.gameObject.SetActive(true);
        cancelButton.interactable = true;

        defaultButton.gameObject.SetActive(true);
        defaultButton.interactable = true;

        // Destroy existing actions
        cancelButton.onClick.RemoveAllListeners();
        defaultButton.onClick.RemoveAllListeners();

        // Assign new actions
        cancelButton.onClick.AddListener(cancelButtonAction);
        defaultButton.onClick.AddListener(defaultButtonAction);

        // Set heading text
        if (heading == string.Empty)
        {
            headingText.gameObject.SetActive(false);
        }
        else
        {
            headingText.gameObject.SetActive(true);
            headingText.text = heading;
        }

        // Set body text
        if (body == string.Empty)
        {
            bodyText.gameObject.SetActive(false);
        }
        else
        {
            bodyText.gameObject.SetActive(true);
            bodyText.text = body;
        }

        primaryInputFieldPlaceholderText.text = inputPlaceholder;

        // Button captions
        if (cancelButtonCaption == string.Empty)
        {
            cancelButtonCaptionText.text = "Cancel";
        }
        else
        {
            cancelButtonCaptionText.text = cancelButtonCaption;
        }

        if (defaultButtonCaption == string.Empty)
        {
            defaultButtonCaptionText.text = "OK";
        }
        else
        {
            defaultButtonCaptionText.text = defaultButtonCaption;
        }
    }

    // Overloaded Display function, this modal panel has a text input field
    // and buttonPanel panel with an OK button only, without icon
    public void Display(string heading, string body, string inputPlaceholder,
                        string defaultButtonCaption, UnityAction defaultButtonAction)
    {
        AdjustPanelSize();

        modalPanelObject.SetActive(true);

        iconImage.gameObject.SetActive(false);
        primaryInputField.gameObject.SetActive(true);
        secondaryInputField.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        defaultButton.gameObject.SetActive(true);

        // Destroy existing actions
        cancelButton.onClick.RemoveAllListeners();
        defaultButton.onClick.RemoveAllListeners();

        // Assign new actions
        defaultButton.onClick.AddListener(defaultButtonAction);

        // Set heading text
        if (heading == string.Empty)
        {
            headingText.gameObject.SetActive(false);
        }
        else
        {
            headingText.gameObject.SetActive(true);
            headingText.text = heading;
        }

        // Set body text
        if (body == string.Empty)
        {
            bodyText.gameObject.SetActive(false);
        }
        else
        {
            bodyText.gameObject.SetActive(true);
            bodyText.text = body;
        }

        primaryInputFieldPlaceholderText.text = inputPlaceholder;

        // Button captions
        if (defaultButtonCaption == string.Empty)
        {
            defaultButtonCaptionText.text = "OK";
        }
        else
        {
            defaultButtonCaptionText.text = defaultButtonCaption;
        }
    }

    // Overloaded Display function, this modal panel has text input fields
    // and buttonPanel panel with action buttons, without icon
    public void Display(string heading, string body,
                        string primaryInputPlaceholder, string secondaryInputPlaceholder,
                        string cancelButtonCaption, string defaultButtonCaption,
                        UnityAction cancelButtonAction, UnityAction defaultButtonAction)
    {
        AdjustPanelSize();

        modalPanelObject.SetActive(true);

        iconImage.gameObject.SetActive(false);
        primaryInputField.gameObject.SetActive(true);
        secondaryInputField.gameObject.SetActive(true);

        // Both fields are forced interactable for the same reason as the buttons below.
        primaryInputField.interactable = true;
        secondaryInputField.interactable = true;

        cancelButton.gameObject.SetActive(true);
        cancelButton.interactable = true;

        defaultButton.gameObject.SetActive(true);
        defaultButton.interactable = true;

        // Destroy existing actions
        cancelButton.onClick.RemoveAllListeners();
        defaultButton.onClick.RemoveAllListeners();

        // Assign new actions
        cancelButton.onClick.AddListener(cancelButtonAction);
        defaultButton.onClick.AddListener(defaultButtonAction);

        // Set heading text
        if (heading == string.Empty)
        {
            headingText.gameObject.SetActive(false);
        }
        else
        {
            headingText.gameObject.SetActive(true);
            headingText.text = heading;
        }

        // Set body text
        if (body == string.Empty)
        {
            bodyText.gameObject.SetActive(false);
        }
        else
        {
            bodyText.gameObject.SetActive(true);
            bodyText.text = body;
        }

        primaryInputFieldPlaceholderText.text = primaryInputPlaceholder;
        // The secondary field appears only in this overload; every other one hides it.
        secondaryInputFieldPlaceholderText.text = secondaryInputPlaceholder;

        // Button captions
        if (cancelButtonCaption == string.Empty)
        {
            cancelButtonCaptionText.text = "Cancel";
        }
        else
        {
            cancelButtonCaptionText.text = cancelButtonCaption;
        }

        if (defaultButtonCaption == string.Empty)
        {
            defaultButtonCaptionText.text = "OK";
        }
        else
        {
            defaultButtonCaptionText.text = defaultButtonCaption;
        }
    }

    // Dismiss the modal panel
    public void Dismiss()
    {
        // Hiding the blocking background leaves the button listeners registered. The next Display
        // call replaces them.
        modalPanelObject.SetActive(false);
    }
}
