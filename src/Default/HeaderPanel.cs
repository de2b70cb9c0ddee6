/*
 * Shows the experiment name and keeps its id in a static field, which any code can read without a
 * reference to the panel.
 */
using TMPro;
using UnityEngine;

namespace Default
{
    public class HeaderPanel : View
    {
        [SerializeField] private TextMeshProUGUI experimentName;
        public static int ExperimentId;

        public void Constructor(string nameExperiment, int id)
        {
            experimentName.text = nameExperiment;
            ExperimentId = id;
        }
    }
}
