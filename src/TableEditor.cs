/*
 * Relays the NumerableManager's OnChange to its own OnChange, so table cells subscribe to the
 * editor rather than to the manager. Init stores the manager and hooks it; OnDestroy removes that
 * hook.
 */
using UnityEngine;
using Default;

public class TableEditor : MonoBehaviour
{
    Transform _transform;
    TaskPanel _taskPanel;

    public NumerableManager _numerableManager;

    public event System.Action OnChange;

    public void Init(TaskPanel taskPanel, NumerableManager numerableManager)
    {
        _taskPanel = taskPanel;
        _numerableManager = numerableManager;

        _numerableManager.OnChange += ChangeValues;
    }

    private void OnDestroy()
    {
        _numerableManager.OnChange -= ChangeValues;
    }

    public void ChangeValues()
    {
        OnChange?.Invoke();
    }

    /// <summary>
    /// Writes straight to the manager without raising OnChange.
    /// </summary>
    public void AddNumber(string id, double number)
    {
        _numerableManager.AddNumber(id, number);
    }
}
