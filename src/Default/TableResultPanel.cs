/*
 * The results table view. Show clears the rows under the container and then raises OnClick.
 * AddResultUI and AddTextCategory add rows and category headings, and the next button opens the
 * submit panel. SetResultPercentage shows the score out of 100 and copies the same text to the
 * shared result data.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class TableResultPanel : View
    {
        [SerializeField] private Transform _resultContainer;
        [SerializeField] private GameObject _prefabResultUI;
        [SerializeField] private Button nextButton;
        public TextMeshProUGUI _textCategory;

        public TextMeshProUGUI _resultPercentage;

        [SerializeField] private SubmitResultPanel submitResultsPanel;

        public event Action OnClick;

        private void Awake()
        {
            // Existing listeners are removed first, so the button only opens the submit panel.
            nextButton.onClick.RemoveAllListeners();
            nextButton.onClick.AddListener(() =>
            {
                submitResultsPanel.Show();
            });
        }

        public override void Show()
        {
            base.Show();
            // Destroy takes effect at the end of the frame, so rows added by OnClick listeners sit
            // beside the old ones until then.
            foreach (Transform row in _resultContainer) Destroy(row.gameObject);
            OnClick?.Invoke();
        }

        public ResultUI AddResultUI()
        {
            return GameObject.Instantiate(_prefabResultUI, _resultContainer, false).GetComponent<ResultUI>();
        }

        public TextMeshProUGUI AddTextCategory()
        {
            return GameObject.Instantiate(_textCategory, _resultContainer, false).GetComponent<TextMeshProUGUI>();
        }


        public void SetResultPercentage(int percent)
        {
            // For 85 the text reads "85 / 100".
            _resultPercentage.text = percent.ToString() + " / 100";
            global::Data.ResultData.percentage = percent.ToString() + " / 100";
        }
    }
}
