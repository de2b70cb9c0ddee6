/*
 * Handles placement and selection of equipment items from pointer input every frame. Update casts
 * the camera ray twice: first against the gizmo mask, then against the default layers. A gizmo hit
 * takes priority and ends the frame. Otherwise the hit's tag decides whether the item held by
 * ItemCreatorInfo moves on the table, attaches to another item or is deleted, or whether a click
 * selects an item (ItemPointerInfo) or a plug. State changes go through SetPickableState, whose
 * observed value calls OnPickableStateChange to switch materials, collider layers, rigidbody tags
 * and physics on the item and its direct children. Constructor must run before Update does any
 * work.
 */
using GameFramework;
using System;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Default
{
    /// <summary>
    /// Контроллер управления всеми объектами оборудования
    /// </summary>
    public class ItemController : Singleton<ItemController>
    {
        /// <summary>
        /// Raised by ShowPopUps with the clicked item, after the pop-up target has been set.
        /// </summary>
        public event Action<ItemBase> OnSelectInventory;

        /// <summary>
        /// Raised by SelectPlug when a click lands on a collider tagged Plug that carries a Plug
        /// component. OnMissPlug fires when a click hits neither an item nor a plug, and on several
        /// placement paths.
        /// </summary>
        public event Action<Plug> OnSelectPlug;
        public event Action OnMissPlug;
        /// <summary>
        /// Raised in simulation mode on a mouse press that is not over a UI element, whatever the
        /// ray hit.
        /// </summary>
        public event Action OnEmptyClick;

        /// <summary>
        /// Layer 2 is Unity's built-in Ignore Raycast layer. Physics.Raycast without a mask skips
        /// it, so a held item moved there is not hit by the ray that positions it.
        /// </summary>
        private readonly int _layerIgnoreRaycast = 2;
        /// <summary>
        /// Bit mask used only by the gizmo raycast; the main raycast uses the default mask.
        /// </summary>
        private readonly int _layerMaskGizmo = 4096;

        private EItemState _itemState = EItemState.Zero;

        /// <summary>
        /// PickableTag is matched against hit.transform, which Unity resolves to the rigidbody's
        /// object when the collider has one. That is why SetRbTag changes the rigidbody tag to make
        /// an item selectable or not.
        /// </summary>
        private const string PickableTag = "Pickable";
        private const string TableTag = "Table";
        private const string PlugTag = "Plug";

        public InventoryCreator ItemCreatorInfo { get; private set; }
        public InventoryPointer ItemPointerInfo { get; private set; }

        /// <summary>
        /// Id of the item the held item was last parented to, or of the selected item; -1 after
        /// ClearPointedItemId. Comparing against it limits SetParentAndSetPosRelativeToIt to once
        /// per new target.
        /// </summary>
        public int pointedItemId;
        /// <summary>
        /// Set by Constructor; until then Update returns immediately.
        /// </summary>
        private bool _isStart;

        private bool _isFocus;
        private bool isCast;
        private bool isCastGizmo;

        /// <summary>
        /// Current placement state. Setting it through SetPickableState reaches
        /// OnPickableStateChange via OnValueChanged.
        /// </summary>
        private ObservedValue<EPickableState> _observedPickableState;
        private CameraManager _cameraManager;

        /// <summary>
        /// Marker object that DrawHitPoint moves to the latest raycast point; exposed as
        /// GoHitPoint.
        /// </summary>
        private GameObject _goHitPoint;
        private Gizmo _gizmo;
        private MouseHoverState _mouseHoverState;

        private Material _matUnplacable;
        private Material _matPlacable;

        private Ray ray;
        private Ray rayForGizmo;
        private RaycastHit hit;
        private RaycastHit gizmoHit;

        private Vector3 _cacheItemPrevPosition;
        private Quaternion _cacheItemPrevRotation;
        private Quaternion _cacheItemPrevDeltaRotation;

        private Camera _uiRaycastCam;
        private Camera _mainCam;

        /// <summary>
        /// Set by the gizmo's MovingGizmo event. While true, a mouse press does not clear the
        /// selection in Update.
        /// </summary>
        private bool _isUnableToNavigate;

        public GameObject GoHitPoint => _goHitPoint;

        private readonly int _layerDefault = 0;
        private EPickableState _cacheState;

        private bool _isPickableParentCasted;
        private bool _isPickableChildCasted;
        private bool _isStylusWasActive;

        /// <summary>
        /// True after a frame in which the ray hit the gizmo. Update uses it to reset the crosshair
        /// once the gizmo is no longer under the pointer.
        /// </summary>
        private bool _isGizmoed;

        private bool isConnectStage;
        private ItemBase m_pointedItem;
        private bool m_IsOnTable;
        private ExtendCamera m_ExtendCamera;

        void OnDisable()
        {
            // Detaches the handler added in Constructor.
            _gizmo.MovingGizmo -= MovingGizmoPhase;
        }

        private void MovingGizmoPhase(bool value)
        {
            _isUnableToNavigate = value;
        }

        private Plane _plane;

        public void Constructor(CameraManager cameraManager, Gizmo gizmo, MouseHoverState mouseHoverState)
        {
            _cameraManager = cameraManager;
            _gizmo = gizmo;
            // Gizmo drag state feeds _isUnableToNavigate, so dragging the gizmo does not deselect
            // the item.
            _gizmo.MovingGizmo += MovingGizmoPhase; ;
            _mouseHoverState = mouseHoverState;

            // Entering simulation mode drops the gizmo and pop-up targets; leaving it changes
            // nothing here.
            Singleton<SimulationManager>.Instance.OnActiveSimulation += (value) =>
            {
                if (value)
                {
                    _gizmo.SetTarget(null);
                    _gizmo.SetPopUpTarget(null);
                }
            };

            // The gizmo's delete action removes the currently selected item.
            _gizmo.OnDelete += DeleteSelectedItem;
            _isStart = true;
        }

        void Start()
        {
            _plane = new Plane(Vector3.up, Vector3.up);

            _mainCam = Camera.main;
            // The creator is added as a component on this object, while the pointer is a plain
            // object.
            ItemCreatorInfo = gameObject.AddComponent<InventoryCreator>();
            // Whenever the creator raises OnCreate, DeleteCreatedItem runs on whatever item the
            // creator holds at that moment.
            ItemCreatorInfo.OnCreate += DeleteCreatedItem;

            ItemPointerInfo = new InventoryPointer();

            // Starts at Default. The handler is subscribed after construction, so this initial
            // value never passes through OnPickableStateChange.
            _observedPickableState = new ObservedValue<EPickableState>(EPickableState.Default);
            _observedPickableState.OnValueChanged += OnPickableStateChange;

            _matUnplacable = Resources.Load<Material>("Materials/mtl_MoveOnTable");
            _matPlacable = Resources.Load<Material>("Materials/mtl_ConnectToInventory");
            // Its isItemCreatorBusy flag is refreshed each frame in Update while outside
            // simulation mode.
            m_ExtendCamera = FindObjectOfType<ExtendCamera>();
        }

        /// <summary>
        /// Uses the first touch when the platform supports touch and a finger is down; otherwise
        /// uses the mouse position.
        /// </summary>
        private Ray GetRay(Camera cam)
        {
            if (Input.touchSupported && Input.touches.Length > 0)
            {
                return cam.ScreenPointToRay(Input.touches[0].position);
            }
            else
            {
                return cam.ScreenPointToRay(Input.mousePosition);
            }
        }

        void Update()
        {
            if (!_isStart) return;

            // A held item's renderers are hidden while the pointer is over UI and shown again
            // otherwise.
            bool isOverUI = CheckIsOverUI();
            ShowHideCreatedInventory(!isOverUI);

            ray = GetRay(Camera.main);
            // The gizmo receives the same ray so it can compute drags itself.
            rayForGizmo = _gizmo.CameraRay = ray;

            // Gizmo handles are tested first with their own mask. The second cast uses the default
            // mask, so colliders on the Ignore Raycast layer are never hit by it.
            isCastGizmo = Physics.Raycast(rayForGizmo, out gizmoHit, Mathf.Infinity, _layerMaskGizmo);
            isCast = Physics.Raycast(ray, out hit, Mathf.Infinity);

            // The marker follows hit.point every frame, even when isCast is false.
            DrawHitPoint(hit);

            // The crosshair falls back to default when nothing is held or selected; later branches
            // may override it in the same frame.
            if (ItemPointerInfo.IsItemNull() && ItemCreatorInfo.IsItemNull())
            {
                _mouseHoverState.SetCrosshair(EItemStage.Default);
            }

            if (!isCastGizmo && _isGizmoed)
            {
                _isGizmoed = false;
                _mouseHoverState.SetCrosshair(EItemStage.Default);
            }

            // A ray on the gizmo wins over everything below, including the Escape check. A press
            // here starts a gizmo drag, and the frame ends.
            if (isCastGizmo)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    _gizmo.GizmoHit = gizmoHit;
                    _gizmo.IsStartMoveGizmo = true;
                }

                SetPickableState(EPickableState.Gizmo);
                return;
            }

            if (isCast)
            {
                // Editing happens only outside simulation. In simulation, a press not over UI
                // raises OnEmptyClick instead.
                if (!SimulationManager.IsEnableSimulation)
                {
                    // Branch for an item held by the creator: it follows the pointer and is
                    // placed, connected or deleted on release.
                    if (!ItemCreatorInfo.IsItemNull())
                    {
                        m_ExtendCamera.isItemCreatorBusy = true;
                        // Any selection is dropped so only the held item is being edited.
                        DeselectSelectedItem();
                        if (hit.transform.CompareTag(TableTag))
                        {
                            // Unity's Vector3 == compares approximately, so only faces pointing up
                            // within a tiny tolerance count as the table top. Table sides move the
                            // item on the plane at height 1 instead.
                            if (hit.normal == Vector3.up)
                            {
                                TranslateOnTable(hit.point);
                            }
                            else
                            {
                                TranslateInNonTableArea(1.000f);
                            }

                            // Placing needs the table's top face and no overlap reported by the
                            // held item.
                            if (!ItemCreatorInfo.CurrentItem.isOverlaping &&
                                hit.normal == Vector3.up)
                            {
                                SetPickableState(EPickableState.Placable);
                                if (Input.GetMouseButtonUp(0))
                                {
                                    // PlaceItem either keeps the item on the table or deletes it
                                    // when it cannot stay there. The OnTable state releases the
                                    // item from the creator.
                                    PlaceItem(ItemCreatorInfo.CurrentItem);
                                    DeselectSelectedItem();
                                    MissPlug();
                                    return;
                                }
                            }
                            else
                            {
                                SetPickableState(EPickableState.Unplacable);
                                // A connectable item stays held when released over an unplacable
                                // part of the table, so it can still be moved onto an item it
                                // connects to. Any other item is deleted.
                                if (Input.GetMouseButtonUp(0) && !ItemCreatorInfo.CurrentItem.isConnectable)
                                {
                                    DeleteCreatedItem();
                                    return;
                                }
                            }
                        }
                        else if (hit.transform.CompareTag(PickableTag))
                        {
                            // Gizmo and pop-ups are hidden while a held item hovers another item.
                            _gizmo.SetTarget(null);
                            _gizmo.SetPopUpTarget(null);

                            // Hits whose object maps to no item are ignored for this frame.
                            ItemBase itemBase = ItemPointerInfo.GetPointedItem(hit.transform.gameObject);
                            if (itemBase == null) return;

                            if (ItemCreatorInfo.CurrentItem.CanBeConnect(itemBase))
                            {
                                // Parenting and snapping run once per new target. The id is
                                // cleared whenever the item goes back to Placable or Unplacable,
                                // so returning to the same target snaps again.
                                if (itemBase.itemData.Id != pointedItemId)
                                {
                                    SetPickableState(EPickableState.TuneConnection);
                                    ItemCreatorInfo.CurrentItem.SetParentAndSetPosRelativeToIt(itemBase, hit);
                                    pointedItemId = itemBase.itemData.Id;
                                }

                                // The fine position along the hovered item follows the hit point
                                // every frame.
                                ItemCreatorInfo.CurrentItem.TunePosition(hit.point);

                                if (Input.GetMouseButtonUp(0))
                                {
                                    // On release, the link is made in both directions before
                                    // Connected runs, since that state clears CurrentItem.
                                    ItemCreatorInfo.CurrentItem.ItemParent = itemBase;
                                    itemBase.ItemChilds.Add(ItemCreatorInfo.CurrentItem);
                                    ItemCreatorInfo.CurrentItem.SetConnection(itemBase.itemData.Id);

                                    SetPickableState(EPickableState.Connected);
                                }
                            }
                            else
                            {
                                // Items that cannot connect to the hovered item move on the plane
                                // at height 1 and are deleted if released there.
                                TranslateInNonTableArea(1.000f);
                                if (Input.GetMouseButtonUp(0))
                                {
                                    MissPlug();
                                    DeleteCreatedItem();
                                }
                            }
                        }
                        else
                        {
                            // Any other surface is unplacable; releasing there deletes the held
                            // item.
                            SetPickableState(EPickableState.Unplacable);
                            TranslateInNonTableArea(1.000f);
                            if (Input.GetMouseButtonUp(0))
                            {
                                DeleteCreatedItem();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Nothing held: clicks select items or plugs on release.
                        m_ExtendCamera.isItemCreatorBusy = false;
                        if (Input.GetMouseButtonUp(0))
                        {
                            // For items the tag is checked on hit.transform (the rigidbody's
                            // object); for plugs it is checked on the collider.
                            if (hit.transform.CompareTag(PickableTag))
                            {
                                DeselectSelectedItem();
                                // Order matters: SelectItem sets the pointer item that ShowGizmo
                                // and ShowPopUps then read.
                                SelectItem(hit);
                                ShowGizmo(ItemPointerInfo.CurrentItem);
                                ShowPopUps(ItemPointerInfo.CurrentItem);
                            }
                            else if (hit.collider.CompareTag(PlugTag))
                            {
                                DeselectSelectedItem();
                                SelectPlug(hit.collider.GetComponent<Plug>());
                            }
                            else
                            {
                                DeselectSelectedItem();
                                MissPlug();
                            }
                        }
                    }
                }
                else if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
                {
                    OnEmptyClick?.Invoke();
                }
            }
            else
            {
                // The ray hit nothing: releasing a held item deletes it.
                if (!ItemCreatorInfo.IsItemNull() && Input.GetMouseButtonUp(0))
                {
                    DeleteCreatedItem();
                }
            }

            // A press while an item is selected clears the selection, unless the press is on UI,
            // on the gizmo (that case returned earlier), or during a gizmo drag. The later release
            // on an item reselects it in the branch above.
            if (!ItemPointerInfo.IsItemNull() && !_isUnableToNavigate && !CheckIsOverUI() &&
                !_isPickableParentCasted && !_isPickableChildCasted)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    MissPlug();
                    _gizmo.SetTarget(null);
                    _gizmo.SetPopUpTarget(null);
                    DeselectSelectedItem();
                }
            }

            // Escape discards the held item; the selection is unaffected.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                DeleteCreatedItem();
            }
        }

        /// <summary>
        /// Keeps only the rotation about Y. atan2(q.y, q.w) is half the twist angle, and (0, sin,
        /// 0, cos) rebuilds a unit quaternion from it. A 90° turn about Y, (0, 0.707, 0, 0.707),
        /// gives an angle of 45° and returns the same quaternion.
        /// </summary>
        private Quaternion GetAngleAxisY(Quaternion q)
        {
            float angle = Mathf.Atan2(q.y, q.w);
            return new Quaternion(0, Mathf.Sin(angle), 0, Mathf.Cos(angle));
        }

        /// <summary>
        /// Same extraction as GetAngleAxisY, for the Z axis.
        /// </summary>
        private Quaternion GetAngleAxisZ(Quaternion q)
        {
            float angle = Mathf.Atan2(q.z, q.w);
            return new Quaternion(0, 0, Mathf.Sin(angle), Mathf.Cos(angle));
        }

        /// <summary>
        /// Three cases count as over UI: a held mouse button on a touch-capable device with no
        /// touches; a held or just-pressed mouse button on a non-touch device; and a touch that has
        /// just begun, tested with its fingerId. A touch that is moving or stationary is not
        /// reported as over UI.
        /// </summary>
        private bool CheckIsOverUI()
        {
            if (Input.GetMouseButton(0) && Input.touchSupported && Input.touchCount == 0)
            {
                if (EventSystem.current.IsPointerOverGameObject())
                {
                    return true;
                }
            }
            else if (Input.GetMouseButton(0) || Input.GetMouseButtonDown(0))
            {
                if (!Input.touchSupported && EventSystem.current.IsPointerOverGameObject())
                {
                    return true;
                }
            }
            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses between the two materials loaded in Start. Like the other Set helpers below, it
        /// reaches the item and its ItemChilds one level deep; grandchildren are not visited.
        /// </summary>
        private void SetMaterialPlacable(ItemBase itemBase, bool value)
        {
            if (value)
            {
                itemBase.SetMaterial(_matPlacable);
                foreach (ItemBase child in itemBase.ItemChilds)
                {
                    child.SetMaterial(_matPlacable);
                }
            }
            else
            {
                itemBase.SetMaterial(_matUnplacable);
                foreach (ItemBase child in itemBase.ItemChilds)
                {
                    child.SetMaterial(_matUnplacable);
                }
            }
        }

        private void SetCollidersActive(ItemBase itemBase, bool value)
        {
            itemBase.SetActiveColliders(value);

            foreach (ItemBase child in itemBase.ItemChilds)
            {
                child.SetActiveColliders(value);
            }
        }

        /// <summary>
        /// Moving colliders to layer 2 hides them from the main raycast; layer 0 makes them
        /// hittable again.
        /// </summary>
        private void SetCollidersLayer(ItemBase itemBase, int layer)
        {
            itemBase.PutCollidersOnLayer(layer);

            foreach (ItemBase child in itemBase.ItemChilds)
            {
                child.PutCollidersOnLayer(layer);
            }
        }

        /// <summary>
        /// The rigidbody tag is what Update matches as Pickable. Untagged keeps a held item from
        /// being selected.
        /// </summary>
        private void SetRbTag(ItemBase itemBase, string rbTag)
        {
            itemBase.SetRigidbodyTag(rbTag);

            foreach (ItemBase child in itemBase.ItemChilds)
            {
                child.SetRigidbodyTag(rbTag);
            }
        }

        /// <summary>
        /// Convex mesh colliders are turned on while an item is being moved and off once it is
        /// placed or connected.
        /// </summary>
        private void SetMeshColConvex(ItemBase itemBase, bool value)
        {
            itemBase.SetMeshCollidersConvex(value);

            foreach (ItemBase child in itemBase.ItemChilds)
            {
                child.SetMeshCollidersConvex(value);
            }
        }

        private void SetSourceMaterials(ItemBase itemBase)
        {
            itemBase.SetSourceMaterials();

            foreach (ItemBase child in itemBase.ItemChilds)
            {
                child.SetSourceMaterials();
            }
        }

        /// <summary>
        /// All state changes go through here so that OnPickableStateChange runs through the
        /// observed value.
        /// </summary>
        private void SetPickableState(EPickableState state)
        {
            _observedPickableState.Value = state;
        }

        /// <summary>
        /// Applies a state's side effects to the held item if there is one, otherwise to the
        /// selected item.
        /// </summary>
        private void OnPickableStateChange(EPickableState pickableState)
        {
            switch (pickableState)
            {
                case EPickableState.Default:

                    if (ItemPointerInfo.IsItemNull() &&
                        ItemCreatorInfo.IsItemNull())
                    {
                        _mouseHoverState.SetCrosshair(EItemStage.Default);
                    }
                    break;

                case EPickableState.Placable:
                    // The placable material is used only if the item may stay on the table;
                    // otherwise the unplacable material shows even over a free spot.
                    if (!ItemCreatorInfo.IsItemNull())
                    {
                        SetMaterialPlacable(ItemCreatorInfo.CurrentItem, ItemCreatorInfo.CurrentItem.itemData.CanStayOnTable);

                        SetCollidersLayer(ItemCreatorInfo.CurrentItem, _layerIgnoreRaycast);

                        SetRbTag(ItemCreatorInfo.CurrentItem, "Untagged");

                        // Reparenting to the dynamic root undoes any parenting done while hovering
                        // a connectable item.
                        ItemCreatorInfo.CurrentItem.itemData.Transform.parent = DynamicRoot.Instance.DynamicRootTransform;
                        // Cleared so the next hover over an item parents and snaps again.
                        ClearPointedItemId();
                    }
                    else if (!ItemPointerInfo.IsItemNull())
                    {
                        // For a moved selected item: collision checks on, convex colliders, and a
                        // non-kinematic but fully frozen rigidbody.
                        ItemPointerInfo.CurrentItem.ActivateCollisionCheck();
                        SetCollidersLayer(ItemPointerInfo.CurrentItem, _layerIgnoreRaycast);
                        SetMeshColConvex(ItemPointerInfo.CurrentItem, true);
                        ItemPointerInfo.CurrentItem.itemData.Rigidbody.constraints = RigidbodyConstraints.FreezeAll;
                        ItemPointerInfo.CurrentItem.itemData.Rigidbody.isKinematic = false;

                        SetMaterialPlacable(ItemPointerInfo.CurrentItem, ItemPointerInfo.CurrentItem.itemData.CanStayOnTable);
                    }

                    _gizmo.SetTarget(null);
                    _gizmo.SetPopUpTarget(null);

                    _mouseHoverState.SetCrosshair(EItemStage.PlacableArea);

                    break;
                case EPickableState.Unplacable:
                    if (!ItemCreatorInfo.IsItemNull())
                    {
                        // Same as Placable, except the unplacable material is always used.
                        SetMaterialPlacable(ItemCreatorInfo.CurrentItem, false);
                        SetCollidersLayer(ItemCreatorInfo.CurrentItem, _layerIgnoreRaycast);
                        SetRbTag(ItemCreatorInfo.CurrentItem, "Untagged");
                        ItemCreatorInfo.CurrentItem.itemData.Transform.parent = DynamicRoot.Instance.DynamicRootTransform;
                        ClearPointedItemId();
                    }
                    else if (!ItemPointerInfo.IsItemNull())
                    {
                        ItemPointerInfo.CurrentItem.ActivateCollisionCheck();
                        SetCollidersLayer(ItemPointerInfo.CurrentItem, _layerIgnoreRaycast);
                        SetMeshColConvex(ItemPointerInfo.CurrentItem, true);
                        ItemPointerInfo.CurrentItem.itemData.Rigidbody.constraints = RigidbodyConstraints.FreezeAll;
                        ItemPointerInfo.CurrentItem.itemData.Rigidbody.isKinematic = false;

                        SetMaterialPlacable(ItemPointerInfo.CurrentItem, false);
                    }

                    _gizmo.SetTarget(null);
                    _gizmo.SetPopUpTarget(null);
                    _mouseHoverState.SetCrosshair(EItemStage.UnplacableArea);
                    break;
                case EPickableState.OnTable:

                    // Finishes placement: kinematic body, default layer so the item can be hit and
                    // selected again, and original materials.
                    if (!ItemCreatorInfo.IsItemNull())
                    {
                        ItemCreatorInfo.CurrentItem.lastState = EPickableState.OnTable;

                        ItemCreatorInfo.CurrentItem.itemData.Rigidbody.isKinematic = true;
                        ItemCreatorInfo.CurrentItem.itemData.Rigidbody.constraints = RigidbodyConstraints.None;

                        SetCollidersLayer(ItemCreatorInfo.CurrentItem, _layerDefault);

                        SetMeshColConvex(ItemCreatorInfo.CurrentItem, false);

                        SetSourceMaterials(ItemCreatorInfo.CurrentItem);

                        ItemCreatorInfo.CurrentItem.DeactivateCollisionCheck();
                        // Clearing CurrentItem leaves the item in the scene, and DeleteCreatedItem
                        // no longer affects it.
                        ItemCreatorInfo.CurrentItem = null;
                    }
                    else if (!ItemPointerInfo.IsItemNull())
                    {
                        ItemPointerInfo.CurrentItem.itemData.Rigidbody.isKinematic = true;

                        ItemPointerInfo.CurrentItem.itemData.Rigidbody.constraints = RigidbodyConstraints.None;

                        SetCollidersLayer(ItemPointerInfo.CurrentItem, _layerDefault);

                        SetMeshColConvex(ItemPointerInfo.CurrentItem, false);

                        SetSourceMaterials(ItemPointerInfo.CurrentItem);

                        ItemPointerInfo.CurrentItem.DeactivateCollisionCheck();
                    }

                    _mouseHoverState.SetCrosshair(EItemStage.Default);

                    break;

                case EPickableState.TuneConnection:

                    if (!ItemCreatorInfo.IsItemNull())
                    {
                        // Hovering a compatible item shows the placable material regardless of
                        // CanStayOnTable.
                        SetMaterialPlacable(ItemCreatorInfo.CurrentItem, true);
                    }

                    _mouseHoverState.SetCrosshair(EItemStage.Connection);

                    break;

                case EPickableState.Connected:

                    if (!ItemCreatorInfo.IsItemNull())
                    {
                        // Tagging the item Pickable makes it selectable by a later click.
                        SetRbTag(ItemCreatorInfo.CurrentItem, PickableTag);

                        ItemCreatorInfo.CurrentItem.itemData.Rigidbody.isKinematic = true;
                        ItemCreatorInfo.CurrentItem.itemData.Rigidbody.constraints = RigidbodyConstraints.None;

                        ItemCreatorInfo.CurrentItem.lastState = EPickableState.Connected;

                        SetCollidersLayer(ItemCreatorInfo.CurrentItem, _layerDefault);

                        SetCollidersActive(ItemCreatorInfo.CurrentItem, true);

                        SetMeshColConvex(ItemCreatorInfo.CurrentItem, false);

                        SetSourceMaterials(ItemCreatorInfo.CurrentItem);

                        ItemCreatorInfo.CurrentItem.OnConnected();

                        // The creator releases the item, and the pointed id resets for the next
                        // held item.
                        ItemCreatorInfo.CurrentItem = null;
                        ClearPointedItemId();
                    }

                    _mouseHoverState.SetCrosshair(EItemStage.Default);

                    break;

                case EPickableState.Gizmo:
                    _isGizmoed = true;
                    _mouseHoverState.SetCrosshair(EItemStage.Gizmo);
                    break;

                // These states only record the value; they cause no side effects here.
                case EPickableState.DeleteCreatedInventory:
                    break;

                case EPickableState.Transform:
                    break;

                case EPickableState.Property:
                    break;

                case EPickableState.Erase:
                    break;

                case EPickableState.Deselect:
                    break;

            }
        }

        /// <summary>
        /// -1 marks that no item is pointed at.
        /// </summary>
        private void ClearPointedItemId()
        {
            pointedItemId = -1;
        }

        /// <summary>
        /// Snaps the held item to a point on the table top and marks it placable. Overlap can still
        /// switch it to Unplacable later in Update.
        /// </summary>
        private void TranslateOnTable(Vector3 position)
        {
            if (ItemCreatorInfo.CurrentItem == null) return;
            ItemCreatorInfo.CurrentItem.SetPositionOnTable(position);
            SetPickableState(EPickableState.Placable);
        }

        private void TranslateInSpace(ItemBase itemBase, Vector3 position, Quaternion rotation)
        {
            if (itemBase == null) return;
            itemBase.SetPositionInSpace(position, rotation);
        }

        /// <summary>
        /// Moves the held item, at height 1, to where the ray crosses the plane y = yPosOfPlane,
        /// then clamps it to z in [-4, 4] and x in [-6, 6]. The z clamp also writes
        /// rayTargetPoint.z so the x clamp keeps it. A crossing at (7, 1, 5) places the item at (7,
        /// 1, 5), then (7, 1, 4), then (6, 1, 4). The clamps read the item's transform after each
        /// SetPositionOnTable call, and the method always ends in Unplacable.
        /// </summary>
        private void TranslateInNonTableArea(float yPosOfPlane)
        {
            if (ItemCreatorInfo.CurrentItem == null) return;

            Vector3 rayTargetPoint = GetPlaneIntersection(yPosOfPlane);
            ItemCreatorInfo.CurrentItem.SetPositionOnTable(new Vector3(rayTargetPoint.x, 1, rayTargetPoint.z));
            if (ItemCreatorInfo.CurrentItem.transform.position.z <= -4)
            {
                rayTargetPoint.z = -4;
                ItemCreatorInfo.CurrentItem.SetPositionOnTable(new Vector3(rayTargetPoint.x, 1, -4));
            }
            else if (ItemCreatorInfo.CurrentItem.transform.position.z >= 4)
            {
                rayTargetPoint.z = 4;
                ItemCreatorInfo.CurrentItem.SetPositionOnTable(new Vector3(rayTargetPoint.x, 1, 4));
            }

            if (ItemCreatorInfo.CurrentItem.transform.position.x <= -6)
            {
                ItemCreatorInfo.CurrentItem.SetPositionOnTable(new Vector3(-6, 1, rayTargetPoint.z));
            }
            else if (ItemCreatorInfo.CurrentItem.transform.position.x >= 6)
            {
                ItemCreatorInfo.CurrentItem.SetPositionOnTable(new Vector3(6, 1, rayTargetPoint.z));
            }
            SetPickableState(EPickableState.Unplacable);
        }

        /// <summary>
        /// Intersects the current ray with the horizontal plane at yPosOfPlane by scaling the
        /// direction so its y is 1. Origin (0, 5, -10) with direction (0, -0.5, 0.5) gives (0, 1,
        /// -1) times 5 - 1 = 4, so the result is (0, 5, -10) - (0, 4, -4) = (0, 1, -6).
        /// </summary>
        private Vector3 GetPlaneIntersection(float yPosOfPlane)
        {
            float rayLength = ray.origin.y - yPosOfPlane;
            Vector3 normalizedRay = (ray.direction / ray.direction.y);
            return ray.origin - normalizedRay * rayLength;
        }

        /// <summary>
        /// A null item does nothing.
        /// </summary>
        private void PlaceItem(ItemBase itemBase)
        {
            if (itemBase != null && itemBase.itemData.CanStayOnTable)
            {
                SetPickableState(EPickableState.OnTable);
            }
            else if (itemBase != null && !itemBase.itemData.CanStayOnTable)
            {
                DeleteCreatedItem();
            }
        }

        /// <summary>
        /// Same connection logic as the Pickable branch of Update, except that TuneConnection is
        /// set on every call rather than only for a new target.
        /// </summary>
        private void ConnectItemsByRaycast(RaycastHit hit)
        {
            ItemBase itemBase = ItemPointerInfo.GetPointedItem(hit.transform.gameObject);
            if (itemBase == null) return;

            if (ItemCreatorInfo.CurrentItem.CanBeConnect(itemBase))
            {
                SetPickableState(EPickableState.TuneConnection);

                if (itemBase.itemData.Id != pointedItemId)
                {
                    ItemCreatorInfo.CurrentItem.SetParentAndSetPosRelativeToIt(itemBase, hit);
                    pointedItemId = itemBase.itemData.Id;
                }

                if (Input.GetMouseButtonUp(0))
                {
                    ItemCreatorInfo.CurrentItem.ItemParent = itemBase;
                    itemBase.ItemChilds.Add(ItemCreatorInfo.CurrentItem);

                    ItemCreatorInfo.CurrentItem.SetConnection(itemBase.itemData.Id);

                    SetPickableState(EPickableState.Connected);
                }
            }
            else
            {
                TranslateInNonTableArea(1.000f);
                if (Input.GetMouseButtonUp(0))
                {
                    MissPlug();
                    DeleteCreatedItem();
                }
            }
        }

        /// <summary>
        /// Replaces any current pointer item. If the hit object maps to no item, pointedItemId
        /// keeps its previous value.
        /// </summary>
        private void SelectItem(RaycastHit hit)
        {
            if (!ItemPointerInfo.IsItemNull())
            {
                ItemPointerInfo.SetNullPointerItem();
            }
            ItemPointerInfo.SetPointerItem(hit.transform.gameObject);
            if (ItemPointerInfo.IsItemNull()) return;

            pointedItemId = ItemPointerInfo.CurrentItem.itemData.Id;
        }

        private void ShowGizmo(ItemBase itemBase)
        {
            // Items with Id 105 get no gizmo; a null item is left out by the check below.
            if (itemBase != null && itemBase.itemData.Id == 105) return;
            // Gizmo axes follow the item's DirAxis and RotAxis. Nothing is shown in simulation
            // mode or for an item queued for destroy.
            if (!SimulationManager.IsEnableSimulation &&
                itemBase != null && !itemBase.IsQueuedForDestroy)
            {
                _gizmo.SetTarget(itemBase.itemData.Transform);
                _gizmo.SetActiveDirAxis(itemBase.itemData.DirAxis);
                _gizmo.SetActiveRotAxis(itemBase.itemData.RotAxis);
            }
        }

        private void ShowPopUps(ItemBase itemBase)
        {
            if (itemBase != null && itemBase.itemData.Id == 105) return;
            // Same filters as ShowGizmo; OnSelectInventory fires only when the pop-up target is
            // set.
            if (!SimulationManager.IsEnableSimulation &&
                itemBase != null && !itemBase.IsQueuedForDestroy)
            {
                _gizmo.SetPopUpTarget(itemBase.itemData.Transform);
                OnSelectInventory?.Invoke(itemBase);
            }
        }

        /// <summary>
        /// Restores the selected item's own materials (not its children's) and clears the pointer,
        /// the id and the gizmo targets. Does nothing when nothing is selected.
        /// </summary>
        public void DeselectSelectedItem()
        {
            if (!ItemPointerInfo.IsItemNull())
            {
                ItemPointerInfo.CurrentItem.SetSourceMaterials();

                ItemPointerInfo.SetNullPointerItem();
                ClearPointedItemId();
                _gizmo.SetTarget(null);
                _gizmo.SetPopUpTarget(null);
            }
        }

        /// <summary>
        /// Removes the held item through the creator and records DeleteCreatedInventory, whose case
        /// in OnPickableStateChange does nothing.
        /// </summary>
        public void DeleteCreatedItem()
        {
            if (ItemCreatorInfo.IsItemNull()) return;
            ItemCreatorInfo.Delete(ItemCreatorInfo.CurrentItem);
            ItemCreatorInfo.CurrentItem = null;

            SetPickableState(EPickableState.DeleteCreatedInventory);
        }

        /// <summary>
        /// Setting IsQueuedForDestroy first keeps ShowGizmo and ShowPopUps from targeting the item.
        /// The creator's Delete also removes items that were selected rather than held.
        /// </summary>
        public void DeleteSelectedItem()
        {
            if (ItemPointerInfo.IsItemNull()) return;
            ItemPointerInfo.CurrentItem.IsQueuedForDestroy = true;
            _gizmo.SetTarget(null);
            _gizmo.SetPopUpTarget(null);
            ItemCreatorInfo.Delete(ItemPointerInfo.CurrentItem);
            ItemPointerInfo.SetNullPointerItem();
            ClearPointedItemId();
        }

        /// <summary>
        /// Creates the HitPoint marker under the dynamic root on first use, then moves it to the
        /// latest hit and draws its three axes as Debug.DrawRay debug lines.
        /// </summary>
        private void DrawHitPoint(RaycastHit hit)
        {
            if (_goHitPoint == null)
            {
                _goHitPoint = new GameObject("HitPoint");
                _goHitPoint.transform.parent = DynamicRoot.Instance.DynamicRootTransform;
            }

            _goHitPoint.transform.position = hit.point;

            Debug.DrawRay(_goHitPoint.transform.position, _goHitPoint.transform.up * 0.1f, Color.green);
            Debug.DrawRay(_goHitPoint.transform.position, _goHitPoint.transform.right * 0.1f, Color.red);
            Debug.DrawRay(_goHitPoint.transform.position, _goHitPoint.transform.forward * 0.1f, Color.blue);
        }

        private void SelectPlug(Plug plug)
        {
            if (plug != null)
            {
                OnSelectPlug?.Invoke(plug);
            }
        }

        private void MissPlug()
        {
            OnMissPlug?.Invoke();
        }

        /// <summary>
        /// Toggles the held item's renderers, and the selected item's renderers only while
        /// _isPickableParentCasted is set.
        /// </summary>
        private void ShowHideCreatedInventory(bool value)
        {
            if (!ItemCreatorInfo.IsItemNull())
            {
                ItemCreatorInfo.CurrentItem.SetRendererEnabled(value);
            }

            if (!ItemPointerInfo.IsItemNull() && _isPickableParentCasted)
            {
                ItemPointerInfo.CurrentItem.SetRendererEnabled(value);
            }
        }
    }
}
