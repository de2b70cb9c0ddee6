/*
 * Animates a compass needle that swings toward a coil's magnetic field when enough current flows,
 * and otherwise settles back to a fixed rest heading. Each frame Update picks a target yaw from
 * the compass's position around the coil's field collider and the current's sign. It then blends
 * that target with the rest heading by distance and adds a decaying oscillation so the needle
 * visibly swings. The coil is found when simulation starts, and without it only the settle-to-rest
 * branch runs.
 */
using UnityEngine;

namespace Items.Electricity
{
	public class Compass : Default.ItemBase
	{
		[SerializeField] private Transform Arrow;
		private Coil _coil;
		private Transform _point1;
		private Transform _point2;
		private Transform _point3;

		/// <summary>
		/// Rest heading, 162° about up, the same direction as the −198° yaw used for the arrow at
		/// rest.
		/// </summary>
		private Quaternion _worldRot;

		/// <summary>
		/// Last position seen in the current-carrying branch; a mismatch restarts the swing. The
		/// rest branches set it to zero so the next current-carrying frame usually restarts too.
		/// </summary>
		private Vector3 _positionCache;


		private float _deltaAngle;
		private float _worldDeltaAngle;
		private float _time;
		private float _phase;

		/// <summary>
		/// True after a frame in the current-carrying branch, so the rest branch captures its
		/// starting offset only once, on the change.
		/// </summary>
		private bool _wasMoved;


		private void Update()
		{
			if (IsEnableSimulation && _coil != null)
			{
				// Below 0.01 A the coil counts as off and the needle returns to rest.
				if (Mathf.Abs((float)_coil.Inductor.getCurrent()) > 0.01f)
				{
					var po1 = _point1.position;
					var po2 = _point2.position;
					var compassPos = transform.position;

					var coilX = po2 - po1;
					coilX.y = 0;
					// Horizontal perpendicular to the coil's axis; the sign of the dot product
					// with it tells which side of the axis the field direction lies on.
					var axis = Vector3.Cross(Vector3.up, coilX);
					axis.y = 0;
					var normalAt = GetNormalAt(compassPos, _coil.field);
					normalAt.y = 0;
					Debug.DrawRay(compassPos, normalAt, Color.black);
					var rel1 = Vector3.Angle(normalAt, coilX);
					var deltaAngle = Mathf.Sign(Vector3.Dot(normalAt, axis)) * rel1;
					// Positive current shifts the target by −90°, so reversing the current changes
					// where the needle points.
					if (Mathf.Sign((float)_coil.Inductor.getCurrent()) > 0) deltaAngle -= 90;

					var startZone = 0.5f;
					var endZone = 0.25f;
					var distance = DistanceBetweenCoilAndCompass();
					// Distance blend: at 0.5 or more t = 0 (rest heading only), at 0.25 or less t
					// = 1 (field only); at 0.375, t = (0.5 − 0.375) / 0.25 = 0.5.
					var t = Mathf.Clamp01((startZone - distance) / (startZone - endZone));
					var s = 1f - t;

					var constRot = -198f;
					// 162 and −198 are the same heading; the branch chooses the one on the same
					// side as deltaAngle so the blend turns the shorter way.
					if (deltaAngle >= 0 && deltaAngle <= 180)
						constRot = +162;
					else if (deltaAngle < 0 && deltaAngle >= -180) constRot = -198;


					var rotYNormal = Quaternion.AngleAxis(2 * deltaAngle, Vector3.up);

					var arrowRot = Arrow.rotation;

					// Damping and frequency grow with current × inductance and shrink with
					// distance, so a stronger, closer coil makes faster, quicker-settling swings.
					var damping = 0.1f *
					              (Mathf.Abs(GetCoilProperties()) / DistanceBetweenCoilAndCompass() /
					               2) *
					              0.1f;
					var frequency = 2 * Mathf.PI /
					                (DistanceBetweenCoilAndCompass() * 50 / Mathf.Abs(GetCoilProperties()));

					_time += Time.deltaTime;

					// When the compass has moved, the swing restarts from time zero, recording the
					// needle's present offsets from the coil target and from rest.
					if (_positionCache != transform.position)
					{
						_time = 0f;
						_phase = Vector3.Angle(Arrow.transform.forward, Vector3.forward) * Mathf.Deg2Rad;
						var norm = arrowRot * Vector3.forward;
						var defaultSmooth = rotYNormal * Vector3.forward;
						var worldRotVector = _worldRot * Vector3.forward;
						var arrowYaw = Mathf.Atan2(norm.x, norm.z) * Mathf.Rad2Deg;
						var coilYaw = Mathf.Atan2(defaultSmooth.x, defaultSmooth.z) * Mathf.Rad2Deg;
						var restYaw = Mathf.Atan2(worldRotVector.x, worldRotVector.z) * Mathf.Rad2Deg;
						_deltaAngle = Mathf.DeltaAngle(arrowYaw, coilYaw);
						_worldDeltaAngle = Mathf.DeltaAngle(arrowYaw, restYaw);
					}

					_positionCache = transform.position;

					// Each offset decays as amplitude × e^(−rate·time) × cos(frequency·time +
					// phase); the rest-side swing always uses rate 1 and 1 Hz.
					var deltaAngleWithPhase = _deltaAngle * Mathf.Exp(-damping * _time) *
					                          Mathf.Cos(frequency * _time + _phase);
					var worldDeltaAngleWithPhase = _worldDeltaAngle * Mathf.Exp(-1f * _time) *
					                               Mathf.Cos(2 * Mathf.PI * _time + _phase);

					if (Mathf.Abs(deltaAngleWithPhase) < float.Epsilon)
						deltaAngleWithPhase = 0;
					if (Mathf.Abs(worldDeltaAngleWithPhase) < float.Epsilon)
						worldDeltaAngleWithPhase = 0;

					// Final yaw is the field target plus its swing weighted by t, and the rest
					// heading plus its swing weighted by 1 − t.
					Arrow.eulerAngles = new Vector3(0,
						(2 * deltaAngle + deltaAngleWithPhase) * t + (constRot + worldDeltaAngleWithPhase) * s, 0);
					_wasMoved = true;
				}
				else
				{
					// On the first frame without current, the swing back to rest starts from the
					// needle's present heading.
					if (_wasMoved)
					{
						_time = 0f;
						var norm = Arrow.rotation * Vector3.forward;
						var worldRotVector = _worldRot * Vector3.forward;
						var arrowYaw = Mathf.Atan2(norm.x, norm.z) * Mathf.Rad2Deg;
						var restYaw = Mathf.Atan2(worldRotVector.x, worldRotVector.z) * Mathf.Rad2Deg;
						_worldDeltaAngle = Mathf.DeltaAngle(arrowYaw, restYaw);
						_phase = Vector3.Angle(Arrow.transform.forward, Vector3.forward) * Mathf.Deg2Rad;
					}

					_wasMoved = false;
					_time += Time.deltaTime;
					var worldDeltaAngleWithPhase = _worldDeltaAngle * Mathf.Exp(-1f * _time) *
					                               Mathf.Cos(2 * Mathf.PI * _time + _phase);
					if (Mathf.Abs(worldDeltaAngleWithPhase) < 0.00000000000001f)
						worldDeltaAngleWithPhase = 0;

					_positionCache = Vector3.zero;

					Arrow.eulerAngles = new Vector3(0, -198 + worldDeltaAngleWithPhase, 0);
				}
			}
			else
			{
				if (_wasMoved)
				{
					_time = 0f;
					var norm = Arrow.rotation * Vector3.forward;
					var worldRotVector = _worldRot * Vector3.forward;
					var arrowYaw = Mathf.Atan2(norm.x, norm.z) * Mathf.Rad2Deg;
					var restYaw = Mathf.Atan2(worldRotVector.x, worldRotVector.z) * Mathf.Rad2Deg;
					_worldDeltaAngle = Mathf.DeltaAngle(arrowYaw, restYaw);
					_phase = Vector3.Angle(Arrow.transform.forward, Vector3.forward) * Mathf.Deg2Rad;
				}

				_wasMoved = false;
				_time += Time.deltaTime;
				var worldDeltaAngleWithPhase = _worldDeltaAngle * Mathf.Exp(-1f * _time) *
				                               Mathf.Cos(2 * Mathf.PI * _time + _phase);
				if (Mathf.Abs(worldDeltaAngleWithPhase) < 0.00000000000001f)
					worldDeltaAngleWithPhase = 0;
				_positionCache = Vector3.zero;
				Arrow.eulerAngles = new Vector3(0, -198 + worldDeltaAngleWithPhase, 0);
			}
		}

