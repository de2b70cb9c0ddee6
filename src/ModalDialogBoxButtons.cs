/// <summary>
/// Button sets and icons that a modal dialog box can show.
/// </summary>
public enum ModalDialogBoxButtons
{
    None,
    OK,
    OKCancel,
    AbortRetryIgnore,
    YesNoCancel,
    YesNo,
    RetryCancel,
    Close,
    Cancel
}

public enum ModalDialogBoxIcon
{
    None,
    Loading,
    Clean,
    Progress
}
