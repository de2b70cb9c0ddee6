/*
 * Screen item whose behaviour depends on the experiment id. For id 17 it swaps the lens-image
 * material, which LensSettings writes blur into, into material slot 1 during the simulation and
 * restores the originals afterwards. For id 33 it shows a spectrum on slot 1 whose detail texture
 * scale and offset follow the distance to the GetInventory(10) item. Update writes both positions
 * into observed values each frame, and SetDifractionParams, subscribed to both while enabled,
 * recomputes the pattern.
 */
using DG.Tweening;
using UnityEngine;

namespace Default
{
    public class OpticScreen : ItemBase
    {
        [SerializeField] private Material _matAddLensImage;
        public Material MatAddLensImage => _matAddLensImage;

        private Transform _difractionTarget;
        private Material[] _sourceMats;
        private ObservedValue<Vector3> OnChangeDifractionPos = new ObservedValue<Vector3>(Vector3.zero);
        private ObservedValue<Vector3> OnChangeScreenPos = new ObservedValue<Vector3>(Vector3.zero);

        private Material matSpectr;
        private Color screenColor;
        private void Update()
        {
            if (IsEnableSimulation && _difractionTarget != null)
            {
                OnChangeDifractionPos.Value = _difractionTarget.position;
                OnChangeScreenPos.Value = itemData.Transform.position;
            }
        }

        public override void Initialize()
        {
            if (itemData.ExperimentId == 17)
            {
                // materials returns a copy of the array, so slot 1 is replaced in it and the array
                // is assigned back; _sourceMats keeps the originals for DisableSimulation.
                var tempMats = itemData.MeshRenderers[0].materials;
                _sourceMats = itemData.MeshRenderers[0].materials;
                tempMats[1] = _matAddLensImage;
                itemData.MeshRenderers[0].materials = tempMats;
            }else if(itemData.ExperimentId == 33)
            {
                matSpectr = itemData.MeshRenderers[0].materials[1];
                // Kept to restore the screen's plain color.
                screenColor = matSpectr.GetColor("_BaseColor") ;
            }
        }

        public override void TunePosition (Vector3 position)
        {
            float x  = itemData.Transform.parent.InverseTransformPoint(position).x;
            x = Mathf.Clamp(x, -.43f, .43f);
            SetPosition(1, new Vector3(x, 0, 0));
        }        

        public override void EnableSimulation()
        {
            // The swap is repeated because DisableSimulation put the originals back.
            if (itemData.ExperimentId == 17)
            {
                var tempMats = itemData.MeshRenderers[0].materials;
                tempMats[1] = _matAddLensImage;
                itemData.MeshRenderers[0].materials = tempMats;
                
            }else if (itemData.ExperimentId == 33 && itemData.CreatedInventory.GetInventory(10) != null && itemData.CreatedInventory.GetInventory(12) != null && itemData.CreatedInventory.GetInventory(4) != null)
            {
                // The spectrum needs GetInventory(10), (12) and (4) all present; with any of them
                // missing, the next branch shows the plain color instead.
                _difractionTarget = itemData.CreatedInventory.GetInventory(10).itemData.Transform;
                matSpectr.SetColor("_BaseColor", Color.white);
                matSpectr.SetFloat("_DetailAlbedoMapScale",0.2f);
                // One direct call sets the pattern before any position change arrives.
                SetDifractionParams(Vector3.zero);
                OnChangeDifractionPos.OnValueChanged += SetDifractionParams;
                // Subscribed on each such enable and removed on disable only when a target is set,
                // which is exactly when it was added.
                OnChangeScreenPos.OnValueChanged += SetDifractionParams;
            } else if (itemData.ExperimentId == 33)
            {
                matSpectr.SetColor("_BaseColor",  screenColor);
                matSpectr.SetFloat("_DetailAlbedoMapScale",0);
            }
            
            itemData.InventoryActionsSimModePanel.CamView.SetActive(true);
            IsEnableSimulation = true;
        }

        public override void DisableSimulation()
        {
            // Cleared first so Update stops writing positions.
            IsEnableSimulation = false;
            if (itemData.ExperimentId == 17)
            {
                itemData.MeshRenderers[0].materials = _sourceMats;
            }else if (itemData.ExperimentId == 33)
            {
                if (_difractionTarget != null)
                {
                    matSpectr.SetColor("_BaseColor", screenColor);
                    matSpectr.SetFloat("_DetailAlbedoMapScale",0);
                    OnChangeDifractionPos.OnValueChanged -= SetDifractionParams;
                    OnChangeScreenPos.OnValueChanged -= SetDifractionParams;
                }

                _difractionTarget = null;
            }
            itemData.InventoryActionsSimModePanel.CamView.SetActive(false);
        }
        
        private void SetDifractionParams(Vector3 pos)
        {
            // h 0.5 gives u = 0.95/5 + 0.05 = 0.24; u > 0, so l = (1 − 0.24)/2 = 0.38, which keeps
            // the scaled texture centred because 0.5·0.24 + 0.38 = 0.5.
            float h = Vector3.Distance(itemData.Transform.position, _difractionTarget.position);
            float u = 0.95f / (h * 10) + h * 0.1f;
            float l = 0;
            switch (u)
            {
                case <= 0:
                    l = Mathf.InverseLerp(1, 0, u);
                    break;
                case > 0:
                    l =(u - 1) * 0.5f * -1;
                    break;
            }
            matSpectr.SetTextureScale("_DetailAlbedoMap", new Vector2(u, 1));
            matSpectr.SetTextureOffset("_DetailAlbedoMap", new Vector2(l, 0));
            
        }
    }
}
