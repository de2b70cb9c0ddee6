/*
 * Holds a list of experiment elements and switches all of their toggles off at once, clearing any
 * selection.
 */
using System.Collections.Generic;
using Default;
using UnityEngine;

namespace UI.Elements
{
    public class ExperimentElementContainer : MonoBehaviour
    {
        public List<ExperimentElement> experimentElements = new();

        public void SetTogglesOff()
        {
            foreach (ExperimentElement element in experimentElements)
                element.toggle.isOn = false;
        }
    }    
}
