/*
 * Shows or hides the experiment view's elements by difficulty id, using the view found once in
 * Start.
 */
using Default;
using UnityEngine;

public class DifficultyFilter : MonoBehaviour
{
    private CategoryAndExperimentView _categoryAndExperimentView;

    private void Start()
    {
        _categoryAndExperimentView = FindObjectOfType<CategoryAndExperimentView>();
    }

    public void OnChangeFilter(int id)
    {
        // Id 0 means show all, so every element is activated whatever its value.
        if (id == 0)
        {
            foreach (var element in _categoryAndExperimentView.experiment.Elements)
            {
                element.Key.SetActive(true);
            }
            return;
        }

        // For id 2, elements valued 2 turn on and all others turn off.
        foreach (var element in _categoryAndExperimentView.experiment.Elements)
        {
            element.Key.SetActive(element.Value == id);
        }
    }
}
