/*
 * Defines an abstract scene item that, on Awake, finds its named child roots (Meshes, Colliders,
 * Pivots, Connectors, Childs, AnchorUI) and caches their renderers, materials, colliders and
 * transforms in itemData, which nearly every other method reads. Placement methods subtract a
 * chosen pivot's local position from a target, and parenting attaches the item under another
 * item's Childs container. Material swaps and restores walk the renderers in the order Awake
 * captured them and recurse into ItemChilds. SaveItemState must run before LoadItemState, the
 * pause flag is static and shared by every item, and MoveTo records the area it lands on, which
 * GetInventoryActions reads to offer buttons.
 */
using Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Pixeye.Actors;
using UnityEngine;
using UnityEngine.Serialization;

namespace Default
{
    public abstract class ItemBase : Actor
    {
        /// <summary>
        /// Only when this is set does SaveItemState capture a parent transform and LoadItemState
        /// reparent to it.
        /// </summary>
        [HideInInspector]
        public ItemBase ItemParent;
        /// <summary>
        /// SetMaterial and SetSourceMaterials recurse into these items, Awake makes their mesh
        /// colliders convex, and SetRigidbodyTag tags them instead of this item.
        /// </summary>
        [HideInInspector]
        public List<ItemBase> ItemChilds = new List<ItemBase>();
        [FoldoutGroup("ItemSettings")]
        [FormerlySerializedAs("InventorySettings")]
        public ItemDataSettings itemData = new ItemDataSettings();

        /// <summary>
        /// Names of child roots searched under this item; Meshes and Childs are found with First,
        /// so a missing one throws during Awake.
        /// </summary>
        private const string Meshes = "Meshes";
        private const string Colliders = "Colliders";
        private const string Connectors = "Connectors";
        private const string Pivots = "Pivots";
        private const string Childs = "Childs";
        private const string AnchorUI = "AnchorUI";

        // A place for holding temporary values between the item's state saves.
        private SaveSettings _saveSettings;

        [HideInInspector]
        public bool isOverlaping;
        /// <summary>
        /// Written by CanBeConnect as a side effect, so it reflects the last parent checked.
        /// </summary>
        [HideInInspector]
        public bool isConnectable;

        [HideInInspector]
        public EPickableState lastState = EPickableState.Pickable;
        public List<IItemAction> InventoryAct { get; set; }
        #region Protection
        public bool IsQueuedForDestroy { get; set; }
        protected bool IsEnableSimulation { get; set; }
        /// <summary>
        /// Static, so pausing or resuming through any item changes it for all items.
        /// </summary>
        protected static bool IsPauseSimulation { get; set; }

        private List<ContactPoint> _contactPoints;

        // The value of the time scale when the item awakes unpaused.
        private float _consTimeScale;

        /// <summary>
        /// World position of pivot 0, set by SetPositionOnTable; it stays the zero vector if that
        /// was never called, and MoveTo(Vector3) then sends the item to the origin.
        /// </summary>
        private Vector3 _initPosition;

        /// <summary>
        /// Set when MoveTo(IHasPlaceableArea) finishes and cleared when MoveTo(Vector3) finishes;
        /// GetInventoryActions uses it to decide which buttons to offer.
        /// </summary>
        [HideInInspector]
        private IHasPlaceableArea placeableAreaSocket;

