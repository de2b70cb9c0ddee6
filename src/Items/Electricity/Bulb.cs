/*
 * Renders a light bulb driven by a SharpCircuit Lamp, turning the lamp's filament temperature into
 * emission colours on two mesh materials and into a point light. Initialize picks the filament and
 * glass materials, darkens everything through DisableSimulation and builds the lamp with its
 * plugs. While the simulation is on, Update computes an intensity and a colour from the lamp
 * temperature each frame and feeds both into the material and light setters. Turning the
 * simulation off pushes black with zero intensity into the same setters.
 */
using SharpCircuit;
using UnityEngine;

namespace Items.Electricity
{
    public class Bulb : Default.ItemBase, ICircuitElement
    {
        [SerializeField] private float nominalPower = 3f;
        [SerializeField] private float nominalVoltage = 6f;
        [SerializeField] private float coolTime = 1f;
        [SerializeField] private float warmTime = 1f;
        [SerializeField] private float resistance = 1f;
        
        [SerializeField] private Light lightSource;
        [SerializeField] private float maxLightIntensity;
        private Material _tungstenMaterial;
        private Material _glassMaterial;

        /// <summary>
        /// Cached shader property id, so the per-frame SetColor calls skip a string lookup.
        /// </summary>
        private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");

        public GameObject GoPlus;
        public GameObject GoMinus;
        
        private Lamp _lamp;
        
        public override void Initialize()
        {
            CircuitElementId = gameObject.GetInstanceID();
            // Material slots 4 and 7 of the first renderer are the ones that glow; emission is
            // switched on so their emission colour shows.
            _tungstenMaterial = itemData.MeshRenderers[0].materials[4];
            _glassMaterial = itemData.MeshRenderers[0].materials[7];
            _tungstenMaterial.EnableKeyword("_EMISSION");
            _glassMaterial.EnableKeyword("_EMISSION");
            // DisableSimulation only touches materials and light, so it can run before the lamp
            // exists.
            DisableSimulation();
            CreateCircuitElement();
        }

        private void Update()
        {
            if (IsEnableSimulation)
            { 
                var intensity = GetIntensity();
                var color = GetTempColor();
                SetTungstenProperties(color, intensity);
                SetLightProperties(color, intensity);
            }
        }

        /// <summary>
        /// Colour ramps through red, then yellow, then white: at 1000 red is (1000-800)/400 = 0.5;
        /// at 1450 the colour is (1, 0.5, 0); at 2050 it is (1, 1, 0.5). Anything under 800 gives
        /// black, and 2400 or more gives white.
        /// </summary>
        private Color GetTempColor()
        {
            if (_lamp.temp < 1200)
            {
                var red = (float) (_lamp.temp - 800) / 400;
                if (red < 0)
                    red = 0;
                return new Color(red, 0, 0);
            }
            if (_lamp.temp < 1700)
            {
                var green = (float) (_lamp.temp - 1200) / 500;
                if (green < 0)
                    green = 0;
                return new Color(1, green, 0);
            }

            if (_lamp.temp < 2400)
            {
                var blue = (float) (_lamp.temp - 1700) / 700;
                if (blue < 0)
                    blue = 0;
                return new Color(1, 1, blue);
            }
            return Color.white;
        }

        private float GetIntensity()
        {
            // Starts at 800 like the colour ramp and has no upper bound: 1600 gives 2, then / 4 =
            // 0.5.
            var intensity = (float) (_lamp.temp - 800) / 400;
            if (intensity < 0)
                intensity = 0;
            return intensity / 4f;
        }

        public override void EnableSimulation()
        {
            IsEnableSimulation = true;
        }

        public override void DisableSimulation()
        {
            IsEnableSimulation = false;
            SetLightProperties(Color.black, 0);
            SetTungstenProperties(Color.black, 0);
        }

        private void SetTungstenProperties(Color color, float intensity)
        {
            _tungstenMaterial.SetColor(EmissionColor, color * intensity);
            // The glass factor is exp(1 - 1/i²): at i = 1 it is 1 (times 2), and at i = 0 the
            // float division gives infinity, so exp yields 0 and the glass goes dark.
            _glassMaterial.SetColor(EmissionColor, color * Mathf.Exp(1 - (1 / Mathf.Pow(intensity,2))) * 2);
        }

        private void SetLightProperties(Color color, float intensity)
        {
            var intensitySquared = Mathf.Pow(intensity, 2);
            // Brightness is carried by the colour scale below; the intensity field itself stays
            // fixed at the maximum.
            lightSource.intensity = maxLightIntensity;
            lightSource.color = (color+Color.gray) * Mathf.Exp(1 - 1 / intensitySquared);
            // Range grows with i² up to 0.4: i = 0.5 gives 0.25 * 0.4 = 0.1.
            lightSource.range = Mathf.Clamp(intensitySquared * 0.4f, 0, 0.4f);
        }
        
        public int CircuitElementId { get; set; }

        public void CreateCircuitElement()
        {
            GoPlus.AddComponent<Default.Plug>();
            GoMinus.AddComponent<Default.Plug>();
            
            // The lamp takes its nominal power, voltage and heating and cooling times from the
            // serialized fields.
            _lamp = new Lamp
            {
                nom_pow = nominalPower,
                nom_v = nominalVoltage,
                coolTime = coolTime,
                warmTime = warmTime
            };
            var plugToLead =
                new System.Collections.Generic.Dictionary<GameObject, Circuit.Lead>
                {
                    {GoPlus, _lamp.leadIn},
                    {GoMinus, _lamp.leadOut},
                };
            foreach (var plug in plugToLead)
            {
                plug.Key.GetComponent<Default.Plug>().Init(CircuitElementId, plug.Value);
            }
        }
        
        public void AddCircuitElementTo(ref Circuit circuit)
        {
            circuit.AddElement(_lamp);
        }
    }
}
