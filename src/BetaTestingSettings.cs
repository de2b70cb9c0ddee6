/*
 * Mirrors the PlayerPrefs int under keyName into the toggle each time the object is enabled. Every
 * toggle change flips the stored value between 0 and 1, whatever state the toggle reports.
 */
using UnityEngine;
using UnityEngine.UI;


public class BetaTestingSettings : MonoBehaviour
{
    public string keyName = "PARTICIPATE_IN_TESTING";
    public Toggle button;

    private void Init()
    {
        Debug.Log(PlayerPrefs.HasKey(keyName));
        if (PlayerPrefs.HasKey(keyName))
        {
            button.isOn = PlayerPrefs.GetInt(keyName) == 1;
        }
        else
        {
            button.isOn = false;
        }
    }

    private void OnSwitch(bool val)
    {
        int value = 0;
        
        if (PlayerPrefs.HasKey(keyName))
        {
            value = PlayerPrefs.GetInt(keyName);
        }

        // A missing key counts as 0, so the first change stores 1.
        int newvalue = value == 1 ? 0 : 1;
        PlayerPrefs.SetInt(keyName, newvalue);
    }

    private void OnEnable()
    {
        // The toggle is set before the listener is added, so restoring its state does not trigger
        // OnSwitch.
        Init();

        button.onValueChanged.AddListener(OnSwitch);
    }

    private void OnDisable()
    {
        button.onValueChanged.RemoveListener(OnSwitch);
    }
}
