/*
 * Supplies a fixed-order string array built from Unity's SystemInfo. EmailSender reads the array
 * by index, so positions 0 to 4 must keep their meaning: identifier, device name, CPU, GPU and
 * system memory in megabytes.
 */
using UnityEngine;

namespace Default.ActivationSettings.Core
{
    public class HarwareInfoSettings : IHarwareInfoSettings
    {
        #region IHarwareInfoSettings implementation

        private bool IsInMacOS => SystemInfo.operatingSystem.IndexOf("Mac OS") != -1;
        private bool IsInWinOS => SystemInfo.operatingSystem.IndexOf("Windows") != -1; 
        
        public string[] GetHarwareInfoSettings()
        {
            return new[]
            {
                "AMAZINGPHYSICS3D",
                SystemInfo.deviceName,
                SystemInfo.processorType,
                SystemInfo.graphicsDeviceName,
                SystemInfo.systemMemorySize.ToString(),
                
            };
        }

        #endregion
    }
}
