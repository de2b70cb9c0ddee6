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

        public Image ImgIncidence => _imgIncidence;
        public Image ImgRefraction => _imgRefraction;
        public Text TxtIncidence => _txtIncidence;
        public Text TxtRefraction => _txtRefraction;
    }
}