        /// <summary>
        /// Static array shared by every item, sized from LayerKernel.Settings.SizeEntities when the
        /// type is first initialized.
        /// </summary>
        [HideInInspector]
        public static ItemBase[] Storage = new ItemBase[LayerKernel.Settings.SizeEntities];
        #endregion
        #region Events
        public event Action OnConnect;
        #endregion
        #region Mono
        private void Awake()
        {
            // Transform and Rigidbody are cached first because placement, MoveTo and the
            // simulation code read them through itemData.
            itemData.Transform = transform;
            itemData.Rigidbody = GetComponent<Rigidbody>();

            InitRenderersAndMaterials(Meshes);
            
            itemData.Colliders = GetColliders(Colliders);
            
            itemData.Pivots = GetInventoryComnponents<Transform>(Pivots);
            itemData.Connectors = GetInventoryComnponents<Transform>(Connectors);
            itemData.ChildsContainer = GetComponentsInChildren<Transform>().First(x => x.name == Childs);
            // Unlike the Childs lookup, a missing AnchorUI is allowed and leaves the field null.
            itemData.AnchorUI = GetComponentsInChildren<Transform>().FirstOrDefault(x => x.name == AnchorUI);

            _saveSettings = new SaveSettings();

            // Captured here so PauseSimulation(false) has a value to restore; an item that awakes
            // while the simulation is paused takes the engine's normal scale, not the paused one.
            _consTimeScale = IsPauseSimulation ? 1f : Time.timeScale;

            // Unity does not support non-convex MeshColliders on a non-kinematic Rigidbody, so
            // convex is switched on before any physics runs.
            SetMeshCollidersConvex(true);

            foreach (var item in ItemChilds)
            {
                item.SetMeshCollidersConvex(true);
            }
        }
        public override void HandleEnable()
        {
            base.HandleEnable();
        }
        #endregion
        #region Methods
        public virtual void Initialize()
        {

        }
        public virtual void OnConnected()
        {

        }
        
        /// <summary>
        /// MeshRenderers win: skinned renderers are only looked up when the Meshes root has no
        /// MeshRenderer, so SkinnedMeshRenderers stays null otherwise. Materials are flattened in
        /// renderer order, for example renderer A with 2 slots and B with 1 gives [A0, A1, B0].
        /// Reading .materials gives each renderer its own material instances, and these are what
        /// SetSourceMaterials later puts back.
        /// </summary>
        private void InitRenderersAndMaterials(string nameRoot)
        {
            var root = GetComponentsInChildren<Transform>()
                .Where(m => m.name == nameRoot).First();
            itemData.MeshRenderers = root.GetComponentsInChildren<MeshRenderer>();
            var listMats = new List<Material>();
            if (itemData.MeshRenderers.Length == 0)
            {
                itemData.SkinnedMeshRenderers = root.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (var i = 0; i < itemData.SkinnedMeshRenderers.Length; i++)
                {
                    foreach (var mat in itemData.SkinnedMeshRenderers[i].materials)
                    {
                        listMats.Add(mat);
                    }
                }
            }
            else
            {
                for (var i = 0; i < itemData.MeshRenderers.Length; i++)
                {
                    foreach (var mat in itemData.MeshRenderers[i].materials)
                    {
                        listMats.Add(mat);
                    }
                }
            }
            itemData.Materials = listMats.ToArray();
        }
        /// <summary>
        /// Fills every slot of every renderer with the one material while keeping each renderer's
        /// slot count, which SetSourceMaterials relies on to map slots back. The originals stay in
        /// itemData.Materials.
        /// </summary>
        public void SetMaterial(Material material)
        {
            if (itemData.MeshRenderers.Length != 0)
            {
                for (var i = 0; i < itemData.MeshRenderers.Length; i++)
                {
                    var mats = new Material[itemData.MeshRenderers[i].materials.Length];
                    for (var j = 0; j < itemData.MeshRenderers[i].materials.Length; j++)
                    {
                        mats[j] = material;
                    }
                    itemData.MeshRenderers[i].materials = mats;
                }
            }
            else
            {
                for (var i = 0; i < itemData.SkinnedMeshRenderers.Length; i++)
                {
                    var mats = new Material[itemData.SkinnedMeshRenderers[i].materials.Length];
                    for (var j = 0; j < itemData.SkinnedMeshRenderers[i].materials.Length; j++)
                    {
                        mats[j] = material;
                    }
                    itemData.SkinnedMeshRenderers[i].materials = mats;
                }
            }

            foreach (var item in ItemChilds)
            {
                item.SetMaterial(material);
            }
        }

