/*
 * Thermometer that shows the temperature of the liquid in the vessel it sits in, or air
 * temperature otherwise. Update looks for an IContainer on the parent each frame and calls
 * MeasureTemperature with that container's matter, or with null. MeasureTemperature reads a target
 * value from the SharpMoleculae thermometer and eases the displayed value toward it. UpdateView
 * writes the rounded number into the text and moves the column in the shader.
 */
using Default;
using SharpMoleculae.Matters;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace

namespace Items.Molecular
{
    public class Thermometer : ItemBase
    {
        [FormerlySerializedAs("_tText"),SerializeField] private Text temperatureText;
        
        private const double AirTemperature = 24;
        private const float LerpChangeTime = 0.5f;

        private float _displayingTemperature;
        
        private IContainer _containerItem;
        private SharpMoleculae.Measurer.Thermometer _thermometer;
        private Material _temperatureMaterial;

        public override void SetPositionOnTable(Vector3 position)
        {
            SetPositionAndRotation(2, position, Quaternion.Euler(-90, -65, 0));
        }

        public override void Initialize()
        {
            _thermometer = new SharpMoleculae.Measurer.Thermometer();
            _temperatureMaterial = itemData.MeshRenderers[0].materials[2];
        }

        private void Update()
        {
            // When the parent has no IContainer, the container cached earlier is kept and read.
            if (ItemParent != null)
            {
                // The parent's container is looked up each frame, so a thermometer moved to a
                // different vessel reads the new one.
                if (ItemParent.GetComponent<IContainer>() != null)
                {
                    _containerItem = ItemParent.GetComponent<IContainer>();
                }

                if (_containerItem?.Container?.Matter != null)
                {
                    MeasureTemperature(_containerItem?.Container?.Matter);
                    return;
                }
            }
            
            MeasureTemperature(null);
        }
        
        public void MeasureTemperature(Matter liquid)
        {
            if (liquid != null)
            {
                _thermometer.MeasureTemperature(_containerItem?.Container?.Matter);
            }
            else
            {
                // Null matter means no liquid, so the reading is the fixed 24 degrees of air.
                _thermometer.SetTemperature(AirTemperature);
            }

            var targetTemperature = (float)_thermometer.Temperature;

            // Within 0.01 of the target the display snaps to it, so the easing ends instead of
            // creeping forever.
            if (System.Math.Abs(_displayingTemperature - targetTemperature) < 0.01)
            {
                UpdateView(targetTemperature);
            }
            else
            {
                // Each frame covers deltaTime / 0.5 of the remaining gap; at 60 fps that is about
                // 3.3% per frame.
                UpdateView(Mathf.Lerp(_displayingTemperature, targetTemperature, Time.deltaTime / LerpChangeTime));
            }
        }

        private void UpdateView(float targetTemperature)
        {
            _displayingTemperature = targetTemperature;
            temperatureText.text = "t\n" + Mathf.RoundToInt(targetTemperature) + "°";
            // Maps -10..100 to 0..1, clamped; 45 degrees gives k = 0.5 and displacement
            // Lerp(0.445, 1, 0.5) = 0.7225.
            var k = Mathf.InverseLerp(-10, 100, targetTemperature);

            const float startPointOfTheDisplacement = 0.445F;
            var displacement = Mathf.Lerp(startPointOfTheDisplacement, 1, k);
            _temperatureMaterial.SetFloat("_DisplacementY", displacement);
        }
    }
}
