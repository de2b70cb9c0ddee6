/*
 * Sets an elevation angle either by dragging the pointer or by typing into a two-character input
 * field. Both paths clamp the angle, write it to the parent transform's local z rotation, fill a
 * circle image in proportion and raise OnRotateAngle, with _bufferAngle holding the current value
 * for both. Awake picks the range from the parent's starting z rotation: 24 or more gives 25–90,
 * otherwise 0–90. OnPointerDown fixes a drag plane through the parent's position, facing the
 * camera. Each OnDrag intersects the mouse ray with that plane and turns the movement into
 * degrees.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BallisticGunRotator : MonoBehaviour, IPointerDownHandler, IDragHandler
{
	public event System.Action<float> OnRotateAngle;
	[SerializeField] private Image _circle;
	[SerializeField] private InputField _inputField;
	private Transform _transform;
	private Camera _camera;
	private Vector3 _previousMousePosition;
	private Vector3 _originalTargetPosition;
	private Vector3 _planeNormal;
	private Vector3 _deltaPosition;
	private Vector3 _mousePosition;
	private float _rotateSpeedMultiplier = 200;
	private float _bufferAngle;
	private float _inputAngle;
	private bool isBallistic;
	
	private void Awake()
	{
		// Two characters allow input up to 99, which InputFieldAngle then clamps to 90.
		_inputField.characterLimit = 2;
		_inputField.onEndEdit.AddListener(InputFieldAngle);
		// The parent transform is what rotates, not this object.
		_transform = transform.parent;
		_camera = Camera.main;
		if (_transform.localRotation.eulerAngles.z >= 24f)
		{
			_inputField.text = "25";
			isBallistic = true;
		}
		else
		{
			_inputField.text = "0";
			isBallistic = false;
		}
	}

	public void OnPointerDown(PointerEventData data)
	{
		_originalTargetPosition = _transform.position;
		_planeNormal = (_camera.transform.position - _transform.position).normalized;
		// Zeroing both points means the first OnDrag after a press only records a position and
		// applies no rotation.
		_mousePosition = _previousMousePosition = Vector3.zero;
		_deltaPosition = _transform.position - _camera.ScreenToWorldPoint(data.pointerCurrentRaycast.screenPosition);
	}

	public void OnDrag(PointerEventData data)
	{
		var ray = _camera.ScreenPointToRay(Input.mousePosition);
		_mousePosition = LinePlaneIntersect(ray.origin, ray.direction, _originalTargetPosition, _planeNormal);

		// Vector3.zero marks a missed intersection, so such frames and the first frame of a drag
		// are skipped.
		if (_previousMousePosition != Vector3.zero && _mousePosition != Vector3.zero)
		{
			Vector3 rotateAround = IsParallel(_transform.forward, _planeNormal) ? _planeNormal : Vector3.Cross(_transform.forward, _planeNormal);
			// The drag is projected onto the axis across forward and the plane normal, scaled by
			// 200 and divided by the camera depth. For example, a 0.01 move at depth 2 gives 0.01
			// × 200 / 2 = 1 degree.
			float rotateAmount = MagnitudeInDirection(_mousePosition - _previousMousePosition, rotateAround) * _rotateSpeedMultiplier / GetDistanceMultiplier();
			_bufferAngle += rotateAmount;
			if (isBallistic)
				_bufferAngle = Mathf.Clamp(_bufferAngle, 25f, 90f);
			else
				_bufferAngle = Mathf.Clamp(_bufferAngle, 0, 90f);
			_transform.Rotate(_transform.forward, rotateAmount, Space.Self);
			// The z from Rotate is overwritten with the clamped buffer, while x and y are kept.
			_transform.localRotation = Quaternion.Euler(_transform.localEulerAngles.x, _transform.localEulerAngles.y, _bufferAngle);
			// The fill is proportional to z, so 90 degrees gives 0.0027 × 90 = 0.243.
			_circle.fillAmount = 0.0027f*_transform.localEulerAngles.z;
			if (OnRotateAngle != null)
			{
				OnRotateAngle(_bufferAngle);
				// The field text is refreshed only when a listener is subscribed.
				_inputField.text = _bufferAngle.ToString("0");
			}
		}

		_previousMousePosition = _mousePosition;
	}

	private Vector3 LinePlaneIntersect(Vector3 linePoint, Vector3 lineVec, Vector3 planePoint, Vector3 planeNormal)
	{
		float distance = LinePlaneDistance(linePoint, lineVec, planePoint, planeNormal);
		// A zero distance, from a parallel ray or an origin on the plane, returns Vector3.zero,
		// which OnDrag treats as no hit.
		return distance != 0 ? linePoint + lineVec * distance : Vector3.zero;
	}

	private float LinePlaneDistance(Vector3 linePoint, Vector3 lineVec, Vector3 planePoint, Vector3 planeNormal)
	{
		var dot = Vector3.Dot(planePoint - linePoint, planeNormal);
		var normal = Vector3.Dot(lineVec, planeNormal);
		// The ray parameter is ((planePoint − linePoint)·n) / (lineVec·n), and it is 0 when the
		// line runs parallel to the plane.
		return normal != 0 ? dot / normal : 0;
	}

	// Lengths of vectors need to be greater than 0.0001f for accurate calculations
	private bool IsParallel(Vector3 direction, Vector3 otherDirection, float precision = 0.0001f)
	{
		return (Vector3.Cross(direction, otherDirection).sqrMagnitude < precision);
	}

	private float MagnitudeInDirection(Vector3 vector, Vector3 direction, bool normalizeParameters = true)
	{
		if (normalizeParameters)
			direction.Normalize();
		return Vector3.Dot(vector, direction);
	}
	
	private float GetDistanceMultiplier()
	{
		// This is the object's depth along the camera's forward axis, floored at 0.01 so the
		// division in OnDrag stays bounded.
		return Mathf.Max(0.01f, Mathf.Abs(MagnitudeInDirection(_transform.position - _camera.transform.position, _camera.transform.forward, true)));
	}

	public void InputFieldAngle(string inputText)
	{
		// Empty input falls back to the lower bound of the current range.
		if (inputText.Length == 0)
		{
			if (isBallistic)
				inputText = "25";
			else
				inputText = "0";
		}
		// Text that is no number, such as a lone sign or dot, reads as 0 and is clamped below.
		float.TryParse(inputText, out _inputAngle);
		_bufferAngle = _inputAngle;
		if (isBallistic)
			_bufferAngle = Mathf.Clamp(_bufferAngle, 25f, 90f);
		else
			_bufferAngle = Mathf.Clamp(_bufferAngle, 0, 90f);
		// The clamped value is written back, so typing 95 shows 90, and 10 shows 25 in ballistic
		// mode.
		_inputField.text = _bufferAngle.ToString();
		_transform.localRotation = Quaternion.Euler(_transform.localEulerAngles.x, _transform.localEulerAngles.y, _bufferAngle);
		_circle.fillAmount = 0.0027f*_transform.localEulerAngles.z;
		if (OnRotateAngle != null)
		{
			OnRotateAngle(_bufferAngle);
		}
	}
}
