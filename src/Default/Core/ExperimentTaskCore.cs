/*
 * Prepares one experiment's task text and formula data by loading the task list through
 * ExperimentTaskData and then the formula, conclusion and variable tables through FormulaData.
 */
using Default.Data;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

namespace Default.Core
{
    public class ExperimentTaskCore
    {
        private ExperimentTaskData ExperimentTask { get; set; }
        public FormulaData FormulaData { get; private set; }

        public List<string> Task { get; private set; }

        public void Constructor(Experiment experiment)
        {
            ExperimentTask = new ExperimentTaskData();
            ExperimentTask.Constructor(experiment.Id);
            GenerateTask();

            FormulaData = new FormulaData();
            FormulaData.Constructor(experiment.PhysicsCategoryId, experiment.Id);
        }

        private void GenerateTask()
        {
            // Task receives the same list object, not a copy; if the list is null, Task keeps its
            // previous value.
            if (ExperimentTask.Task is { } task)
                Task = task;
        }
    }


}
