/*
 * Starts activation through the ActivationController singleton when the continue button is
 * pressed.
 */
using Core.Activation;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class LanguageSetupView : View
    {
        [SerializeField] private Button continueButton;

        private void Start()
        {
            continueButton.onClick.AddListener(Continue);
        }

        private void Continue()
        {
            Singleton<ActivationController>.Instance.Init();
        }
    }
}
