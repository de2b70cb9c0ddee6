using TMPro;
using UnityEngine;

namespace Default
{
    /// <summary>
    /// One conclusion choice of the task sheet, on a toggle. TaskPanel sets the checker, the text
    /// and whether it is the right one; turning the toggle on reports the choice to the checker.
    /// </summary>
    public class ConclusionUI : MonoBehaviour
    {
        public TaskChecker _taskChecker;
        public bool _isRight;
        [SerializeField] private TextMeshProUGUI _text;

        private string _conclusion;

        public void SetText(string text)
        {
            _conclusion = text;
            _text.text = text;
        }

        public void SetConclusion()
        {
            _taskChecker.SetActualConclusion(_isRight, _conclusion);
        }
    }
}
