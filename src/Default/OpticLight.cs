/*
 * Light source item that turns its Light and emissive material on when the simulation starts and
 * off when it stops, refreshing global illumination each time. It mounts on a holder's first
 * connector and slides along the parent's local x within ±0.43.
 */
using UnityEngine;

namespace Default
{
    public class OpticLight : ItemBase
    {
        [SerializeField] private Light _light;
        private Material _matLight;
        public override void Initialize() 
        {
            // Renderer.materials gives this renderer its own material instances, so emission
            // changes affect only this light.
            _matLight = itemData.MeshRenderers[0].materials[1];
        }

        public override void SetParerntRelativePointerItem(ItemBase inventory, Transform[] connectors) //передается юзабельная вещь и массив контейнеров
        {
            itemData.Transform.SetParent(inventory.itemData.ChildsContainer, false);
            SetPosition(1, connectors[0].localPosition);
        }

        public override void TunePosition(Vector3 position)
        {
            float x = itemData.Transform.parent.InverseTransformPoint(position).x;
            x = Mathf.Clamp(x, -.43f, .43f);
            SetPosition(1, new Vector3(x, 0, 0));
        }

        public override void EnableSimulation() 
        {
            _light.intensity = 0.1f;
            _matLight.SetColor("_EmissionColor", Color.white * 3);
            // Both calls let realtime global illumination pick up the new emission.
            itemData.MeshRenderers[0].UpdateGIMaterials();
            DynamicGI.UpdateEnvironment();
        }
        
        public override void DisableSimulation() 
        {
            _light.intensity = 0;
            _matLight.SetColor("_EmissionColor", Color.black);
            itemData.MeshRenderers[0].UpdateGIMaterials();
            DynamicGI.UpdateEnvironment();
        }

    }
}
