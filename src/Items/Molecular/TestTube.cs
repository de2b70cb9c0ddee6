using Default;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Items.Molecular
{
    /// <summary>
    /// TestTube floats in the measuring cylinder. The cylinder's slider sets its mass in kg and
    /// _positionY, how high above the cylinder's connector it floats; while the simulation runs
    /// the tube moves towards that height at 0.1 per second.
    /// </summary>
    public class TestTube : ItemBase
    {
        /// <summary>
        /// Starts at 8 g, the lightest the cylinder's slider allows.
        /// </summary>
        public float mass = 0.008f;

        [HideInInspector]
        public float _positionY;

        private const float Speed = 0.1f;

        private void Update()
        {
            if (!IsEnableSimulation || ItemParent == null)
            {
                return;
            }

            // The rest height is where ItemBase puts a connected child: pivot 1 on connector 0.
            float restY = ItemParent.itemData.Connectors[0].localPosition.y - itemData.Pivots[1].localPosition.y;
            Vector3 position = itemData.Transform.localPosition;
            position.y = Mathf.MoveTowards(position.y, restY + _positionY, Speed * Time.deltaTime);
            itemData.Transform.localPosition = position;
        }

        public override void EnableSimulation()
        {
            base.EnableSimulation();
            SaveItemState();
        }

        public override void DisableSimulation()
        {
            base.DisableSimulation();
            LoadItemState();
        }
    }
}
