/*
 * Counts whole seconds since StartCalcTime and shows them each frame with a localized suffix.
 * StopCalcTime halts the count and clears the text.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;

public class MetronomHelper : MonoBehaviour
{
    [SerializeField] private Text _txtTime;
    private float _startTime;
    private bool _isCalcTime;

    private void Update()
    {
        var beats = LocalizationSettings.GetLocalizedString(5022);
        if (_isCalcTime)
        {
           // Elapsed time is rounded, so 2.6 seconds shows 3.
           _txtTime.text = Mathf.Round(Time.time - _startTime).ToString() + " " + beats;
        }
    }

    public void StartCalcTime()
    {
        _startTime = Time.time;
        _isCalcTime = true;
    }

    public void StopCalcTime()
    {
        _isCalcTime = false;
        _txtTime.text = "";
    }
}
