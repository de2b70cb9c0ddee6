using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    /// <summary>
    /// Angle readout beside a prism: two arcs whose fill is the angle as a part of a full turn,
    /// and the incidence and refraction angles in degrees, filled by the laser while its beam
    /// passes through the prism.
    /// </summary>
    public class PrismHelper : MonoBehaviour
    {
        [SerializeField] private Image _imgIncidence;
        [SerializeField] private Image _imgRefraction;
        [SerializeField] private Text _txtIncidence;
        [SerializeField] private Text _txtRefraction;

        public Image ImgIncidence { get => _imgIncidence; set => _imgIncidence = value; }
        public Image ImgRefraction { get => _imgRefraction; set => _imgRefraction = value; }
        public Text TxtIncidence { get => _txtIncidence; set => _txtIncidence = value; }
        public Text TxtRefraction { get => _txtRefraction; set => _txtRefraction = value; }
    }
}
