/*
 * Fixes its item id to 105 on Start, turns its colliders off while simulation runs and turns them
 * back on afterwards.
 */
using Default;
using UnityEngine;

namespace Default
{
    public class BallisticGunConnectArea : ItemBase
    {
        private void Start()
        {
            itemData.Id = 105;
        }

        public override void EnableSimulation()
        {
            SetActiveColliders(false);
        }

        public override void DisableSimulation()
        {
            SetActiveColliders(true);
        }
    }
}
