/*
 * Picture item whose fourth material on the first renderer glows white while the simulation runs
 * and goes black when it stops, with global illumination refreshed after each change. It slides
 * along the parent's local x within ±0.43.
 */
using UnityEngine;

namespace Default
{
    public class OpticPicture : ItemBase
    {
        private Material _matPicture;
        

        private void Start()
        {
            // Read in Start, so Enable and Disable rely on Start having run.
            _matPicture = itemData.MeshRenderers[0].materials[3];
        }
        
        public override void TunePosition(Vector3 position)
        {
            float x = itemData.Transform.parent.InverseTransformPoint(position).x;
            x = Mathf.Clamp(x, -.43f, .43f);
            SetPosition(1, new Vector3(x, 0, 0));
        }

        public override void EnableSimulation() 
        {
            _matPicture.SetColor("_EmissionColor", Color.white);
            itemData.MeshRenderers[0].UpdateGIMaterials();
            DynamicGI.UpdateEnvironment();
        }
        
        public override void DisableSimulation() 
        {
            _matPicture.SetColor("_EmissionColor", Color.black);
            itemData.MeshRenderers[0].UpdateGIMaterials();
            DynamicGI.UpdateEnvironment();
        }
    }
}