        public void SetRendererEnabled(bool value)
        {
        }
        /// <summary>
        /// counterMats walks the flat itemData.Materials array in step with the renderers. With A
        /// having 2 slots and B having 1, A receives Materials[0..1], the counter becomes 2, and B
        /// receives Materials[2]. This only lines up while slot counts match what Awake saw.
        /// </summary>
        public void SetSourceMaterials()
        {
            int counterMats = 0;
            if (itemData.MeshRenderers.Length != 0)
            {
                for (var i = 0; i < itemData.MeshRenderers.Length; i++)
                {
                    if (itemData.MeshRenderers[i].materials != null)
                    {
                        Material[] mats = new Material[itemData.MeshRenderers[i].materials.Length];
                        Material[] materials = itemData.Materials.Skip(counterMats).Take(mats.Length).ToArray();
                        for (var j = 0; j < itemData.MeshRenderers[i].materials.Length; j++)
                        {
                            mats[j] = materials[j];
                        }
                        itemData.MeshRenderers[i].materials = mats;

                        counterMats += itemData.MeshRenderers[i].materials.Length;
                    }
                    
                }
            }
            else
            {
                for (int i = 0; i < itemData.SkinnedMeshRenderers.Length; i++)
                {
                    if (itemData.SkinnedMeshRenderers[i].materials != null)
                    {
                        Material[] mats = new Material[itemData.SkinnedMeshRenderers[i].materials.Length];
                        Material[] materials = itemData.Materials.Skip(counterMats).Take(mats.Length).ToArray();
                        for (var j = 0; j < itemData.SkinnedMeshRenderers[i].materials.Length; j++)
                        {
                            mats[j] = materials[j];
                        }
                        itemData.SkinnedMeshRenderers[i].materials = mats;
                        counterMats += itemData.SkinnedMeshRenderers[i].materials.Length;
                    }
                }
            }

            foreach (var item in ItemChilds)
            {
                item.SetSourceMaterials();
            }
        }

        /// <summary>
        /// Subtracts the pivot's local position from the target, so with pivot (0, 0.1, 0) and
        /// target (1, 0, 0) the item goes to (1, -0.1, 0). Rotation is reset because the offset is
        /// not rotated.
        /// </summary>
        public void SetPosition(int indexPivot, Vector3 position)
        {
            itemData.Transform.localPosition =
                 position - itemData.Pivots[indexPivot].localPosition;
            itemData.Transform.localRotation = Quaternion.identity;         
        }
        /// <summary>
        /// Same offset as SetPosition, but the pivot offset is not rotated by the given rotation,
        /// so a non-identity rotation moves the pivot away from the target point.
        /// </summary>
        public virtual void SetPositionAndRotation(int indexPivot, Vector3 position, Quaternion rotation) 
        {
            itemData.Transform.localPosition =
                position - itemData.Pivots[indexPivot].localPosition;
            itemData.Transform.localRotation = rotation;
        }
        public virtual void SetPositionOnTable(Vector3 position)
        {
            // Pivot 0 is the table contact point; its world position is remembered as the place
            // MoveTo returns the item to.
            SetPosition(0, position);
            _initPosition = itemData.Pivots[0].position;
        }
        /// <summary>
        /// Pivot 0 places the item in space, while pivot 1 places it against other objects, so
        /// items using SetPositionToObjects need at least two pivots.
        /// </summary>
        public void SetPositionInSpace(Vector3 position, Quaternion rotation) => SetPositionAndRotation(0, position, rotation);
        public void SetPositionToObjects(Vector3 position) => SetPosition(1, position);

        public virtual void TunePosition(Vector3 position) { }
        public virtual void TunePosition(Transform transRoot) { }
        public virtual void TunePosition(ItemDataSettings parentItemDataSettings) { }

        /// <summary>
        /// Uses only the first renderer's world-space bounds centre, not the union of all
        /// renderers; it throws if the item has no renderer of either kind.
        /// </summary>
        public virtual Vector3 CenterItem
        {
            get {
                Vector3 center= Vector3.zero;
                if (itemData.MeshRenderers.Length == 0)
                {
                    center = itemData.SkinnedMeshRenderers[0].bounds.center;
                }
                else
                {
                    center = itemData.MeshRenderers[0].bounds.center;
                }
                
                return center;
            }          
        }

