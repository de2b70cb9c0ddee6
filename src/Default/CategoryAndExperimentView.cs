/*
 * Builds the category and experiment selection screen from the loaded CategoryData and
 * ExperimentData lists, and reports the user's picks as events. Init creates one toggle per
 * category and, for each category, a hidden container that receives that category's experiment
 * toggles; SelectGroupExperiment then shows one container at a time. Category picks surface as
 * CategoryElementClicked with the category id, and experiment picks as ExperimentElementClicked
 * with the id, or -1 when a selection is cleared. In demo mode only the ids in the two demo arrays
 * stay usable. The apply and aim-text settings expose a start control and a text setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Default.Data;
using TMPro;
using UI.Elements;
using Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Category = Default.Category;

namespace Default
{
    public class CategoryAndExperimentView : View
    {
        [FormerlySerializedAs("PhysicsCategory")]
        public CategorySettings category;

        [FormerlySerializedAs("Experiment")]
        public ExperimentSettings experiment;

        [FormerlySerializedAs("Apply")]
        public ApplySettings apply;
        
        [FormerlySerializedAs("AimText")]
        public AimTextSettings aimText;

        /// <summary>
        /// CategoryData and ExperimentData must be loaded before this runs; with empty lists
        /// nothing is created. A second call instantiates every element again.
        /// </summary>
        public void Init()
        {
            category.Init();
            experiment.Init();
        }

        [Serializable]
        public class CategorySettings
        {
            [FormerlySerializedAs("_prefPhysicsCategoryElmnt")] [SerializeField]
            private GameObject categoryElement;

            [FormerlySerializedAs("_physicsCategoryContainer")] [SerializeField]
            private GameObject categoryContainer;

            public event Action<int> CategoryElementClicked;

            public void Init()
            {
                InitCategoryElements();
            }

            private void InitCategoryElements()
            {
                foreach (var category in CategoryData.Categories)
                {
                    // All category toggles share the container's ToggleGroup, so at most one
                    // category is on at a time.
                    var elmnt = Instantiate(categoryElement, categoryContainer.transform, false)
                        .GetComponent<CategoryElement>();
                    elmnt.SetId(category.id);
                    elmnt.SetText(category.name[0]);
                    elmnt.SetToggleGroup(categoryContainer.GetComponent<ToggleGroup>());
                    elmnt.Init();
                    elmnt.OnClick += OnCategoryElementClicked;

                    // A category missing from the demo list is greyed out but keeps its OnClick
                    // subscription, unlike experiments, which get no handler.
                    if (AppData.IsDemo)
                    {
                        if (!_availableInDemoCategory.Contains(category.id))
                            elmnt.Deactivate();
                    }
                }
            }
            
            private int[] _availableInDemoCategory = {1, 2, 4, 5, 6};

            /// <summary>
            /// Only the switch-on call is forwarded, so the off callback of the previously selected
            /// category raises nothing.
            /// </summary>
            private void OnCategoryElementClicked(int id, bool value)
            {
                if (value) CategoryElementClicked?.Invoke(id);
            }
        }

        [Serializable]
        public class ExperimentSettings
        {
            [FormerlySerializedAs("_prefExperimentElmnt")] public GameObject experimentElement;

            /// <summary>
            /// Maps each instantiated experiment GameObject to its difficulty level;
            /// InitExperimentPanel fills it.
            /// </summary>
            public Dictionary<GameObject, int> Elements { get; private set; } = new();

            [FormerlySerializedAs("_prefExperimentContainer")] [SerializeField]
            private GameObject experimentContainerPrefab;

            [FormerlySerializedAs("_experimentContainer")] [SerializeField]
            private Transform experimentContainerRoot;

            /// <summary>
            /// Both ids use -1 for nothing selected; Init sets them after the panel is built.
            /// </summary>
            private int _currentGroupExperimentId;
            private int _currentExperimentElementId;
            private int[] _availableInDemoExperiment = {3, 11, 15, 19, 33};
            private Dictionary<int, ExperimentElementContainer> _experimentElementContainers;

            public event Action<int> ExperimentElementClicked;

            public void Init()
            {
                InitExperimentContainers();
                InitExperimentPanel();

                _currentGroupExperimentId = -1;
                _currentExperimentElementId = -1;
            }

            /// <summary>
            /// Makes one inactive container per category, keyed by category id. It has to run
            /// before InitExperimentPanel, which parents experiments into these containers. A
            /// duplicate category id makes Add throw.
            /// </summary>
            private void InitExperimentContainers()
            {
                _experimentElementContainers = new Dictionary<int, ExperimentElementContainer>();

                foreach (var category in CategoryData.Categories)
                {
                    Transform newContainer = GetExperimentContainer();
                    newContainer.gameObject.SetActive(false);
                    _experimentElementContainers.Add(category.id,
                        newContainer.gameObject.GetComponent<ExperimentElementContainer>());
                }
            }

            private Transform GetExperimentContainer()
            {
                return Instantiate(experimentContainerPrefab, experimentContainerRoot, false).transform;
            }

            private void InitExperimentPanel()
            {
                foreach (var experiment in ExperimentData.Experiments)
                {
                    // The experiment's PhysicsCategoryId must be a key created by
                    // InitExperimentContainers, otherwise the indexer throws KeyNotFoundException.
                    var elmnt = Instantiate(experimentElement,
                        _experimentElementContainers[experiment.PhysicsCategoryId].transform, false);
                    
                    Elements.Add(elmnt, experiment.DifficultyLevel);

                    var experimentController = elmnt.GetComponent<ExperimentElement>();
                    _experimentElementContainers[experiment.PhysicsCategoryId].experimentElements.Add(
                        experimentController);

                    experimentController.SetId(experiment.Id);
                    experimentController.SetText(experiment.Name[0]);
                    experimentController.SetDifficultyLevelText(experiment.DifficultyLevel.ToString());
                    // Every experiment toggle, whatever its category, joins the one ToggleGroup on
                    // the container root, so selecting an experiment in one category clears one
                    // chosen in another.
                    experimentController.SetToggleGroup(experimentContainerRoot.GetComponent<ToggleGroup>());
                    experimentController.Init();

                    // Experiments missing from the demo list are made non-interactable and get no
                    // click handler, so they never change the selected id.
                    if (AppData.IsDemo)
                    {
                        if (!_availableInDemoExperiment.Contains(experiment.Id))
                        {
                            experimentController.Deactivate();
                        }
                        else
                        {
                            experimentController.OnClick += SelectExperimentElmnt;
                        }
                    }
                    else
                    {
                        experimentController.OnClick += SelectExperimentElmnt;
                    }
                }
            }

            /// <summary>
            /// Hides the previously shown container and calls SetTogglesOff on it before showing
            /// the requested one; the first call skips this because the current id starts at -1. An
            /// id that has no container makes the lookup throw KeyNotFoundException.
            /// </summary>
            public void SelectGroupExperiment(int physicsCategory)
            {
                if (_currentGroupExperimentId != -1)
                {
                    _experimentElementContainers[_currentGroupExperimentId].gameObject.SetActive(false);
                    _experimentElementContainers[_currentGroupExperimentId].SetTogglesOff();
                }

                _experimentElementContainers[physicsCategory].gameObject.SetActive(true);
                _currentGroupExperimentId = physicsCategory;
            }

            /// <summary>
            /// Stores the id on switch-on and -1 on switch-off, then raises
            /// ExperimentElementClicked with the stored value, so listeners get -1 when a selection
            /// is cleared.
            /// </summary>
            private void SelectExperimentElmnt(int elmntId, bool value)
            {
                if (value)
                {
                    _currentExperimentElementId = elmntId;
                }
                else
                {
                    _currentExperimentElementId = -1;
                }

                ExperimentElementClicked?.Invoke(_currentExperimentElementId);
            }

            /// <summary>
            /// True once some experiment toggle has been switched on and not switched off since.
            /// </summary>
            public bool IsSelectExperiment()
            {
                return _currentExperimentElementId != -1;
            }
        }

        [Serializable]
        public class BackSettings
        {
            [SerializeField] private ExperimentControlElmnt _backToMenuElmnt;

            public ExperimentControlElmnt BackToMenuElmnt => _backToMenuElmnt;
        }

        [Serializable]
        public class ApplySettings
        {
            [SerializeField] private ExperimentControlElmnt _startExperimentElmnt;

            public ExperimentControlElmnt StartExperimentElmnt => _startExperimentElmnt;
        }
        
        [Serializable]
        public class AimTextSettings
        {
            [SerializeField]
            private TextMeshProUGUI m_TextAimExperiment;

            public void SetTextAimExperiment(string text)
            {
                m_TextAimExperiment.text = text;
            }
        }
    }
}
