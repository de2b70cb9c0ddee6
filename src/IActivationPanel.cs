/// <summary>
/// Contract with a single call whose flag chooses whether the activation panel is the active one.
/// </summary>
public interface IActivationPanel
{
    void SetActivePanel(bool isActivatePanel);
}