        /// <summary>
        /// True only when the parent's Id appears in itemData.parentId; a null list gives false.
        /// The result is also stored in isConnectable.
        /// </summary>
        public virtual bool CanBeConnect(ItemBase parentInventory)
        {
            var result = false;

            if (itemData.parentId != null)
            {
                foreach (var id in itemData.parentId)
                {
                    if (id == parentInventory.itemData.Id)
                    {
                        result = true;
                        break;
                    }
                }
            }
            isConnectable = result;
            return result;
        }


        /// <summary>
        /// worldPositionStays is false, so local coordinates are kept under the new parent; pivot 1
        /// is then put on the first connector's local position, so connectors must not be empty.
        /// </summary>
        public virtual void SetParerntRelativePointerItem(ItemBase inventory, Transform[] connectors)
        {
            itemData.Transform.SetParent(inventory.itemData.ChildsContainer, false);
             SetPosition(1, connectors[0].localPosition);
        }

        /// <summary>
        /// Attaches under the other item's Childs container and lines pivot 1 up with that item's
        /// first connector.
        /// </summary>
        public virtual void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            itemData.Transform.SetParent(itemBase.itemData.ChildsContainer, false);
            SetPosition(1, itemBase.itemData.Connectors[0].localPosition);
        }
        public virtual void SetConnection(int inventoryId)
        {
            // OnConnect subscribers run synchronously before this method returns.
            OnConnect?.Invoke();
        }
        /// <summary>
        /// Stores local values, so LoadItemState must restore them under the same parent to land in
        /// the same world place.
        /// </summary>
        public void SaveItemState()
        {
            _saveSettings.position = itemData.Transform.localPosition;
            _saveSettings.rotation = itemData.Transform.localRotation;

            if (ItemParent != null)
            {
                _saveSettings.parentTransform = ItemParent.itemData.ChildsContainer;
            }
        }
        /// <summary>
        /// Restores the transform and zeroes every blend shape weight on skinned renderers. The
        /// null check matters because SkinnedMeshRenderers is never assigned when the item has
        /// MeshRenderers.
        /// </summary>
        public void LoadItemState()
        {
            
            if (ItemParent != null)
            {
                itemData.Transform.parent = _saveSettings.parentTransform;
            }
            itemData.Transform.localPosition = _saveSettings.position;
            itemData.Transform.localRotation = _saveSettings.rotation;
            
            if (itemData.SkinnedMeshRenderers != null)
            {
                for (int i = 0; i < itemData.SkinnedMeshRenderers.Length; i++)
                {
                    for (int j = 0; j < itemData.SkinnedMeshRenderers[i].sharedMesh.blendShapeCount; j++)
                    {
                        itemData.SkinnedMeshRenderers[i].SetBlendShapeWeight(j, 0f);
                    }
                    
                }
            }
        }
        
        /// <summary>
        /// Clears the static pause flag for every item, and marks only this item's simulation as
        /// enabled.
        /// </summary>
        public virtual void EnableSimulation() { IsPauseSimulation = false; IsEnableSimulation = true; }
        /// <summary>
        /// Time.timeScale is global, so pausing freezes the whole game. Resuming restores the value
        /// this item captured in Awake, so the scale the game returns to depends on which item
        /// calls it.
        /// </summary>
        public virtual void PauseSimulation(bool value) { 
            IsPauseSimulation = value;
            if (value)
            {
                // Stops the game 
                // in a way, that no other object are affected
                Time.timeScale = 0.00000001f;
            }
            else
            {
                // Continue the game
                Time.timeScale = _consTimeScale;
            }
        }
        public virtual void DisableSimulation() { IsPauseSimulation = false; IsEnableSimulation = false; }

        /// <summary>
        /// Affects only colliders found under the Colliders root in Awake, not those of child
        /// items.
        /// </summary>
        public void SetActiveColliders(bool value)
        {
            foreach (var item in itemData.Colliders)
            {
                item.enabled = value;
            }
        }

