/*
 * Fills a task panel's scroll content from a list of tagged lines, then sets up answer checking
 * and the slide-in panel. Constructor turns each line into a formula, table, image or text
 * element, hands this experiment's variables to the TaskChecker, and adds shuffled conclusion
 * toggles. It then initializes ManageSettings, which must be ready before the show/hide button or
 * the Tab key is used. ManageSettings holds the open or closed state and slides the root between x
 * = 0 and x = its width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using DG.Tweening;
using ExpressionCells;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class TaskPanel : View
    {
        [SerializeField] public ManageSettings _settings;
        [SerializeField] private TMPro.TextMeshProUGUI _prefTextTask;
        [SerializeField] private Image _prefImage;
        [SerializeField] private GameObject _conclusionUI;
        [SerializeField] private TaskChecker _taskChecker;

        /// <summary>
        /// Tags are matched only by a line's leading characters.
        /// </summary>
        private string _tagTable = "t";
        private string _tagFormula = "f";
        private string _tagImage = "i";
        private ExpressionCells.TableManager _tableManager;

        /// <summary>
        /// Tab only closes the panel; when the panel is already closed nothing happens.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                HidePanel();
            }
        }

        /// <summary>
        /// A null task list leaves the panel empty and also skips variables, conclusions and
        /// settings setup, so the show/hide button stays unwired. Lines are handled in order, and
        /// their elements are appended to the scroll content in that order.
        /// </summary>
        public void Constructor(int experimentId, List<string> task, TaskFormula[] taskFormula,
            TaskConclusion[] taskConclusion, TaskVariable[] taskVariable)
        {
            if (task == null)
            {
                return;
            }

            char[] charSeparators = new char[] { '\n' };

            for (int i = 0; i < task.Count; i++)
            {
                // Checked in the order formula, table, image, so a line starting with 'f' never
                // reaches the other branches; a line starting with none of them is plain text.
                if (task[i].StartsWith(_tagFormula))
                {
                    // Trim strips 'f', '[' and ']' from both ends, so "f[12]" yields "12"; First
                    // throws InvalidOperationException if no formula has that id.
                    string id = task[i].Trim("f[]".ToCharArray());

                    TaskFormula formula = taskFormula.First(x => x.Id == id);
                
                    if (formula != null)
                    {
                        GameObject texGameObject = new GameObject("TEXDraw");
                        TEXDraw texDraw = texGameObject.AddComponent<TEXDraw>();
                        texDraw.size = 28;

                        ContentSizeFitter contentSizeFitter = texGameObject.AddComponent<ContentSizeFitter>();
                        contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                        contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

                        texDraw.text = formula.Expression;

                        texGameObject.transform.SetParent(_settings.scrollRect.content, false);
                        texDraw.SetAllDirty();
                    }
                }
                else if (task[i].StartsWith(_tagTable))
                {
                    // Drops the tag, strips brackets and turns underscores into hyphens: "t[a_b]"
                    // becomes "a-b", which is passed to TableManager.Init.
                    string s = task[i].Substring(_tagTable.Length).Trim("[]".ToCharArray()).Replace("_", "-");
                    // The same TableManager component is reused for every table line. OnDestroy
                    // shuts it down.
                    _tableManager = GetComponent<TableManager>();
                    _tableManager.Init(s, _settings.scrollRect.content);
                    
                }
                else if (task[i].StartsWith(_tagImage))
                {
                    string path = task[i].Trim("i[]".ToCharArray());
                    // The sprite is set on the prefab itself before copying, so each instance
                    // keeps the sprite loaded for its own line; "i[3]" loads the Resources path
                    // UI/Images/img_3.
                    _prefImage.sprite = Resources.Load<Sprite>("UI/Images/img_" + path);

                    GameObject imageObject = Instantiate(_prefImage).gameObject;
                    imageObject.transform.SetParent(_settings.scrollRect.content, false);
                }
                else
                {
                    // Trailing newlines are removed, and the trimmed string is written back into
                    // the caller's list.
                    task[i] = task[i].TrimEnd(charSeparators);
                    TMPro.TextMeshProUGUI text = Instantiate(_prefTextTask);
                    text.transform.SetParent(_settings.scrollRect.content, false);
                    text.text = task[i];
                }
            }

            InitVariablesForChecking(experimentId, taskVariable);
            InitConclusion(experimentId, taskConclusion);
            InitSettingsPanel();
        }

        void OnDestroy()
        {
            if (_tableManager != null)
            {
                _tableManager.Shutdown();
            }
        }

        /// <summary>
        /// Only variables whose experimentId matches are passed to the checker; the others are
        /// ignored.
        /// </summary>
        private void InitVariablesForChecking(int experimentId, TaskVariable[] taskVariable)
        {
            foreach (var variable in taskVariable)
            {
                if (variable.experimentId == experimentId)
                {
                    _taskChecker.AddVariable(variable);
                }
            }
        }

        private void InitConclusion(int experimentId, TaskConclusion[] taskConclusion)
        {
            // Only the first conclusion for this experiment is used; if there is none, no answer
            // toggles are made.
            TaskConclusion taskConclusionByExperimentId = taskConclusion.FirstOrDefault(x => x.experimentId == experimentId);
            
            if (taskConclusionByExperimentId == null)
            {
                return;
            }
            
            // The toggles share a group on this object with switch-off disabled, so once one
            // answer is chosen exactly one stays selected.
            ToggleGroup toggleGroup = gameObject.GetComponent<ToggleGroup>();
            if(toggleGroup == null)
            {
                toggleGroup = gameObject.AddComponent<ToggleGroup>();
            }
            toggleGroup.allowSwitchOff = false;

            List<Transform> conclusionTransforms = new();
            
            // Counting down builds the correct answer (name[0]) first and adds name[1] and name[2]
            // only when the list is long enough. With two names, i = 3 and 2 make toggles and i =
            // 1 is skipped.
            for (int i = 3; i > 0; i--)
            {
                if (i == 2 && taskConclusionByExperimentId.name.Count <= 1)
                    continue;
                
                if (i == 1 && taskConclusionByExperimentId.name.Count <= 2)
                    continue;

                GameObject conclusionUI = Instantiate(_conclusionUI);
                conclusionTransforms.Add(conclusionUI.transform);

                Toggle toggle = conclusionUI.GetComponent<Toggle>();
                ConclusionUI taskConclusionUI = conclusionUI.GetComponent<ConclusionUI>();
                taskConclusionUI._taskChecker = _taskChecker;

                toggle.group = toggleGroup;
                // Switching a toggle on calls SetConclusion on its ConclusionUI; switch-off calls
                // are ignored.
                toggle.onValueChanged.AddListener((on) =>
                {
                    if (on)
                    {
                        taskConclusionUI.SetConclusion();
                    }
                });
                
                switch (i)
                {
                    case 3:
                        // Texts are read once in the locale selected at this moment; the correct
                        // one is also registered with the checker as the right conclusion.
                        taskConclusionUI.SetText(taskConclusionByExperimentId.name[0]
                            [LocalizationSettings.SelectedLocale.Identifier.Code]);
                        taskConclusionUI._isRight = true;
                        _taskChecker.SetRightConclusion(taskConclusionByExperimentId.name[0]
                            [LocalizationSettings.SelectedLocale.Identifier.Code]);
                        break;
                    case 2:
                        taskConclusionUI.SetText(taskConclusionByExperimentId.name[1]
                            [LocalizationSettings.SelectedLocale.Identifier.Code]);
                        break;
                    case 1:
                        taskConclusionUI.SetText(taskConclusionByExperimentId.name[2]
                            [LocalizationSettings.SelectedLocale.Identifier.Code]);
                        break;
                }
            }

            // Shuffles the display order: each pass picks a random index below the remaining
            // count, for example 0, 1 or 2 of three, appends that item to the content and removes
            // it from the list.
            while (conclusionTransforms.Count != 0)
            {
                var i = UnityEngine.Random.Range(0, conclusionTransforms.Count);
                conclusionTransforms[i].SetParent(_settings.scrollRect.content, false);
                conclusionTransforms.RemoveAt(i);
            }
        }

        private void InitSettingsPanel()
        {
            _settings.Constructor();
            _settings.btnShowHide.onClick.AddListener(ShowHidePanel);
        }

        /// <summary>
        /// Stopping coroutines first ends any pending paused-mode toggle. DOTween tweens run on
        /// scaled time by default, so with timeScale at zero the coroutine moves the panel
        /// instantly instead.
        /// </summary>
        private void ShowHidePanel()
        {
            StopAllCoroutines();
            if (Time.timeScale > 0.0001f)
            {
                _settings.ShowHidePanel();
            }
            else
            {
                StartCoroutine(_settings.CorShowHidePanelOnPause());
            }
        }
        
        private void HidePanel()
        {
            if (!_settings.statePanel) return;

            ShowHidePanel();
        }

        [Serializable]
        public class ManageSettings
        {
            public GameObject root;
            public ScrollRect scrollRect;
            public Button btnShowHide;
            public Image imgShowHide;
            public bool statePanel;
            private const float DampTime = 0.8f;

            private RectTransform rootTransform;
            private float maxPos;

            /// <summary>
            /// Must run before either toggle method: it caches the root RectTransform and uses its
            /// width as the open x position.
            /// </summary>
            public void Constructor()
            {
                rootTransform = root.transform as RectTransform;
                maxPos = rootTransform.rect.width;
            }

            /// <summary>
            /// Flips statePanel. Then, over DampTime seconds, it rotates the icon to 180 degrees on
            /// y when opening or 0 when closing, and eases the root's x to maxPos or 0 while
            /// keeping y.
            /// </summary>
            public void ShowHidePanel()
            {
                statePanel = !statePanel;
                float pos = statePanel ? maxPos : 0;
                if (statePanel)
                {
                    Vector3 targetEulerAngles = imgShowHide.transform.localEulerAngles;
                    imgShowHide.transform.DOLocalRotate(new Vector3(targetEulerAngles.x, 180, targetEulerAngles.z), DampTime);
                }
                else
                {
                    Vector3 targetEulerAngles = imgShowHide.transform.localEulerAngles;
                    imgShowHide.transform.DOLocalRotate(new Vector3(targetEulerAngles.x, 0, targetEulerAngles.z), DampTime);
                }
                rootTransform.DOAnchorPos(new Vector2(pos, rootTransform.anchoredPosition.y), DampTime).SetEase(Ease.OutQuart);
            }

            /// <summary>
            /// Applies the same state change immediately, without tweens, then waits one frame.
            /// </summary>
            public IEnumerator CorShowHidePanelOnPause()
            {
                statePanel = !statePanel;
                Vector2 anchoredPosition = rootTransform.anchoredPosition;
                float pos = statePanel ? maxPos : 0;
                Transform trans = imgShowHide.transform;
                Vector3 targetEulerAngles = trans.localEulerAngles;
                targetEulerAngles = statePanel
                    ? new Vector3(targetEulerAngles.x, 180, targetEulerAngles.z)
                    : new Vector3(targetEulerAngles.x, 0, targetEulerAngles.z);
                trans.localEulerAngles = targetEulerAngles;
                anchoredPosition = new Vector2(pos, anchoredPosition.y);
                rootTransform.anchoredPosition = anchoredPosition;
                yield return null;
            }
        }
    }
}
