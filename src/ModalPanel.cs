/*
 * Choice opens the panel, fills its texts and icon and replaces both buttons' listeners; Instance
 * gives other scripts the copy that last ran Awake.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scene's one yes/no dialog. Yes runs the given action and closes the panel; no only closes it.
/// </summary>
public class ModalPanel : MonoBehaviour
{
    public TextMeshProUGUI question;
    public TextMeshProUGUI title;
    public TextMeshProUGUI yesText;
    public TextMeshProUGUI noText;
    public Image iconImage;
    public Button yesButton;
    public Button noButton;
    public GameObject modalPanelObject;

    static ModalPanel modalPanel;

    void Awake()
    {
        // Until a ModalPanel wakes, Instance returns null.
        modalPanel = this;
    }

    public static ModalPanel Instance()
    {
        return modalPanel;
    }

    public void Choice(string question, string yes, string no, string title, Sprite icon, UnityAction yesEvent)
    {
        modalPanelObject.SetActive(true);

        // Clearing first keeps an earlier question's action from running again on this answer.
        yesButton.onClick.RemoveAllListeners();
        // The action is added before ClosePanel, so it runs while the panel is still open.
        yesButton.onClick.AddListener(yesEvent);
        yesButton.onClick.AddListener(ClosePanel);
        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(ClosePanel);

        this.question.text = question;
        this.title.text = title;
        yesText.text = yes;
        noText.text = no;
        iconImage.sprite = icon;
    }

    void ClosePanel()
    {
        modalPanelObject.SetActive(false);
    }
}
