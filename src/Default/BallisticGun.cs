/*
 * Gun item that owns one bullet sphere: Initialize registers the bullet as its child and itself as
 * the bullet's parent, and simulation hides its first collider's object until it stops.
 */
using UnityEngine;

namespace Default
{
    public class BallisticGun : ItemBase
    {
        [SerializeField] private KinematicSphere _bullet;
        public override void Initialize()
        {
            ItemChilds.Add(_bullet);
            _bullet.ItemParent = this;
        }
        public override void EnableSimulation()
        {
            base.EnableSimulation();
            itemData.Colliders[0].gameObject.SetActive(false);
        }

        public override void DisableSimulation()
        {
            base.DisableSimulation();
            itemData.Colliders[0].gameObject.SetActive(true);
        }
    }
}
