using TMPro;
using UnityEngine;

namespace Default
{
    /// <summary>
    /// One row of the results panel: the given answer with a right or wrong mark and, when wrong
    /// or missing, the right answer below it.
    /// </summary>
    public class ResultUI : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _txtActual;
        [SerializeField] private TextMeshProUGUI _txtRight;
        [SerializeField] private GameObject _markRight;
        [SerializeField] private GameObject _markWrong;

        /// <summary>
        /// A right answer: only the answer is shown, with the right mark.
        /// </summary>
        public void SetResult(string actual)
        {
            _txtActual.text = actual ?? "";
            _txtRight.text = "";
            _txtRight.gameObject.SetActive(false);
            _markRight.SetActive(true);
            _markWrong.SetActive(false);
        }

        /// <summary>
        /// A wrong answer, or none when actual is null: the answer (empty if none) with the wrong
        /// mark, and the right answer.
        /// </summary>
        public void SetResult(string actual, string right)
        {
            _txtActual.text = actual ?? "";
            _txtRight.gameObject.SetActive(true);
            _txtRight.text = right ?? "";
            _markRight.SetActive(false);
            _markWrong.SetActive(true);
        }
    }
}
