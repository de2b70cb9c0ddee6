/*
 * A tube item that pairs with a sibling tube and shows water moving between the two. On connect,
 * GetPrevTube finds the tube held under the grandparent's other child and links the pair both ways
 * as left and right. Depending on the flags, the action menu offers connecting the tubes (which
 * spawns one spline hose shared by both), closing the left tube, adding water, and a slider that
 * moves the right tube vertically. Water level is blend shape 0 of SkinnedMeshRenderers[2]. Update
 * draws the water lines from it and, after a reposition, drives both levels toward a height-based
 * target.
 */
using System.Collections;
using SplineMesh;
using UnityEngine;
using UnityUIKit;

namespace Default
{
    public class ThermoTubeTest : ItemBase
    {
        [SerializeField] GameObject hose;

        [SerializeField] TestLine line;
        
        [SerializeField] TestLine line2;

        [SerializeField] Transform helperUp;

        [SerializeField] Transform helperDown;

        /// <summary>
        /// This multiplier turns the slider's height offset into the water shift applied in Update.
        /// </summary>
        [SerializeField] float atmAmount;
        
        [HideInInspector] public ThermoTubeTest anotherTube;

        [HideInInspector] public bool isLeftTube;

        [HideInInspector] public bool isRightTube;

        [HideInInspector] public bool isTubeConnected;

        [HideInInspector] public bool isClosed;

        [HideInInspector] public bool isRepositioned;

        [HideInInspector] public bool isWaterAdded;
        
        private float smoothTime = 0.1f;
        
        /// <summary>
        /// This is the running water value. SetWater adds to it, and Update overwrites it with
        /// SmoothDamp once the tube is repositioned.
        /// </summary>
        private float _waterAmount;

        private float _yVelocity;
        
        private float _yPosition;

        private Spline _hose;
        
        public override void Initialize()
        {
            OnConnect += GetPrevTube;
        }

        private void GetPrevTube()
        {
            ItemParent.itemData.SkinnedMeshRenderers[0].SetBlendShapeWeight(0, 60);

            var parent = ItemParent;
            // Sibling index 0 marks the left holder, so the partner is the first child of the
            // holder at index 1. This needs the grandparent to have at least two children.
            if (parent.itemData.Transform.GetSiblingIndex() == 0)
            {
                if(parent.ItemParent.ItemChilds[1].ItemChilds.Count > 0)
                {
                    anotherTube = parent.ItemParent.ItemChilds[1].ItemChilds[0] as ThermoTubeTest;
                    anotherTube.anotherTube = this;
                    anotherTube.isRightTube = true;
                    isLeftTube = true;
                }
            }

            if (parent.itemData.Transform.GetSiblingIndex() == 1)
            {
                if (parent.ItemParent.ItemChilds[0].ItemChilds.Count > 0)
                {
                    anotherTube = parent.ItemParent.ItemChilds[0].ItemChilds[0] as ThermoTubeTest;
                    anotherTube.anotherTube = this;
                    anotherTube.isLeftTube = true;
                    isRightTube = true;
                }
            }
        }

        public override System.Collections.Generic.List<IItemAction> GetInventoryActions()
        {
            var closeTubeAction = Localization.LocalizationSettings.GetLocalizedString(5028);
            var placeWater = Localization.LocalizationSettings.GetLocalizedString(5043);
            var changePosition = Localization.LocalizationSettings.GetLocalizedString(5052);
            var connectTubes = Localization.LocalizationSettings.GetLocalizedString(5059);
            
            // A new list is built on every call, so the menu always reflects the current flags.
            InventoryAct = new System.Collections.Generic.List<IItemAction>();
            if (IsEnableSimulation)
            {
                if (isTubeConnected)
                {
                    if (isLeftTube)
                    {
                        if (!isClosed)
                        {
                            InventoryAct.Add(new ButtonItemFactory(closeTubeAction, CloseTube));
                        }
                    }
                    
                    if (isRightTube)
                    {
                        if (!isWaterAdded)
                        {
                            InventoryAct.Add(new ButtonItemFactory(placeWater, () =>
                            {
                                // Both tubes get +50, so tubes that start empty animate to 50
                                // each.
                                SetWaterBothTube(50, 50);
                            }));
                        }
                        else
                        {
                            if (anotherTube.isClosed)
                            {
                                // The height slider is offered only after water has been added and
                                // the left partner has been closed.
                                InventoryAct.Add(new SliderItemFactory(new[] {changePosition, ""},
                                    SetYPosition,
                                    new SliderSettings(-10, -10, -5)));        
                            }
                        }
                    }
                }

                if (!isTubeConnected)
                {
                    InventoryAct.Add(new ButtonItemFactory(connectTubes, ConnectTubes));
                }
            }

            return InventoryAct;
        }

        private void SetWaterBothTube(float currentChange, float anotherChange)
        {
            if (anotherTube != null)
            {
                SetWater(currentChange, 0.5f);
                anotherTube.SetWater(anotherChange, 0.5f);
            }
        }
        
        public void SetWater(float change, float duration)
        {
            isWaterAdded = true;
            // _waterAmount is increased first, and the new total becomes the coroutine's target: 0
            // plus 50 animates the blend weight to 50 over the given duration.
            StartCoroutine(CoroutineSetWater(_waterAmount += change, duration));
        }

