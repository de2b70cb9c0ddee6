/*
 * Lists the supported screen resolutions in a dropdown, preselects the one matching the current
 * window size, and applies and saves a new one when the user picks it. Init must run before the
 * dropdown is used, because it builds the resolution array that the dropdown indices point into.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using TMPro;
using Unity.Sample.Core;
using UnityEngine;

namespace Settings
{
    public class ResolutionSettings : MonoBehaviour
    {
        [SerializeField] private TMP_Dropdown resolutionDrp;
        private int _currentIndex;
        private Resolution[] _resolutions;

        public void Init()
        {
            // Entries differing only in refresh rate collapse into one width and height, so
            // dropdown indices follow this filtered list.
            _resolutions = Screen.resolutions.Distinct(new ResolutionEqualityComparer()).ToArray();
            FillUpOptions();
        }
        private void FillUpOptions()
        {
            resolutionDrp.options.Clear();
            var currentResolution = 0;
            for (int i = 0; i < _resolutions.Length; i++)
            {
                TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData(_resolutions[i].width + " x " +
                                                                                 _resolutions[i].height);
                resolutionDrp.options.Add(optionData);
                if (Screen.width == _resolutions[i].width && Screen.height == _resolutions[i].height)
                {
                    currentResolution = i;
                }
            }

            resolutionDrp.value = currentResolution;
            // Clearing first stops repeated Init calls from adding SetResolution more than once.
            // The value is set before the listener is added, so the preselection is neither
            // applied nor saved.
            resolutionDrp.onValueChanged.RemoveAllListeners();
            resolutionDrp.onValueChanged.AddListener(SetResolution);
        }
        private void SetResolution(int value)
        {
            _currentIndex = value;
            // The saved value is an index into the filtered list, not a width and height.
            AppData.Resolution.Value = _currentIndex.ToString();
            ConfigVar.SaveChangedVars(PathData.UserConfigFilename);
            StartCoroutine(SetResolutionCor(_resolutions[_currentIndex]));
        }
        private IEnumerator SetResolutionCor(Resolution resolution)
        {
            // The change is applied at the end of the frame and keeps the current fullscreen
            // state.
            yield return new WaitForEndOfFrame();
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
            yield return null;
        }
    }
    internal class ResolutionEqualityComparer : IEqualityComparer<Resolution>
    {
        public bool Equals(Resolution b1, Resolution b2)
        {
            return (b1.height == b2.height) && (b1.width == b2.width);
        }

        public int GetHashCode(Resolution bx)
        {
            // Equal sizes always hash alike. For example, 1920 x 1080 hashes to 1920 ^ 1080. A
            // swapped pair gets the same hash, but Equals still tells the two apart.
            return (bx.height ^ bx.width).GetHashCode();
        }
    }
}
