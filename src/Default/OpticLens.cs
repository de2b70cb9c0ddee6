/*
 * Lens item that, while the simulation runs, passes its world position to a LensSettings each
 * frame, so the focus camera's field of view and the screen blur follow the distances. Enabling
 * takes the target from GetInventory(9) and the screen from GetInventory(14) when present and
 * shows the camera. Disabling clears them and hides the camera.
 */
using UnityEngine;

namespace Default
{
    public class OpticLens : ItemBase
    {
  
        [SerializeField] private Camera _focusCam;
        private LensSettings _lensSettings;
        private void Start()
        {
            // Created once in Start, so each lens keeps one random focal length.
            _lensSettings = new LensSettings(_focusCam);
        }
        private void Update()
        {
            if (IsEnableSimulation)
                _lensSettings.CalculateOpticParams(itemData.Transform.position);
        }

        public override void TunePosition (Vector3 position)
        {
            float x  = itemData.Transform.parent.InverseTransformPoint(position).x;
            x = Mathf.Clamp(x, -.43f, .43f);
            SetPosition(1, new Vector3(x, 0, 0));
        } 
        
        public override void EnableSimulation() 
        {
            if (itemData.CreatedInventory.GetInventory(9) != null)
                _lensSettings.target = itemData.CreatedInventory.GetInventory(9).itemData.Transform;
            if (itemData.CreatedInventory.GetInventory(14) != null)
            {
                _lensSettings.screen = itemData.CreatedInventory.GetInventory(14).itemData.Transform;
                _lensSettings.opticScreen = _lensSettings.screen.GetComponent<OpticScreen>();
            }

            _focusCam.gameObject.SetActive(true);
            IsEnableSimulation = true;
        }

        public override void DisableSimulation() 
        {
       
            IsEnableSimulation = false;
            // With target and screen null, CalculateOpticParams returns early; opticScreen keeps
            // its last reference.
            _lensSettings.target = _lensSettings.screen = null;
            _focusCam.gameObject.SetActive(false);
            
        }
    }
}
