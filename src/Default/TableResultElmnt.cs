/*
 * A table row element that shows one line in a legacy UI Text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class TableResultElmnt : MonoBehaviour
    {
        [SerializeField] private Text _text;

        public void SetText(string text)
        {
            _text.text = text;
        }
    }
}
