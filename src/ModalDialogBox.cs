/*
 * Drives a single modal dialog. Show fills the title and description, chooses which of three
 * buttons appear and what they say, wires their click handlers, sets the icon graphics and the
 * background look, then fades the panel in. The icon state that Show records gates the
 * loading-text methods, so progress text only changes while a Loading dialog is up. Buttons close
 * the dialog through Hide, which fades the canvas group out and then deactivates it; ManualHide
 * does the same but can be awaited. Awake must run first, because it caches the text components
 * that every other method writes to.
 */
using System;
using System.Threading.Tasks;
using Demigiant.DOTween.Extensions;
using DG.Tweening;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ModalDialogBox : Singleton<ModalDialogBox>
{
  [Header("Boxes")]
  [SerializeField]
  private GameObject titleBox;
  [SerializeField]
  private GameObject descriptionBox;
  [SerializeField]
  private GameObject progressDescriptionBox;
  [SerializeField]
  private GameObject dynamicGraphicsBox;
  [SerializeField]
  private GameObject staticGraphicsBox;
  [Header("Buttons")]
  [SerializeField]
  private Button button1;
  [SerializeField]
  private Button button2;
  [SerializeField]
  private Button button3;
  [Header("CanvasGroup")]
  [SerializeField]
  private CanvasGroup canvasGroup;
  [Header("Background")]
  [SerializeField]
  private Image backgroundImage;
  [SerializeField]
  private Material material;
  private TextMeshProUGUI _titleTMP;
  private TextMeshProUGUI _descriptionTMP;
  private TextMeshProUGUI _progressDescriptionTMP;
  private Image _icon;
  
  /// <summary>
  /// Set on every Show call and read by both SetLoadingDescription overloads, which do nothing
  /// unless it is Loading.
  /// </summary>
  private ModalDialogBoxIcon _currentIconState;
  private ModalDialogBoxButtons _currentButtonsState;
  
  /// <summary>
  /// Writes the step text and the percentage (for example, 42 becomes "42 %"), and reveals both
  /// boxes if Show had hidden them.
  /// </summary>
  public async Task SetLoadingDescription(string txt, int val)
  {
    if(_currentIconState != ModalDialogBoxIcon.Loading) return;
    
    _descriptionTMP.text = txt;
    _progressDescriptionTMP.text = $"{val} %";
    
    if(!descriptionBox.activeSelf)
      descriptionBox.SetActive(true);
    
    if(!progressDescriptionBox.activeSelf)
      progressDescriptionBox.SetActive(true);

  }
  
  /// <summary>
  /// Same as the int overload, but the progress string is shown exactly as given, with no "%"
  /// appended.
  /// </summary>
  public void SetLoadingDescription(string txt, string val)
  {
    if(_currentIconState != ModalDialogBoxIcon.Loading) return;
    
    _descriptionTMP.text = txt;
    _progressDescriptionTMP.text = val;
    
    if(!descriptionBox.activeSelf)
      descriptionBox.SetActive(true);
    
    if(!progressDescriptionBox.activeSelf)
      progressDescriptionBox.SetActive(true);

  }
  
  /// <summary>
  /// GetComponentInChildren also checks the box object itself, so each box needs a text component
  /// on itself or below it.
  /// </summary>
  private void Awake()
  {
    _titleTMP = titleBox.GetComponentInChildren<TextMeshProUGUI>();
    _descriptionTMP = descriptionBox.GetComponentInChildren<TextMeshProUGUI>();
    _progressDescriptionTMP = progressDescriptionBox.GetComponentInChildren<TextMeshProUGUI>();
    _icon = staticGraphicsBox.GetComponentInChildren<Image>();
  }

  /// <summary>
  /// Only hides the buttons; their click listeners stay attached until the next Show replaces them.
  /// </summary>
  public void ManualDisableButtons()
  {
    button1.gameObject.SetActive(false);
    button2.gameObject.SetActive(false);
    button3.gameObject.SetActive(false);
  }

  public async Task Show(string title, string description, ModalDialogBoxIcon modalDialogBoxIcon = ModalDialogBoxIcon.None, ModalDialogBoxButtons modalDialogBoxButtons = ModalDialogBoxButtons.Close, Action action1 = null, Action action2 = null, bool closeOnAction = true, bool isBgBlur = true)
  {
    // Background
    if (isBgBlur)
    {
      backgroundImage.material = material;
      backgroundImage.color = Color.white;
    }
    else
    {
      backgroundImage.material = null;
      backgroundImage.color = Color.black;
    }
    
    // Finishes any running fade on the canvas group at once, so a Hide still in progress runs its
    // deactivation now instead of switching off the dialog that is about to open; the group is then
    // active again, so the buttons' texts below are found.
    canvasGroup.DOComplete();
    canvasGroup.gameObject.SetActive(true);

    // Icon state
    _currentIconState = modalDialogBoxIcon;

    // Buttons state
    _currentButtonsState = modalDialogBoxButtons;

    // Any button hidden here keeps its label and listeners but cannot be clicked. A value with no
    // case leaves the buttons as the previous Show set them.
    switch (modalDialogBoxButtons)
    {
      case ModalDialogBoxButtons.None:
        button1.gameObject.SetActive(false);
        button2.gameObject.SetActive(false);
        button3.gameObject.SetActive(false);
        break;
      case ModalDialogBoxButtons.OK:
        button1.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationSettings.GetLocalizedString(198);
        button1.gameObject.SetActive(true);
        button2.gameObject.SetActive(false);
        button3.gameObject.SetActive(false);
        break;
      case ModalDialogBoxButtons.OKCancel:
        button1.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationSettings.GetLocalizedString(198);
        button1.gameObject.SetActive(true);
        button2.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationSettings.GetLocalizedString(3);
        button2.gameObject.SetActive(true);
        button3.gameObject.SetActive(false);
        break;
      // Like RetryCancel below, this case shows no buttons at all.
      case ModalDialogBoxButtons.AbortRetryIgnore:
        button1.gameObject.SetActive(false);
        button2.gameObject.SetActive(false);
        button3.gameObject.SetActive(false);
        break;
      case ModalDialogBoxButtons.YesNoCancel:
        button1.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationSettings.GetLocalizedString(78);
        button1.gameObject.SetActive(true);
        button2.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationSettings.GetLocalizedString(79);
        button2.gameObject.SetActive(true);
        button3.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationSettings.GetLocalizedString(3);
        button3.gameObject.SetActive(true);
        break;
      case ModalDialogBoxButtons.YesNo:
        button1.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationSettings.GetLocalizedString(78);
        button1.gameObject.SetActive(true);
        button2.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationSettings.GetLocalizedString(79);
        button2.gameObject.SetActive(true);
        button3.gameObject.SetActive(false);
        break;
      case ModalDialogBoxButtons.RetryCancel:
        button1.gameObject.SetActive(false);
        button2.gameObject.SetActive(false);
        button3.gameObject.SetActive(false);
        break;
      // Only the third button appears, and it only ever hides the dialog.
      case ModalDialogBoxButtons.Close:
        button1.gameObject.SetActive(false);
        button2.gameObject.SetActive(false);
        button3.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationSettings.GetLocalizedString(6);
        button3.gameObject.SetActive(true);
        break;
      case ModalDialogBoxButtons.Cancel:
        button1.GetComponentInChildren<TextMeshProUGUI>().text = LocalizationSettings.GetLocalizedString(3);
        button1.gameObject.SetActive(true);
        button2.gameObject.SetActive(false);
        button3.gameObject.SetActive(false);
        break;
    }

    // Old listeners are cleared on each Show, so handlers from earlier dialogs never pile up. The
    // caller's action is added before Hide, so it runs first when both are attached.
    button1.onClick.RemoveAllListeners();
    if (action1 != null)
      button1.onClick.AddListener(delegate
      {
        action1();
      });
    // With closeOnAction false and no action, the button shows but does nothing when clicked.
    if (closeOnAction)
      button1.onClick.AddListener(Hide);
    
    button2.onClick.RemoveAllListeners();
    if (action2 != null)
      button2.onClick.AddListener(delegate
      {
        action2();
      });
    
    if (closeOnAction)
      button2.onClick.AddListener(Hide);
    
    // The third button never runs a caller action; it always just closes the dialog.
    button3.onClick.RemoveAllListeners();
    button3.onClick.AddListener(Hide);

    // Graphics
    switch (modalDialogBoxIcon)
    {
      case ModalDialogBoxIcon.None:
        dynamicGraphicsBox.SetActive(false);
        staticGraphicsBox.SetActive(false);
        break;
      case ModalDialogBoxIcon.Loading:
        dynamicGraphicsBox.SetActive(true);
        staticGraphicsBox.SetActive(false);
        break;
      case ModalDialogBoxIcon.Clean:
        dynamicGraphicsBox.SetActive(false);
        staticGraphicsBox.SetActive(true);
        break;
      case ModalDialogBoxIcon.Progress:
        dynamicGraphicsBox.SetActive(false);
        staticGraphicsBox.SetActive(false);
        break;
    }

    // Description handling
    _titleTMP.text = title;
    // Only the empty string hides the box; a null title still leaves it visible.
    titleBox.SetActive(title != "");
    _descriptionTMP.text = description;
    descriptionBox.SetActive(description != "");
    // The progress box stays hidden until SetLoadingDescription reveals it.
    progressDescriptionBox.SetActive(false);
    
    await Show();
  }
  
  private async Task Show()
  {
    // Moves the panel to the end of its parent's children so it draws above its siblings, then
    // activates it so the fade is visible.
    canvasGroup.transform.SetAsLastSibling();
    canvasGroup.gameObject.SetActive(true);
    await canvasGroup.DOFade(1f, 0.25f).SetAutoKill(true);
  }

  /// <summary>
  /// Has no parameters and returns nothing, so it can be added straight to a button's onClick. The
  /// object is only deactivated once the 0.25 s fade completes.
  /// </summary>
  private void Hide()
  {
    canvasGroup.DOFade(0f, 0.25f).SetAutoKill(true).OnComplete(delegate
    {
      canvasGroup.gameObject.SetActive(false);
    });
  }
  
  public async Task ManualHide()
  {
    await canvasGroup.DOFade(0f, 0.25f).SetAutoKill(true).OnComplete(delegate
    {
      canvasGroup.gameObject.SetActive(false);
    });
  }
}
