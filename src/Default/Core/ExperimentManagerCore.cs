/*
 * Holds the experiment the user selected in a static property, which other code, such as the lab
 * scene loader, reads later.
 */
using Default.Data;
using System.Linq;
using UnityEngine;

namespace Default.Core
{
    public class ExperimentManagerCore
    {
        public static Experiment Experiment { get; private set; }

        public void Init()
        {
            ExperimentData.Init();
            CategoryData.Init();
        }

        public void SetExperiment(int experimentId)
        {
            Debug.Log("Selected experiment id: " + experimentId);

            // FirstOrDefault yields null when no experiment has this id, and that null replaces
            // any earlier selection.
            Experiment = ExperimentData.Experiments.FirstOrDefault(a => a.Id == experimentId);
        }

    }
}
