/*
 * Copies the application version into the TextMeshProUGUI label on this object once, in Awake.
 */
using TMPro;
using UnityEngine;

public class AppVersionToText : MonoBehaviour
{
    private void Awake()
    {
        GetComponent<TextMeshProUGUI>().text = Application.version;
    }
}
