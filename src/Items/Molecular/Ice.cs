/*
 * Ice cube item that registers its ice component on the entity and can shrink away and release
 * itself.
 */
using DG.Tweening;
using Pixeye.Actors;
using Sandbox.Scripts.Actors;

// ReSharper disable once CheckNamespace

namespace Items.Molecular
{
    public class Ice : Default.ItemBase
    {
        [FoldoutGroup("Components")]
        public ComponentIce componentIce;
        
        public global::UnityEngine.Collider collider;
  
        protected override void Setup()
        {
            entity.Set(componentIce);
        }


        public void Melt()
        {
            // Scales to zero over 2.5 seconds and only then releases the entity, so the cube stays
            // until the tween completes.
            transform.DOScale(0, 2.5f).OnComplete(() =>
            {
                entity.Release();
            });
        }

    }
}