        public void SetRigidbodyTag(string tag)
        {
            foreach (var item in ItemChilds)
            {
                item.gameObject.tag = tag;
            }
        }
        /// <summary>
        /// Searches for a child named like this GameObject. RemoveAt(0) drops that root, because
        /// GetComponentsInChildren lists the root transform first.
        /// </summary>
        public void SetMeshCollidersConvex(bool value)
        {
            var childs = transform.FindChildTransform(name).GetComponentsInChildren<Transform>().ToList();
            childs.RemoveAt(0);

            var meshColliders = new List<MeshCollider>();
            foreach (var item in childs)
            {
                if (item.GetComponent<MeshCollider>() != null)
                    meshColliders.Add(item.GetComponent<MeshCollider>());
            }

            if (meshColliders == null) return;
            foreach (var item in meshColliders)
            {
                item.convex = value;
            }
        }
        /// <summary>
        /// Moves the GameObjects holding the cached colliders, which can be nested below other
        /// objects under the Colliders root.
        /// </summary>
        public void PutCollidersOnLayer(int layer)
        {
            foreach (var item in itemData.Colliders)
            {
                item.gameObject.layer = layer;
            }
        }
        public virtual void MakeJoint() { }
        /// <summary>
        /// Builds a new list on each call, which is also stored in InventoryAct; it stays empty
        /// while simulation is disabled. The return button needs a placeable area from an earlier
        /// MoveTo and a ComponentMass. The pick button is offered only while the item is not on a
        /// Weigher and its created inventories include one.
        /// </summary>
        public virtual List<IItemAction> GetInventoryActions()
        {
            InventoryAct = new List<IItemAction>();

            if (IsEnableSimulation)
            {
                string pickText = LocalizationSettings.GetLocalizedString(5015);
                string repostText = LocalizationSettings.GetLocalizedString(5034);
                if ((placeableAreaSocket != null) && entity.Has<Sandbox.Scripts.Actors.ComponentMass>())
                {
                    InventoryAct.Add(new ButtonItemFactory(repostText, () =>
                    {
                        MoveTo(_initPosition);
                    }));
                }

                if (!(placeableAreaSocket is Items.Molecular.Weigher))
                {

                    //If have inventory Weigher.
                    if (itemData.CreatedInventory.GetInventory((int)Inventories.Molecular.Weight) is Items.Molecular.Weigher weigher
                        && entity.Has<Sandbox.Scripts.Actors.ComponentMass>())
                    {
                        if (weigher.componentWeigher.objectsOn.Count == 0)
                        {
                            InventoryAct.Add(new ButtonItemFactory(pickText, () =>
                            {
                                // Detaches the item from its current parent before the tween, so
                                // the move is not affected by the old parent's transform.
                                transform.SetParent(DynamicRoot.Instance.DynamicRootTransform);
                                MoveTo(weigher);
                            }));
                        }
                        else
                        {
                            // When the weigher is occupied, every item on it is first sent back to
                            // its own table position, and then this item moves on.
                            InventoryAct.Add(new ButtonItemFactory(pickText, () =>
                            {
                                foreach (ItemBase item in weigher.componentWeigher.objectsOn)
                                {
                                    item.MoveTo(item._initPosition);
                                }
                                transform.SetParent(DynamicRoot.Instance.DynamicRootTransform);
                                MoveTo(weigher);
                            }));
                        }
                    }
                }

            }

            return InventoryAct;
        }
        #endregion
        #region Utilites
        /// <summary>
        /// Collects at most one T per descendant of the named root, excluding the root itself, in
        /// hierarchy order; this order is the pivot and connector index used elsewhere.
        /// </summary>
        private T[] GetInventoryComnponents<T>(string name)
        {
            var childs = transform.FindChildTransform(name).GetComponentsInChildren<Transform>().ToList();
            childs.RemoveAt(0);

            List<T> components = new List<T>();
            foreach (var item in childs)
            {
                var component = item.GetComponent<T>();
                if (component != null)
                    components.Add(component);
            }

            return components.ToArray();
        }
        /// <summary>
        /// Same traversal as GetInventoryComnponents but typed to Collider. Only the first Collider
        /// on each transform is taken.
        /// </summary>
        private Collider[] GetColliders(string name)
        {
            var childs = transform.FindChildTransform(name).GetComponentsInChildren<Transform>().ToList();
            childs.RemoveAt(0);

            var components = new List<Collider>();
            foreach (var item in childs)
            {
                if (item.GetComponent<Collider>() != null)
                    components.Add(item.GetComponent<Collider>());
            }

            return components.ToArray();
        }
        /// <summary>
        /// Only the first CheckCollision found in the hierarchy is toggled; if there is none,
        /// nothing happens.
        /// </summary>
        public void DeactivateCollisionCheck()
        {
            if (GetComponentInChildren<CheckCollision>() != null)
                GetComponentInChildren<CheckCollision>().enabled = false;
        }
        public void ActivateCollisionCheck()
        {
            if (GetComponentInChildren<CheckCollision>() != null)
                GetComponentInChildren<CheckCollision>().enabled = true;
        }
        #endregion

