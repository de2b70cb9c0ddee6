/*
 * Copies this object's Image color onto a child Image every frame, so any change to the parent
 * color shows on the child within a frame.
 */
using UnityEngine.UI;
using UnityEngine;

public class UtilColorOfButtonToChild : MonoBehaviour
{
    [SerializeField]
    Image childImage;

    void Update()
    {
        childImage.color = GetComponent<Image>().color;
    }
}