		private float GetCoilProperties()
		{
			// Current × inductance scaled by 1e8, used as the strength that sets damping and
			// frequency.
			return (float)(_coil.Inductor.getCurrent() * _coil.Inductor.inductance * 1e8f);
		}


		/// <summary>
		/// Direction from an ellipse's centre with z scaled by major/minor, flattened to the
		/// horizontal plane and normalized.
		/// </summary>
		public Vector3 GetNormalAt(Vector3 intersection, Vector3 center, float major, float minor)
		{
			var v = new Vector3(intersection.x - center.x,
				0,
				(intersection.z - center.z) * (major / minor));
			v.Normalize();
			return v;
		}

		public Vector3 GetNormalAt(Vector3 point, Collider col)
		{
			// If the point is inside the collider, ClosestPoint returns the point itself, so the
			// vector is zero and Normalize leaves it zero.
			var t = col.ClosestPoint(point);
			var v = new Vector3(point.x - t.x,
				0,
				point.z - t.z);
			v.Normalize();
			return v;
		}

		public override void Initialize()
		{
			_point3 = transform;

			_worldRot = Quaternion.AngleAxis(+162, Vector3.up);
		}

		public override void EnableSimulation()
		{
			// If this lookup finds nothing, simulation is not enabled and Update stays in the rest
			// branch.
			var coilGo = itemData.CreatedInventory.GetInventory(50);
			if (coilGo == null) return;
			_coil = coilGo.GetComponent<Coil>();
			_point1 = _coil.Point1;
			_point2 = _coil.Point2;
			IsEnableSimulation = true;
		}

		public override void DisableSimulation()
		{
			IsEnableSimulation = false;
			_coil = null;
		}


		private float DistanceBetweenCoilAndCompass()
		{
			if (_coil != null) return Vector3.Distance(_coil.transform.position, transform.position);
			// Returns 0 when no coil is set.
			return 0;
		}
	}
}
