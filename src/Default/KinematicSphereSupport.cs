/*
 * Drives a support item in one of two modes, chosen by HeaderPanel.ExperimentId. In experiment 2
 * it joins the sphere to the first MechanicSpring in the scene with a simulated rope of mass
 * points. Both stands are turned to face each other, and SetDistance pulls this stand back until
 * the spring stretches. ReleasePreparation then launches the sphere, and a ruler and helper show
 * how far it lands. In the other mode it is a pendulum: a slider sets the length and a button
 * hinges it to a parent with Id 1. The buttons need the order ConnectWithRope, SetDistance,
 * ReleasePreparation, because each step checks flags set by the one before; DisableSimulation
 * resets all of them.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class KinematicSphereSupport : ItemBase
    {
        /// <summary>
        /// A struct, so list entries are copies: the code reads an element, changes it and writes
        /// it back into m_RopePoints.
        /// </summary>
        public struct RopePoint
        {
            public Vector3 position;
            public Vector3 velocity;
            public float mass;

            public RopePoint(Vector3 position, float mass)
            {
                this.position = position;
                velocity = Vector3.zero;
                this.mass = mass;
            }
        }

        /// <summary>
        /// In experiment 2 it draws the rope points. In the pendulum mode Update sets a two-point
        /// line from Pivots[1] to Pivots[2].
        /// </summary>
        [SerializeField] private LineRenderer _lineRenderer;

        /// <summary>
        /// Last seen stand positions and rotations. AdjustRightPosition compares them to detect
        /// movement before it realigns the stands.
        /// </summary>
        private Vector3 m_BufferPosition;
        private Vector3 m_BufferDynamometerPosition;
        /// <summary>
        /// The pose DisableSimulation restores in experiment 2. EnableSimulation records it, and
        /// SetDistance rewrites it each step, so the stretched position survives a reset.
        /// </summary>
        private Vector3 m_PositionBeforeSimulation;
        private Vector3 m_StandPosition;
        private Vector3 m_BufferHitPosition;
        private Quaternion m_BufferRotation;
        private Quaternion m_BufferDynamometerRotation;
        private Quaternion m_RotationBeforeSimulation;

        private readonly List<RopePoint> m_RopePoints = new List<RopePoint>();

        /// <summary>
        /// Subtracted from the gap before it is split into segments, so the rope's rest length is
        /// shorter than the gap and the rope starts under tension.
        /// </summary>
        [SerializeField] private float m_deltaRopeSegmentLength = 0.2f;


        private bool m_WasMoved;
        private ItemBase m_Dynomometer;
        private float m_RopeInitialLength;
        private bool m_TouchedTable;
        private bool m_DetectCollisions;
        private bool m_Connected;
        private bool m_Released;
        private bool m_SetDesiredDistance;
        private bool m_ReadyForRelease;

        private LineRenderer m_Ruler;

        private float m_RopeSegmentLength;
        /// <summary>
        /// Strength of the launch impulse along the sphere's up axis. It is applied only once
        /// SetDistance has set m_ReadyForRelease.
        /// </summary>
        private const float _force = 0.068f;
        private float m_KStiffness;

        /// <summary>
        /// Must be at least 2. RopeInit creates this many points, and RopeDraw and RopeSimulation
        /// index up to it.
        /// </summary>
        [SerializeField] private int m_RopePointsCount = 10;
        [SerializeField] private float m_KStiffRope = 6000f;
        [SerializeField] private float m_DampingCoefficient = 5f;
        [SerializeField] private float m_PointMass = 1f;
        /// <summary>
        /// Scales m_GravityConstant for each point. With the defaults, gravity on a point is 1 ×
        /// 0.1 × (0, -9.81, 0) = (0, -0.981, 0).
        /// </summary>
        [SerializeField] private float m_GravitationalField = 0.1f;
        [SerializeField] private Vector3 m_GravityConstant = new Vector3(0f, -9.81f, 0f);

        private bool m_IsRopeCreated;

        private Canvas m_HelperMass;

        [SerializeField] private KinematicSphereSupportHelper _helper;
        bool _isPendulumActivated = false;

        /// <summary>
        /// Appends to m_RopePoints without clearing it. RopeDestroy, called from DisableSimulation,
        /// empties the list.
        /// </summary>
        private void RopeInit(Vector3 startPos, Vector3 endPos)
        {
            _lineRenderer.enabled = true;
            m_KStiffness = m_KStiffRope;
            Vector3 dir = endPos - startPos;
            Vector3 normaliziedDir = dir / dir.magnitude;
            // Example: a gap of 1.0, a delta of 0.2 and 10 points give (1.0 - 0.2) / 9 ≈ 0.089.
            // The loop places points 0 to 8 at that spacing, so point 8 sits at 0.711, and point 9
            // is put at endPos. The last segment is 0.289 long, 0.2 longer than its rest length.
            m_RopeSegmentLength = Mathf.Abs((dir.magnitude - m_deltaRopeSegmentLength) / (m_RopePointsCount - 1));
            for (int i = 0; i < m_RopePointsCount - 1; ++i)
            {
                m_RopePoints.Add(new RopePoint(startPos, m_PointMass));
                startPos += normaliziedDir * m_RopeSegmentLength;
            }

            m_RopePoints.Add(new RopePoint(endPos, m_PointMass));
            m_IsRopeCreated = true;
        }

        private void RopeDestroy()
        {
            if (m_RopePoints.Count != 0)
            {
                m_RopePoints.Clear();
            }

            if (_lineRenderer != null)
            {
                _lineRenderer.enabled = false;
            }

            m_IsRopeCreated = false;
        }

        /// <summary>
        /// Copies only the first m_RopePointsCount positions into the LineRenderer; it does nothing
        /// before RopeInit has run.
        /// </summary>
        private void RopeDraw()
        {
            if (m_IsRopeCreated)
            {
                Vector3[] points = new Vector3[m_RopePointsCount];
                for (int i = 0; i < m_RopePointsCount; ++i)
                {
                    points[i] = m_RopePoints[i].position;
                }

                _lineRenderer.positionCount = points.Length;
                _lineRenderer.SetPositions(points);
            }
        }

        /// <summary>
        /// One explicit integration step: it computes every point's velocity from forces, then
        /// moves every point by its new velocity. Both ends are then pinned to the given positions.
        /// </summary>
        private void RopeSimulation(Vector3 firstSegmentPos, Vector3 lastSegmentPos)
        {
            if (m_IsRopeCreated)
            {
                Vector3 prevStringForce = Vector3.zero;

                //Calculating forces that act on the points of the string
                for (int i = 0; i < m_RopePointsCount; ++i)
                {
                    Vector3 stringForce = Vector3.zero;
                    Vector3 dampingForce = Vector3.zero;

                    RopePoint ropePoint = m_RopePoints[i];

                    if (i < m_RopePointsCount - 1)
                    {
                        //Using Hook's law
                        RopePoint segmentStart = m_RopePoints[i];
                        RopePoint segmentEnd = m_RopePoints[i + 1];

                        Vector3 stringStretchVector =
                            (segmentStart.position - segmentEnd.position);
                        Vector3 normalizedVector =
                            stringStretchVector / stringStretchVector.magnitude;
                        float stringStretch = stringStretchVector.magnitude - m_RopeSegmentLength;
                        // Hooke's law along the segment. A stretch of 0.2 with stiffness 6000
                        // gives a force of 1200 on the start point, pulling it toward the next
                        // point.
                        stringForce = -1f * m_KStiffness * stringStretch * normalizedVector;
                    }

                    //Taking into account damping forces
                    dampingForce = -1f * m_DampingCoefficient * ropePoint.velocity;

                    //Apply gravity to points
                    Vector3 gravityForce = ropePoint.mass * m_GravitationalField * m_GravityConstant;

                    // Each inner point gets its own segment's force, the reaction from the
                    // previous segment, gravity and damping. Point 0 has no previous segment, so
                    // prevStringForce is still zero.
                    Vector3 totalForceApplied =
                        stringForce + gravityForce - prevStringForce + dampingForce;

                    //Simulating the last point of the string
                    if (i == m_RopePointsCount - 1)
                    {
                        // The last point feels no force, and the first point's movement is
                        // overwritten by the pinning below, so only inner points move freely.
                        totalForceApplied = Vector3.zero;
                    }

                    ropePoint.velocity += (totalForceApplied / ropePoint.mass) * Time.fixedDeltaTime / 20f;
                    // Written back because ropePoint is a copy of the struct in the list.
                    m_RopePoints[i] = ropePoint;

                    prevStringForce = stringForce;
                }

                //Simulating points' positions
                for (int i = 0; i < m_RopePointsCount; ++i)
                {
                    RopePoint ropePoint = m_RopePoints[i];
                    ropePoint.position += ropePoint.velocity * Time.fixedDeltaTime / 20f;
                    m_RopePoints[i] = ropePoint;
                }

                //Defining position of first and last points of the string
                RopePoint startString = m_RopePoints[0];
                // Pins the rope ends to the sphere's Pivots[2] and the dynamometer connector,
                // whatever the integration produced.
                startString.position = firstSegmentPos;
                m_RopePoints[0] = startString;

                RopePoint endString = m_RopePoints[m_RopePointsCount - 1];
                endString.position = lastSegmentPos;
                m_RopePoints[m_RopePointsCount - 1] = endString;
            }
        }

        /// <summary>
        /// Records only the first table contact after m_DetectCollisions has been armed, then
        /// disarms it so later bounces do not move the measured point.
        /// </summary>
        private void OnCollisionEnter(Collision other)
        {
            if (other.collider.CompareTag("Table"))
            {
                if (m_DetectCollisions)
                {
                    m_TouchedTable = true;
                    m_DetectCollisions = false;
                }
            }
        }

        // Start is called before the first frame update
        private void Start()
        {
            // Only experiment 2 builds anything here. It sets collider materials and a mass of
            // 0.043 and moves the helper under the dynamic root. It also builds a hidden
            // world-space canvas that shows the mass and a hidden ruler line.
            if (HeaderPanel.ExperimentId == 2)
            {
                itemData.Colliders[0].material.bounciness = 0.1f;
                itemData.Colliders[0].material.dynamicFriction = 1f;
                itemData.Colliders[0].material.staticFriction = 1f;
                itemData.Colliders[0].material.bounceCombine = PhysicMaterialCombine.Maximum;
                itemData.Colliders[1].material.bounciness = 0.01f;
                itemData.Colliders[1].material.dynamicFriction = 1f;
                itemData.Colliders[1].material.staticFriction = 1f;
                itemData.Colliders[1].material.bounceCombine = PhysicMaterialCombine.Maximum;
                itemData.Rigidbody.mass = 0.043f;

                _helper.transform.SetParent(DynamicRoot.Instance.DynamicRootTransform, false);
                _helper.GetComponentInChildren<Text>().color = new Color(22.0f / 255.0f, 141.0f / 255.0f, 193.0f / 255.0f, 1f);
                // Hides two children of the helper's first grandchild, chosen by index, so the
                // layout of the helper hierarchy must stay the same.
                _helper.transform.GetChild(0).GetChild(0).GetChild(1).gameObject.SetActive(false);
                _helper.transform.GetChild(0).GetChild(0).GetChild(2).gameObject.SetActive(false);


                var helperMass = new GameObject("HelperMassCanvas");
                m_HelperMass = helperMass.AddComponent<Canvas>();
                m_HelperMass.renderMode = RenderMode.WorldSpace;
                m_HelperMass.worldCamera = Camera.main;
                var helperMassRect = m_HelperMass.transform as RectTransform;
                helperMassRect.pivot = new Vector2(0.5f, 0.5f);
                helperMassRect.sizeDelta = new Vector2(0.5f, 0.5f);
                helperMassRect.anchorMax = new Vector2(0f, 0f);
                helperMassRect.anchorMin = new Vector2(0f, 0f);

                // The canvas is scaled by 0.001, so a font size of 25 in canvas units comes out
                // small in world units.
                helperMassRect.localScale = new Vector3(0.001f, 0.001f, 0.001f);

                var helperText = new GameObject("HelperMassText");
                helperText.transform.SetParent(m_HelperMass.transform);
                helperText.AddComponent<RectTransform>();
                helperText.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, 0.5f);
                helperText.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0);
                helperText.GetComponent<RectTransform>().anchorMax = new Vector2(1, 1);
                // Turned 180 degrees about y so the text faces the other way from the canvas's own
                // forward direction.
                helperText.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 180, 0);
                helperText.GetComponent<RectTransform>().localScale = Vector3.one;
                helperText.AddComponent<Text>();

                helperText.GetComponent<Text>().font = (Font) Resources.GetBuiltinResource(typeof(Font), "Arial.ttf");
                helperText.GetComponent<Text>().fontSize = 25;
                helperText.GetComponent<Text>().color = new Color(22.0f / 255.0f, 141.0f / 255.0f, 193.0f / 255.0f, 1f);
                // The label is built once from the mass; 0.043 shows as "0.043kg".
                helperText.GetComponent<Text>().text = itemData.Rigidbody.mass.ToString("0.000") + "kg";
                m_HelperMass.gameObject.SetActive(false);

                var distanceRuler = new GameObject("DistanceRuler");
                distanceRuler.transform.parent = DynamicRoot.Instance.DynamicRootTransform;
                m_Ruler = distanceRuler.AddComponent<LineRenderer>();
                m_Ruler.startWidth = 0.002f;
                m_Ruler.endWidth = 0.002f;
                // Uses the rope's LineRenderer material, so the ruler looks the same as the rope.
                m_Ruler.material = _lineRenderer.material;
                SetRulerActive(false);
            }
        }

        // Update is called once per frame
        private void Update()
        {
            // In experiment 2, nothing after AssignDynamometer runs until a MechanicSpring exists.
            // After release, the spring's lerp is set to zero and the ruler is updated every
            // frame.
            if (HeaderPanel.ExperimentId == 2)
            {
                if (m_HelperMass != null)
                {
                    if (m_HelperMass.gameObject.activeSelf)
                    {
                        m_HelperMass.transform.position = itemData.Transform.position;
                    }
                }

                // Draws rope points from the most recent FixedUpdate substeps.
                RopeDraw();

                AssignDynamometer();

                if (m_Dynomometer == null)
                    return;

                AdjustRightPosition();

                if (IsEnableSimulation)
                {
                    SetTrenchHelperActive(false);

                    if (m_Released)
                    {
                        m_ReadyForRelease = false;
                        SetDistanceLine();

                        m_Dynomometer.GetComponent<MechanicSpring>().SetLerpMagnitude(0);
                    }
                }
                else
                {
                    m_Dynomometer.GetComponent<MechanicSpring>().SetLerpMagnitude(0);
                }
            }
            else
            {
                // In the pendulum mode the line is just two points between Pivots[1] and
                // Pivots[2], updated every frame.
                _lineRenderer.SetPosition(0, itemData.Pivots[1].position);
                _lineRenderer.SetPosition(1, itemData.Pivots[2].position);
            }
        }

        public override void SetParentAndSetPosRelativeToIt(ItemBase itemBase, RaycastHit hit)
        {
            itemData.Transform.SetParent(itemBase.itemData.ChildsContainer, false);

            if (HeaderPanel.ExperimentId == 2)
            {
                itemData.DirAxis = ActiveAxis.None;
                itemData.RotAxis = ActiveAxis.None;
                // Shifts the whole item by the offset between its Pivots[3] and the parent
                // connector, so that pivot lands on the connector.
                itemData.Transform.position = 
                    itemBase.itemData.Connectors[0].position - itemData.Pivots[3].position + itemData.Transform.position;
            }
            else
            {
                SetPosition(1, itemBase.itemData.Connectors[0].localPosition);
            }
        }
        

        /// <summary>
        /// Button labels come from localization keys. Experiment 2 offers connect, distance and
        /// release; the other mode offers a length slider and a start button, and shows the helper
        /// at the pivots.
        /// </summary>
        public override List<IItemAction> GetInventoryActions()
        {
            var connectText = LocalizationSettings.GetLocalizedString(5016);
            var distText = LocalizationSettings.GetLocalizedString(5035);
            var releaseText = LocalizationSettings.GetLocalizedString(5047);
            var lengthText = LocalizationSettings.GetLocalizedString(5054);
            var startText = LocalizationSettings.GetLocalizedString(5061);

            if (HeaderPanel.ExperimentId == 2)
            {
                InventoryAct = new List<IItemAction>
                {
                    new ButtonItemFactory(connectText, ConnectWithRope),
                    new ButtonItemFactory(distText, SetDistance),
                    new ButtonItemFactory(releaseText, ReleasePreparation),
                };

                return InventoryAct;
            }

            _helper.gameObject.SetActive(true);
            _helper.SetStartPos(itemData.Pivots[3].position);
            _helper.SetPos(itemData.Pivots[1].position);

            InventoryAct = new List<IItemAction>
            {
                new SliderItemFactory(new [] {lengthText, "L"}, SetLength, 
                    new SliderSettings(itemData.Pivots[1].localPosition.y, 0.1f, 0.4f)),
                new ButtonItemFactory(startText, CustomMakeJoint),
            };

            return InventoryAct;
        }

        /// <summary>
        /// Experiment 2 records the pose to restore, shows the mass label and locks rotation of the
        /// dynamometer's parent. The other mode uses SaveItemState, which LoadItemState reads back
        /// in DisableSimulation.
        /// </summary>
        public override void EnableSimulation()
        {
            
            if (HeaderPanel.ExperimentId == 2)
            {
                m_PositionBeforeSimulation = itemData.Transform.position;
                m_RotationBeforeSimulation = itemData.Transform.rotation;
                ShowMass();

                IsEnableSimulation = true;

                itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);

                if (m_Dynomometer != null)
                {
                    m_Dynomometer.ItemParent.itemData.RotAxis = ActiveAxis.None;
                }
            }
            else
            {
                IsEnableSimulation = true;
                _helper.gameObject.SetActive(false);
                itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(true);
                SaveItemState();
            }

        }

        /// <summary>
        /// Experiment 2 restores the recorded pose and clears every step flag. It also re-arms
        /// m_DetectCollisions and destroys the rope, so a new run must start again with
        /// ConnectWithRope.
        /// </summary>
        public override void DisableSimulation()
        {
            if (HeaderPanel.ExperimentId == 2)
            {
                //Revert Transform
                if (ItemParent != null)
                {
                    itemData.Transform.parent = ItemParent.itemData.ChildsContainer;
                }

                HideMass();
                IsEnableSimulation = false;
                itemData.Rigidbody.isKinematic = true;
                itemData.Transform.position = m_PositionBeforeSimulation;
                itemData.Transform.rotation = m_RotationBeforeSimulation;

                itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);

                m_TouchedTable = false;
                m_Connected = false;
                m_Released = false;
                m_SetDesiredDistance = false;
                m_DetectCollisions = true;
                _helper.gameObject.SetActive(false);
                RopeDestroy();
                if (m_Dynomometer != null)
                {
                    m_Dynomometer.GetComponent<MechanicSpring>().SetHelperActive(true);
                }
                m_ReadyForRelease = false;
                SetRulerActive(false);
            }
            else
            {
                _isPendulumActivated = false;
                IsEnableSimulation = false;
                itemData.Rigidbody.isKinematic = true;
                _helper.gameObject.SetActive(false);
                itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);
                LoadItemState();
            }
        }

        /// <summary>
        /// Acts only when the parent's Id is 1. Any existing joint is destroyed first, so repeated
        /// presses replace the hinge instead of adding another.
        /// </summary>
        private void CustomMakeJoint()
        {
            _helper.gameObject.SetActive(false);

            if (ItemParent == null || ItemParent.itemData.Id != 1)
                return;

            if (itemData.Joint != null)
            {
                Destroy(itemData.Joint);
            }

            var anchorY = itemData.Pivots[1].localPosition.y;
            var joint = itemData.Transform.gameObject.AddComponent<HingeJoint>();
            joint.connectedBody = ItemParent.itemData.Rigidbody;
            // The hinge sits at Pivots[1]'s local height and turns about the local x axis. A
            // ForceMode.Force push along forward starts the swing.
            joint.anchor = new Vector3(0, anchorY, 0);
            joint.axis = Vector3.right;
            itemData.Joint = joint;
            itemData.Rigidbody.isKinematic = false;
            itemData.Rigidbody.AddForce(itemData.Transform.forward * 10, ForceMode.Force);
            _isPendulumActivated = true;
        }

        /// <summary>
        /// Needs a non-null ItemParent, because it reads the parent's connector. Saving the state
        /// keeps the new length when DisableSimulation calls LoadItemState.
        /// </summary>
        private void SetLength(float length)
        {
            _isPendulumActivated = false;
            itemData.Rigidbody.isKinematic = true;
            itemData.Pivots[1].localPosition = new Vector3(0, length, 0);
            SetPosition(1,
                ItemParent.itemData.Connectors[0].localPosition);
            SaveItemState();
            _helper.SetPos(itemData.Pivots[1].position);
        }

        /// <summary>
        /// Steps the rope only in experiment 2 and only after a dynamometer has been found.
        /// </summary>
        private void FixedUpdate()
        {
            if (HeaderPanel.ExperimentId != 2)
                return;

            if (m_Dynomometer == null)
                return;

            // Twenty substeps per physics tick, each a twentieth of fixedDeltaTime. The short step
            // keeps the stiff spring (k=6000) stable.
            for (int i = 0; i < 20; ++i)
            {
                RopeSimulation(itemData.Pivots[2].position, m_Dynomometer.itemData.Connectors[0].position);
            }
        }

        /// <summary>
        /// Finds the first MechanicSpring in the scene once and keeps it; later calls do not search
        /// again.
        /// </summary>
        private void AssignDynamometer()
        {
            if (m_Dynomometer == null)
            {
                if (FindObjectOfType<MechanicSpring>() == null)
                    return;

                m_Dynomometer = FindObjectOfType<MechanicSpring>();
            }
        }

        /// <summary>
        /// Runs every Update. It realigns when either stand, the grandparent, has moved or turned,
        /// or when the two parents' heights differ. On the first call the buffers are zero, so it
        /// realigns unless a stand is exactly at the origin.
        /// </summary>
        private void AdjustRightPosition()
        {
            if (ItemParent != null && m_Dynomometer.ItemParent != null)
            {
                // The height check against float.Epsilon is true for any difference at all.
                if (m_BufferPosition != this.ItemParent.ItemParent.itemData.Transform.position ||
                    m_BufferDynamometerPosition != m_Dynomometer.ItemParent.ItemParent.itemData.Transform.position ||
                    Mathf.Abs(m_Dynomometer.ItemParent.itemData.Transform.position.y - this.ItemParent.itemData.Transform.position.y) > float.Epsilon ||
                    m_BufferRotation != this.ItemParent.ItemParent.itemData.Transform.rotation ||
                    m_BufferDynamometerRotation != m_Dynomometer.ItemParent.ItemParent.itemData.Transform.rotation)
                {
                    m_WasMoved = true;
                }

                if (m_WasMoved)
                {
                    m_WasMoved = false;
                    // Levels this parent with the dynamometer's parent. It then turns each stand
                    // toward the other plus 88.5 degrees about up, and aims the sphere at the
                    // dynamometer parent with a 90 degree tilt about local x. Finally it stores
                    // the new poses so the next frame sees no change.
                    Vector3 pos = this.ItemParent.itemData.Transform.position;
                    pos.y = m_Dynomometer.ItemParent.itemData.Transform.position.y;
                    this.ItemParent.itemData.Transform.position = pos;
                    this.ItemParent.ItemParent.itemData.Transform.LookAt(m_Dynomometer.ItemParent.ItemParent.itemData.Transform);
                    this.ItemParent.ItemParent.itemData.Transform.rotation *= Quaternion.AngleAxis(88.5f, Vector3.up);
                    m_Dynomometer.ItemParent.ItemParent.itemData.Transform.LookAt(this.ItemParent.ItemParent.itemData.Transform);
                    m_Dynomometer.ItemParent.ItemParent.itemData.Transform.rotation *=
                        Quaternion.AngleAxis(88.5f, Vector3.up);
                    itemData.Transform.LookAt(m_Dynomometer.ItemParent.itemData.Transform);
                    itemData.Transform.localRotation *= Quaternion.AngleAxis(90f, Vector3.right);
                    m_BufferPosition = this.ItemParent.ItemParent.itemData.Transform.position;
                    m_BufferDynamometerPosition = m_Dynomometer.ItemParent.ItemParent.itemData.Transform.position;
                    m_BufferRotation = this.ItemParent.ItemParent.itemData.Transform.rotation;
                    m_BufferDynamometerRotation = m_Dynomometer.ItemParent.ItemParent.itemData.Transform.rotation;
                }
            }
        }

        /// <summary>
        /// Each link in the chain ItemParent, its parent and MechanicSupport.helper is null-checked
        /// before the helper is toggled.
        /// </summary>
        private void SetTrenchHelperActive(bool value)
        {
            if (ItemParent != null && ItemParent.ItemParent != null &&
                ItemParent.ItemParent.GetComponent<MechanicSupport>() != null && ItemParent.ItemParent.GetComponent<MechanicSupport>().helper != null)
            {
                ItemParent.ItemParent.GetComponent<MechanicSupport>().helper.gameObject.SetActive(value);
            }
        }

        private void SetRulerActive(bool value)
        {
            if (m_Ruler != null)
            {
                m_Ruler.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Before landing, m_DetectCollisions is true, so the ruler follows the sphere and stores
        /// its position. After OnCollisionEnter, the ruler is drawn once to the last stored
        /// position and the flag is cleared, so it stays there.
        /// </summary>
        private void SetDistanceLine()
        {
            if (m_Ruler != null)
            {
                if (m_TouchedTable)
                {
                    m_TouchedTable = false;
                    DrawDistanceLine(m_Ruler, this.ItemParent.itemData.Connectors[0].position, m_BufferHitPosition);
                }

                if (m_DetectCollisions)
                {
                    Vector3 hitPos = itemData.Transform.position;
                    DrawDistanceLine(m_Ruler, this.ItemParent.itemData.Connectors[0].position, hitPos);
                    m_BufferHitPosition = hitPos;
                }
            }
        }

        /// <summary>
        /// Both ends are moved to height 1, so the result is the horizontal distance. For example,
        /// (0, 0.8, 0) to (0.3, 0, 0.4) gives 0.5. The helper is placed at the end point with the
        /// stored stand rotation.
        /// </summary>
        private void DrawDistanceLine(LineRenderer ruler, Vector3 startPos, Vector3 endPos)
        {
            ruler.SetPosition(0, new Vector3(startPos.x, 1, startPos.z));
            ruler.SetPosition(1, new Vector3(endPos.x, 1, endPos.z));

            float distance = Vector3.Distance(new Vector3(ruler.GetPosition(0).x, 1, ruler.GetPosition(0).z),
                new Vector3(ruler.GetPosition(1).x, 1, ruler.GetPosition(1).z));

            Transform trans = _helper.transform;
            var helperRect = trans.gameObject.GetComponent<RectTransform>();
            helperRect.pivot = new Vector2(0.5f, 0.5f);
            trans.position = endPos;
            trans.rotation = m_BufferRotation;
            _helper.SetDistText(distance);
        }

        /// <summary>
        /// The activeSelf check skips calling SetActive when the label is already visible.
        /// </summary>
        private void ShowMass()
        {
            if (m_HelperMass != null)
            {
                if (!m_HelperMass.gameObject.activeSelf)
                {
                    m_HelperMass.gameObject.SetActive(true);
                }
            }
        }

        private void HideMass()
        {
            if (m_HelperMass != null)
            {
                if (m_HelperMass.gameObject.activeSelf)
                {
                    m_HelperMass.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Detaches the sphere into the dynamic root, makes it physical and arms landing detection.
        /// The impulse is applied only if SetDistance reached the target stretch. Clearing
        /// m_Connected and m_SetDesiredDistance ends a running SetDistance loop, and m_Released
        /// switches Update to ruler mode.
        /// </summary>
        private void ReleasePreparation()
        {
            itemData.InventoryActionsSimModePanel.ActionsMenu.SetActive(false);
            itemData.Transform.parent = DynamicRoot.Instance.DynamicRootTransform;
            m_DetectCollisions = true;
            itemData.Rigidbody.isKinematic = false;

            if (m_ReadyForRelease)
            {
                itemData.Rigidbody.AddForce(itemData.Transform.up.normalized * _force, ForceMode.Impulse);
            }

            _helper.gameObject.SetActive(true);
            SetRulerActive(true);
            m_Connected = false;
            m_SetDesiredDistance = false;
            m_Released = true;
        }

        /// <summary>
        /// Does nothing until AssignDynamometer has found a spring. The starting distance stored
        /// here is the baseline SetDistance measures stretch from.
        /// </summary>
        private void ConnectWithRope()
        {
            if (m_Dynomometer != null)
            {
                RopeInit(itemData.Pivots[2].position, m_Dynomometer.itemData.Connectors[0].position);

                if (_lineRenderer != null)
                {
                    _lineRenderer.enabled = true;
                }

                m_RopeInitialLength = Vector3.Distance(itemData.Pivots[2].position,
                    m_Dynomometer.itemData.Connectors[0].position);

                m_Connected = true;
            }
        }

        /// <summary>
        /// An async void loop that awaits Task.Yield between iterations. It stops when m_Connected
        /// or m_SetDesiredDistance is false, which ReleasePreparation and DisableSimulation can
        /// cause.
        /// </summary>
        private async void SetDistance()
        {
            m_SetDesiredDistance = true;

            while (m_SetDesiredDistance)
            {
                if (m_Connected)
                {
                    if (m_SetDesiredDistance)
                    {
                        float distance = Vector3.Distance(m_Dynomometer.itemData.Connectors[0].position,
                            itemData.Pivots[2].position) - m_RopeInitialLength;

                        // Moves the stand along its right axis by deltaTime × 0.05 each iteration
                        // until the stretch reaches 0.0453. At deltaTime 0.02 that is 0.001 per
                        // step, about 46 steps from no stretch.
                        if (distance < 45.3f / 1000)
                        {
                            ItemParent.ItemParent.itemData.Transform.position +=
                                ItemParent.ItemParent.itemData.Transform.right * Time.deltaTime * 0.05f;
                        }
                        else
                        {
                            m_ReadyForRelease = true;
                            m_SetDesiredDistance = false;
                        }

                        // set helper
                        m_PositionBeforeSimulation = itemData.Transform.position;
                        m_RotationBeforeSimulation = itemData.Transform.rotation;
                        // Sends the current stretch to the spring's magnitude and its helper on
                        // every iteration, so the shown value follows the pull.
                        m_Dynomometer.GetComponent<MechanicSpring>().SetMagnitude(distance);
                        m_Dynomometer.GetComponent<MechanicSpring>().SetHelperActive(true);
                        m_Dynomometer.GetComponent<MechanicSpring>().SetHelperDisplacement(distance);
                    }
                }
                else
                {
                    m_SetDesiredDistance = false;
                }

                await Task.Yield();
            }
        }
    }
}
