/*
 * Switches between full-screen views and, separately, between sub-views by fading the current one
 * out, deactivating it, then activating and fading in the new one. Each layer keeps two
 * references: the requested target, which updates right away, and the shown view, which updates
 * only when the fade-out finishes. A full switch takes two back-to-back 0.15 s fades.
 */
using DG.Tweening;
using Default;
using UI.Views;
using UnityEngine;
using Sequence = DG.Tweening.Sequence;

public class ViewManager : Singleton<ViewManager>
{
    [Header("Views")]
    public WelcomeView welcomeView;
    public MainMenuView mainMenuView;
    public LabView labView;
    public SettingsView settingsView;
    public TransitionView transitionScreen;

    [Header("Adjustments")]
    public View initiallyView;

    [Header("References")]
    public Camera camera;
    
    private View _currentView;
    /// <summary>
    /// The requested target. It is compared on entry so that asking again for the same view, even
    /// during a fade, is ignored.
    /// </summary>
    private View _realCurrentView;
    private View _currentSubView;
    private View _realCurrentSubView;
    
    private const float FADE_DURATION = 0.15f;
    
    public void OnEnable()
    {
        // Without an initial view, nothing is shown until something calls SwitchView.
        if (initiallyView == null)
            return;

        transitionScreen.Hide();
        SwitchView(initiallyView);
    }

    public void SwitchView(View newUIView)
    {
        if (_realCurrentView == newUIView) return;
        _realCurrentView = newUIView;
        
        // The outgoing view ends at alpha 0, so if it is chosen again later it fades in from zero.
        if (_currentView != null)
            _currentView.canvasGroup.DOFade(0f, FADE_DURATION).OnComplete(delegate
            {
                _currentView.gameObject.SetActive(false);

                newUIView.gameObject.SetActive(true);
                newUIView.canvasGroup.DOFade(1f, FADE_DURATION);

                _currentView = newUIView;
            });
        else
        {
            newUIView.gameObject.SetActive(true);
            newUIView.canvasGroup.DOFade(1f, FADE_DURATION);

            _currentView = newUIView;
        }
    }
    
    /// <summary>
    /// Follows the same two-reference pattern as SwitchView, but tracks sub-views separately, so it
    /// never touches the main view.
    /// </summary>
    public void SwitchSubView(View newSubUIView)
    {
        if (_realCurrentSubView == newSubUIView) return;
        _realCurrentSubView = newSubUIView;
        
        if (_currentSubView != null)
            _currentSubView.canvasGroup.DOFade(0f, FADE_DURATION).OnComplete(delegate
            {
                _currentSubView.gameObject.SetActive(false);

                newSubUIView.gameObject.SetActive(true);
                newSubUIView.canvasGroup.DOFade(1f, FADE_DURATION);

                _currentSubView = newSubUIView;
            });
        else
        {
            newSubUIView.gameObject.SetActive(true);
            newSubUIView.canvasGroup.DOFade(1f, FADE_DURATION);

            _currentSubView = newSubUIView;
        }
    }
}
