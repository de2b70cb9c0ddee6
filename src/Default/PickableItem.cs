/*
 * Pickable item whose MakeJoint override has an empty body.
 */
using DG.Tweening;
using UnityEngine;

namespace Default
{ 
    public class PickableItem : ItemBase
    {
        public override void MakeJoint()
        {
           
        }

    }
}
