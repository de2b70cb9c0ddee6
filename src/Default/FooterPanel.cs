/*
 * Footer bar whose references live in the serializable Settings group, so they are set in the
 * inspector as one block. Start calls Settings.Constructor, which turns clicks on the main-view,
 * board-view and check-experiment buttons into the matching events on Settings; listeners
 * subscribe to SettingsPanel's events. SetActivePanel shows or hides the footer root.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class FooterPanel : MonoBehaviour
    {
        [SerializeField] public Settings SettingsPanel;

        public void Start()
        {
            SettingsPanel.Constructor();
        }
        
        public void SetActivePanel(bool value)
        {
            SettingsPanel.root.SetActive(value);
        }

        [Serializable]
        public class Settings
        {
            public GameObject root;
            public ElmntSimulation elmntSimulation;
            public Button btnMainView;
            public Button btnBoardView;
            public Button btnCheckExperiment;

            public event Action OnCheckExperiment;
            public event Action OnMainView;
            public event Action OnBoardView;

            public void Constructor()
            {
                btnMainView.onClick.AddListener(() => { OnMainView?.Invoke(); });
                btnBoardView.onClick.AddListener(() => { OnBoardView?.Invoke(); });
                btnCheckExperiment.onClick.AddListener(() => { OnCheckExperiment?.Invoke(); });
            }
        }
    }
}
