/*
 * Drives a spring's stretch visual, using a blend shape weight of 400 per unit of length and the
 * position of its first connector. The values come either from the first child's height each frame
 * or from calls to SetMagnitude and SetLerpMagnitude. A helper marks the child's end point and can
 * show a displacement and force label. In experiment 2 the per-frame tracking is skipped, and the
 * spring attaches rotated onto its parent's connector.
 */
using System.Linq;
using UnityEngine;

namespace Default
{
    public class MechanicSpring : ItemBase
    {
        [SerializeField] private MechanicSpringHelper _helper;

        private void Update()
        {
            if (HeaderPanel.ExperimentId == 2)
            {
                return;
            }

            if (IsEnableSimulation && ItemChilds.Count > 0)
            {
                // Stretch is the height gap between the top connector and the first child; a gap
                // of 0.05 gives weight 20.
                var magnitude = (itemData.Connectors[0].position.y - ItemChilds.First().itemData.Transform.position.y) * 400f;
                itemData.SkinnedMeshRenderers[0].SetBlendShapeWeight(0, magnitude);
                _helper.SetPos(ItemChilds.First().itemData.Pivots[2].position);
            }
        }

        public override void EnableSimulation()
        {
            IsEnableSimulation = true;
            _helper.gameObject.SetActive(true);
            if (ItemChilds.Count > 0)
            {
               _helper.SetStartPos(ItemChilds.First().itemData.Pivots[2].position);
            }
        }

        public override void DisableSimulation()
        {
            IsEnableSimulation = false;
            itemData.SkinnedMeshRenderers[0].SetBlendShapeWeight(0, 0);
            _helper.gameObject.SetActive(false);
        }

        public void SetMagnitude(float difference)
        {
            float magnitude = difference * 400f;
            itemData.SkinnedMeshRenderers[0].SetBlendShapeWeight(0, magnitude);

            Vector3 newPos = itemData.Connectors[0].localPosition;
            // The connector rests at local y -0.05741 and moves down by the difference, so 0.02
            // gives weight 8 and y -0.07741.
            newPos.y = -0.05741f - difference;
            itemData.Connectors[0].localPosition = newPos;
        }

        public void SetLerpMagnitude(float difference)
        {
            float magnitude = difference * 400f;
            // Each call closes a fraction deltaTime * 20 of the gap, about a third at 60 frames
            // per second, so both values ease toward the target instead of jumping.
            itemData.SkinnedMeshRenderers[0].SetBlendShapeWeight(0, Mathf.Lerp(itemData.SkinnedMeshRenderers[0].GetBlendShapeWeight(0), magnitude, Time.deltaTime * 20f));
            Vector3 newPos = itemData.Connectors[0].localPosition;
            newPos.y = Mathf.Lerp(newPos.y, (-0.05741f - difference), Time.deltaTime * 20f);
            itemData.Connectors[0].localPosition = newPos;
        }

        public void SetHelperActive(bool value)
        {
            _helper.gameObject.SetActive(value);
        }

        public void SetHelperDisplacement(float value)
        {
            var meter = Localization.LocalizationSettings.GetLocalizedString(5005);
            var newton = Localization.LocalizationSettings.GetLocalizedString(5020);

            var point = itemData.Connectors[0].position;
            // Displacement is divided by 0.02265 to get the force figure, so 0.02265 shows as
            // 1.00. The label shows four decimals for length and two for force.
            var d = value/0.02265f;
            var text = $"{value.ToString("0.0000")}{meter}\n{d.ToString("0.00")}{newton}";
            _helper.SetPos(point, text);
        }

        public override void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            if (HeaderPanel.ExperimentId == 2)
            {
                itemData.Transform.SetParent(itemBase.itemData.ChildsContainer, false);
                itemData.DirAxis = ActiveAxis.None;
                itemData.RotAxis = ActiveAxis.None;
                // Rotation is set before the offset because the pivot's world position depends on
                // it. The shift then moves Pivots[1] onto the parent's first connector.
                itemData.Transform.localRotation = Quaternion.AngleAxis(-90f, Vector3.forward);
                itemData.Transform.position = itemBase.itemData.Connectors[0].position - itemData.Pivots[1].position + itemData.Transform.position;
                return;
            }
            
            base.SetParentAndSetPosRelativeToIt(itemBase, hit);
        }
    }
}
