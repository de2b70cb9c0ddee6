/*
 * A force meter item that either hangs from a parent with id 1 or sits on a board with id 92, and
 * whose moving part follows its first child during simulation. SetParentAndSetPosRelativeToIt
 * places it by connector and pivot depending on the parent's id, and TunePosition then slides it
 * only along the board's x. GetInventoryActions offers a place-on-board action or a move action.
 * The move runs CorMoveAlongOnBoard, which raises the moving part by a line's tripod height,
 * animates a coefficient readout and slides the meter to x 0.4. EnableSimulation saves state, and
 * DisableSimulation stops coroutines, restores the moving part and loads state.
 */
using Assets.Scripts;
using Localization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class Dynamometer : ItemBase
    {
        [SerializeField] private Transform _movingPart;
        [SerializeField] private GameObject helper;
        
        private Vector3 _movingPartStartPos;
        private Vector3 _childBodyStartPos;
        private Vector3 _buferConnectorPos;
        private int _bufferParentId;
        /// <summary>
        /// This offset is added to the child's meter-local position. EnableSimulation sets it to
        /// 0.128 up for child id 3 and 0.2325 up for child id 66, and leaves it unchanged for other
        /// ids.
        /// </summary>
        public Vector3 _deltaMovingPart;
        
        private bool _isTopOnBoard;
        private Vector3 _downPosOnBoard;
        
        private void Update()
        {
            if (IsEnableSimulation && ItemChilds.Count > 0)
            {
                // The moving part follows the first child, converted into meter-local space, plus
                // the offset.
                _movingPart.localPosition = itemData.Transform.InverseTransformPoint(ItemChilds.First().itemData.Transform.position) + _deltaMovingPart;
                // Outside local y −0.05 to 0.01, the moving part snaps back to its start position.
                if (_movingPart.localPosition.y > 0.01 || _movingPart.localPosition.y < -0.05)
                {
                    _movingPart.localPosition = _movingPartStartPos;
                }
            }
        }

        public override void Initialize()
        {
            // Captured once here so the range check and DisableSimulation can restore it.
            _movingPartStartPos = _movingPart.localPosition;
        }

        public override void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            itemData.Transform.SetParent(itemBase.itemData.ChildsContainer, false);

            if (itemBase.itemData.Id == 1)
            {
                // On the hanging parent, pivot 1 meets the parent's connector 0 with no rotation.
                itemData.Transform.localPosition = itemBase.itemData.Connectors[0].localPosition - itemData.Pivots[1].localPosition;
                itemData.Transform.localRotation = Quaternion.identity;
                _bufferParentId = 1;
            }
            
            if (itemBase.itemData.Id == 92)
            {
                // On the board the meter lies flat. Pivot 2 is offset from connector 0, moved 0.25
                // back on x and 0.005 up, with z zeroed.
                itemData.Transform.localRotation = Quaternion.Euler(new Vector3(-90, -90, 0));
                var relativePivotPos = itemBase.itemData.Connectors[0].localPosition - itemData.Pivots[2].localPosition;
                relativePivotPos.x = relativePivotPos.x - 0.25f;
                relativePivotPos.y = relativePivotPos.y + 0.005f;
                relativePivotPos.z = 0f;
                itemData.Transform.localPosition = itemBase.itemData.Connectors[0].localPosition + relativePivotPos;
                _bufferParentId = 92;
                // The meter registers as a board child here; DisableSimulation clears that list
                // again.
                itemBase.ItemChilds.Add(this);
            }
        }

        public override void TunePosition(Vector3 position)
        {
            if (_bufferParentId == 92)
            {
                // Only the target's x in the parent's local space is used, so the meter keeps its
                // height and depth on the board.
                var tuneX = itemData.Transform.parent.InverseTransformPoint(position).x;
                var resPos = new Vector3(tuneX, itemData.Transform.localPosition.y, itemData.Transform.localPosition.z);
                itemData.Transform.localPosition = resPos;
            }
        }

        public override List<IItemAction> GetInventoryActions()
        {
            var palceText = LocalizationSettings.GetLocalizedString(5014);
            var moveText = LocalizationSettings.GetLocalizedString(5033);
            var coefText = LocalizationSettings.GetLocalizedString(5046);
            // With no parent, InventoryAct is returned as it already was.
            if (ItemParent != null)
            {
                InventoryAct = new List<IItemAction>();
                if (ItemParent.itemData.Id == 1)
                {
                    InventoryAct.Add(new ButtonItemFactory(palceText, () =>
                    {
                        StartCoroutine(CorPutOnBoard());
                    }));
                }

                if (ItemParent.itemData.Id == 92)
                {
                    // After a finished slide, the move action first puts the meter back at the
                    // saved lower position, then slides again.
                    if (_isTopOnBoard)
                    {
                        InventoryAct.Add(new ButtonItemFactory(moveText, () =>
                        {
                            itemData.Transform.localPosition = _downPosOnBoard;
                            StartCoroutine(CorMoveAlongOnBoard());
                        }));
                    }
                    else
                    {
                        InventoryAct.Add(new ButtonItemFactory(coefText, () =>
                        {
                            StartCoroutine(CorMoveAlongOnBoard());
                        }));
                    }
                }
            }
            
            return InventoryAct;
        }
        
        public void SetHelper(float value)
        {
            var text = LocalizationSettings.GetLocalizedString(5020);
            helper.GetComponentInChildren<Text>().text = value.ToString("0.000") + text;
        }

        public override void EnableSimulation()
        {
            // The lower position that the move action later returns to.
            _downPosOnBoard = itemData.Transform.localPosition;
            SaveItemState();
            if (ItemChilds.Count > 0)
            {
                _childBodyStartPos = _movingPart.position - ItemChilds.First().itemData.Transform.position;
                if (ItemChilds.First().itemData.Id == 3)
                {
                    _deltaMovingPart = new Vector3(0, 0.128f, 0);
                }
                if (ItemChilds.First().itemData.Id == 66)
                {
                    _deltaMovingPart = new Vector3(0, 0.2325f, 0);
                }
                
                // The action menu is shown only when a board with id 92 is present in the
                // inventory.
                if (itemData.CreatedInventory.GetInventory(92) != null)
                {
                    itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
                }
                
                helper.SetActive(true);
                
                // ItemParent is dereferenced here, so a meter with a child must also have a
                // parent.
                if (ItemParent.itemData.Id == 1)
                {
                    helper.GetComponentInChildren<Text>().text = "";
                }

                if (ItemParent.itemData.Id == 92)
                {
                    helper.GetComponentInChildren<Text>().text = "";
                }
            }
            IsEnableSimulation = true;
        }

        public override void DisableSimulation()
        {
            IsEnableSimulation = false;
            helper.SetActive(false);
            // The slide and coefficient coroutines stop before positions are restored, so they
            // cannot move anything afterwards.
            StopAllCoroutines();
            if (ItemParent != null && ItemParent.itemData.Id == 92)
            {
                // This clears the board's whole child list, not only this meter.
                ItemParent.ItemChilds.Clear();
            }
            
            _movingPart.localPosition = _movingPartStartPos;
            LoadItemState();
            
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);
            _isTopOnBoard = false;
        }

        private IEnumerator CorPutOnBoard()
        {
            var board = itemData.CreatedInventory.GetInventory(92);
            // The child loses its spring joint and Rigidbody; Destroy takes effect at the end of
            // the frame.
            Destroy(ItemChilds.First().GetComponent<SpringJoint>());
            Destroy(ItemChilds.First().GetComponent<Rigidbody>());
            if (board != null)
            {
                ItemChilds.First().itemData.Rigidbody.isKinematic = true;
                ItemChilds.First().itemData.Rigidbody.freezeRotation = false;
                // The child is reparented to the meter, then the meter goes onto the board and
                // joins the board's children.
                ItemChilds.First().SetParentAndSetPosRelativeToIt(this, new RaycastHit());
                SetParentAndSetPosRelativeToIt(board, new RaycastHit());
                ItemParent = board;
                board.ItemChilds.Add(this);
                _downPosOnBoard = itemData.Transform.localPosition;
            }
            
            helper.SetActive(true);
            SaveItemState();
            helper.GetComponentInChildren<Text>().text = "0";
            // All the work is done before this single yield.
            yield return 0;
        }
        
        private IEnumerator CorMoveAlongOnBoard()
        {
            var step = 0.1f;
            // Parenting the child to the moving part makes it rise and fall with that part.
            ItemChilds.First().itemData.Transform.parent = _movingPart.transform;
            
            //при первом нажатии определить степень наклона и поднять транспортир на определенную высоту
            var isAngleDetected = false;
            // Lines under the parent MechanicSupport are searched; a line that has a child
            // provides the tripod height.
            var lines = GetComponentInParent<MechanicSupport>().GetComponentsInChildren<Line>();
                    
            var movingPartStartPos = _movingPart.transform.localPosition;
            // Until a line has a child the loop waits a frame between checks.
            while (!isAngleDetected)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].transform.childCount != 0)
                    {
                        //calculate height coefficient
                        var koef = lines[i].tripodHeight/0.52f; // from 0 to 1
                        // Example: tripodHeight 0.26 gives koef 0.5, so H = 0.5 × 0.0139 + 0.0002
                        // ≈ 0.00715 and s = 0.5 × 1.56 + 0.18 = 0.96. Every line with a child is
                        // handled in the same pass, and the last one sets the final height.
                        var D = 0.069370575f-0.055470556f;
                        var H = (1 - koef)*D+0.0001999512f;
                        var curPos = _movingPart.localPosition;
                        _movingPart.localPosition = new Vector3(curPos.x, H, curPos.z);
                        
                        var s = koef*1.5600001f + 0.18f;
                        StartCoroutine(SetCoefficient(s));
                        isAngleDetected = true;
                    }
                }
                if (!isAngleDetected)
                {
                    yield return null;
                }
            }

            // The meter slides at 0.1 units per second until local x reaches 0.4. The moving part
            // then returns to its earlier height.
            while (itemData.Transform.localPosition.x < 0.4f)
            {
                var newPos = itemData.Transform.localPosition.x + step * Time.deltaTime;
                itemData.Transform.localPosition = new Vector3(newPos, itemData.Transform.localPosition.y,
                    itemData.Transform.localPosition.z);
                yield return null;
            }
            _movingPart.transform.localPosition = new Vector3(_movingPart.transform.localPosition.x, movingPartStartPos.y,_movingPart.transform.localPosition.z);
            _isTopOnBoard = true;
            isAngleDetected = false;
        }

        private IEnumerator SetCoefficient(float coef)
        {
            // The readout counts from 0 to coef over about 0.5 seconds, then shows the exact
            // value.
            for (float t = 0; t < 1; t += Time.deltaTime / 0.5f)
            {
                var lerp = Mathf.Lerp(0, coef, t);
                helper.GetComponentInChildren<Text>().text = lerp.ToString("0.00");
                yield return null;
            }
            helper.GetComponentInChildren<Text>().text = coef.ToString("0.00");
        }
    }
}
