/*
 * Stores a deactivation condition chosen from three enum values; its Awake method is empty.
 */
using UnityEngine;

public class ZCoreGODeactivator : MonoBehaviour
{
    public GODeactivationConditons deactivationConditons;

    public enum GODeactivationConditons {
        AlwaysOnWhenZSpaceMode,
        AlwaysOnWhenPC,
        AlwaysOnWhenZSpace
    }

    private void Awake() {
    }
}