        #region Tween Spaghetti
        /// <summary>
        /// beforeMovingAction runs at once, before any tween starts. The sequence then lifts the
        /// item to a fixed height in 0.5 s, slides over the area in 1 s, and lowers it in 0.5 s so
        /// the chosen pivot ends on the area point. For example, start (0,1,0), pivot at (0,0.9,0)
        /// and area (2,1,0) give a final position of (2,1.1,0). The Rigidbody is made kinematic so
        /// physics does not fight the tween.
        /// </summary>
        public void MoveTo(IHasPlaceableArea hasPlaceableArea,
            Action beforeMovingAction = null,
            Action afterMovingAction = null,
            int pivotId = 0)
        {
            var sq = DOTween.Sequence(); //step 1
            itemData.Rigidbody.isKinematic = true;
            var startPos = itemData.Transform.position;
            var first = startPos;
            first.y = 1.33f;
            var second = hasPlaceableArea.PlaceableAreaPosition;
            second.y = first.y;

            var thirdValue = hasPlaceableArea.PlaceableAreaPosition + startPos - itemData.Pivots[pivotId].position;

            beforeMovingAction?.Invoke();
            sq.Append(transform.DOMove(first, 0.5f))
                .Append(transform.DOMove(second, 1f))
                .Append(transform.DOMove(thirdValue, 0.5f))
                .OnComplete(() =>
                {
                    afterMovingAction?.Invoke();
                    // The socket is recorded only on completion, so GetInventoryActions still sees
                    // the previous area while the move is running.
                    placeableAreaSocket = hasPlaceableArea;
                });
        }
        /// <summary>
        /// Moves the item to a position without a placeable area, e.g. back to its initial place.
        /// </summary>
        public void MoveTo(Vector3 placeableAreaPosition,
            Action beforeMovingAction = null,
            Action afterMovingAction = null,
            int pivotId = 0)
        {
            // Same three-step path and pivot arithmetic as the area overload. On completion it
            // clears placeableAreaSocket, so the return button disappears after a return.
            var sq = DOTween.Sequence(); //step 1
            itemData.Rigidbody.isKinematic = true;
            var startPos = itemData.Transform.position;
            var first = startPos;
            first.y = 1.33f;
            var second = placeableAreaPosition;
            second.y = first.y;

            var thirdValue = placeableAreaPosition + startPos - itemData.Pivots[pivotId].position;

            beforeMovingAction?.Invoke();
            sq.Append(transform.DOMove(first, 0.5f))
                .Append(transform.DOMove(second, 1f))
                .Append(transform.DOMove(thirdValue, 0.5f))
                .OnComplete(() =>
                {
                    afterMovingAction?.Invoke();
                    placeableAreaSocket = null;
                });
        }
        #endregion
        #region JSON

        /// <summary>
        /// Snapshot filled by SaveItemState. Position and rotation are local, and parentTransform
        /// is only written when ItemParent exists.
        /// </summary>
        private class SaveSettings
        {
            public Vector3 position;
            public Quaternion rotation;
            public Transform parentTransform;
        }

        #endregion
    }
}