        private void CloseTube()
        {
            itemData.SkinnedMeshRenderers[3].enabled = true;
            isClosed = true;
        }
        
        private void SetYPosition(float position)
        {
            _yPosition = position;
            var tr = itemData.Transform;
            // Local y is position/100, so a slider value of -10 gives -0.1. Hose node 1 gets z =
            // position/10 + 1, which is 0 at -10 and 0.5 at -5.
            tr.localPosition = new Vector3(tr.localPosition.x, position / 100f, tr.localPosition.z);

            // This takes the hose that ConnectTubes made for this pair. Before that it is null and
            // the next line throws.
            var spline = _hose;
            spline.nodes[1].Position = new Vector3(spline.nodes[1].Position.x, spline.nodes[1].Position.y,
                position / 10f + 1f);
            
            isRepositioned = true;
        }

        private void Update()
        {
            var water_1Up = helperUp.position;
            var water_1Down = helperDown.position;
            
            // This is the water surface point: blend weight 0 gives helperDown, 100 gives
            // helperUp, and 50 gives the midpoint.
            var water_S1 = Vector3.Lerp(water_1Down, water_1Up, itemData.SkinnedMeshRenderers[2].GetBlendShapeWeight(0) / 100f);

            if (isClosed)
            {
                // A closed tube draws its line from a top point lowered by 0.0275.
                line.SetLineRenderer(water_1Up - new Vector3(0, 0.0275f, 0), water_S1, 0.04f);
            }
            else
            {
                line.SetLineRenderer(water_1Up, water_S1, 0.04f);
            }

            if (anotherTube == null)
            {
                return;
            }
            
            // The partner's line reuses this tube's x and z with the partner's heights.
            water_1Up.y = anotherTube.helperUp.position.y;
            water_1Down.y = anotherTube.helperDown.position.y;
            
            var water_S2 = Vector3.Lerp(water_1Down, water_1Up, anotherTube.itemData.SkinnedMeshRenderers[2].GetBlendShapeWeight(0) / 100f);
            
            line2.SetLineRenderer(water_S2, water_S1, -0.04f);

            if (isRepositioned)
            {
                // pos is 0 at the slider minimum of -10, giving a target of 50. At -5, pos is 5
                // and the target is 50 + 5 × atmAmount. This tube takes 100 minus the amount and
                // the partner takes the amount, so the two weights sum to 100.
                var pos = _yPosition + 10;
                
                // SmoothDamp eases toward the target over about smoothTime seconds, and _yVelocity
                // carries the velocity from one frame to the next.
                _waterAmount = Mathf.SmoothDamp(_waterAmount, 50 + pos * atmAmount, ref _yVelocity, smoothTime);
                
                itemData.SkinnedMeshRenderers[2].SetBlendShapeWeight(0, 100 - _waterAmount);
                anotherTube.itemData.SkinnedMeshRenderers[2].SetBlendShapeWeight(0, _waterAmount);
            }
        }

        private IEnumerator CoroutineSetWater(float targetAmount, float duration)
        {
            var actualAmount = itemData.SkinnedMeshRenderers[2].GetBlendShapeWeight(0);
            
            // t advances by deltaTime/duration, so 0.5 s at 60 fps takes about 30 frames. The loop
            // stops before t reaches 1, which is why the weight is set to the exact target
            // afterwards.
            for (float t = 0; t < 1; t += Time.deltaTime / duration)
            {
                var value = Mathf.Lerp(actualAmount, targetAmount, t);
                
                itemData.SkinnedMeshRenderers[2].SetBlendShapeWeight(0, value);

                yield return null;
            }

            itemData.SkinnedMeshRenderers[2].SetBlendShapeWeight(0, targetAmount);
        }

        public override void EnableSimulation()
        {
            base.EnableSimulation();
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
            // A left tube shows line and a right tube shows line2. DisableSimulation hides both
            // regardless.
            if (isLeftTube)
            {
                line.gameObject.SetActive(true);
            }
            
            if (isRightTube)
            {
                line2.gameObject.SetActive(true);
            }
        }

        public override void DisableSimulation()
        {
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);
            line.gameObject.SetActive(false);
            line2.gameObject.SetActive(false);
            base.DisableSimulation();
        }

        private void ConnectTubes()
        {
            if (anotherTube != null)
            {
                var hs = Instantiate(hose);
                var spline = hs.GetComponent<Spline>();
                // Both tubes hold the same spline, so SetYPosition on either one bends this single
                // hose.
                _hose = anotherTube._hose = spline;
                
                itemData.SkinnedMeshRenderers[1].enabled = true;
                anotherTube.itemData.SkinnedMeshRenderers[1].enabled = true;

                // The hose is placed at renderer 1 of the tube under the grandparent's first
                // child, whichever tube of the pair calls this.
                hs.transform.position = ItemParent.ItemParent.ItemChilds[0].ItemChilds[0].itemData.SkinnedMeshRenderers[1].gameObject
                    .transform.position;
                
                // The hose is parented to the holder's parent, so it moves with that transform.
                spline.transform.SetParent(ItemParent.transform.parent);

                isTubeConnected = true;
                // The partner's flag is set too, so neither tube offers the connect action again.
                anotherTube.GetComponent<ThermoTubeTest>().isTubeConnected = true;
            }
        }
    }
}
