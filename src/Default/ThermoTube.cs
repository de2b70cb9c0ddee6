/*
 * Pairs two water tubes and runs a scripted set-up. When a connection finds the other tube, each
 * tube caches both tubes' tube, leg and tripod transforms, picks a tripod target 0.4 from the
 * partner and shows its notification. Each OnNotification press advances the pressed tube's step.
 * Step 1 raises both legs, slides this tripod to its target and shows the notification. Step 2
 * fills both tubes to 50. Step 3 shows the bung and from then on ties both water levels to the
 * partner's leg height.
 */
using System.Linq;
using Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    public class ThermoTube : ItemBase
    {
        public Transform _bung;
        public Transform _hosePart;
        public SkinnedMeshRenderer _mWater;
        public GameObject _hose;
        
        private ThermoTube _tube0;
        private Vector3 _toTube0;

        /// <summary>
        /// Starts at 1 and grows after each press, so presses past the third match no case.
        /// </summary>
        private int _nNotification = 1;
        
        public GameObject _notification;
        public Image _notificationBackground;
        public Text _notificationText;

        private Transform _tube0Trans;
        private Transform _leg0Trans;
        /// <summary>
        /// Target local position for this tube's tripod, taken from the partner tripod when the
        /// tubes pair.
        /// </summary>
        private Vector3 _tripod0Pos;

        private Transform _tube1Trans;
        private Transform _leg1Trans;
        private Transform _tripod1Trans;

        private bool _isLeg;
        private bool _isTripod;

        private bool _isAddWater;
        private float _waterNumber;
        private float _waterTillNumber;

        private float _legPosY;
        private bool _isRePosition;

        private bool _isWaterChanged;
        /// <summary>
        /// Velocity state and time for the SmoothDamp that links the water levels.
        /// </summary>
        private float yVelocity = 0.0F;
        private float smoothTime = 0.3F;
        
        
        private float _waterNumberTube0;
        
        public override void Initialize()
        {
            OnConnect += DetectAnotherTube;
        }

        private void OnDestroy()
        {
            OnConnect -= DetectAnotherTube;
        }

        public override void TunePosition(Vector3 position)
        {
            // Ignores the pointer position and only pins the tube's local y to -0.02.
            transform.localPosition = new Vector3(transform.localPosition.x, -0.02f, transform.localPosition.z) ;
        }

        private void DetectAnotherTube()
        {
            // The partner is the other water tube (id 39); once it is there, each tube takes the
            // other, so the steps can be followed on either. A tube alone does nothing.
            var tube = itemData.CreatedInventory.Inventories.FirstOrDefault(x => x.itemData.Id == 39 && x != this) as ThermoTube;
            if (tube != null)
            {
                _tube0 = tube;
                CashTubes();
                tube._tube0 = this;
                tube.CashTubes();
            }
        }

        private void CashTubes()
        {
            _tube1Trans = transform;
            _leg1Trans = transform.parent;
            // Relies on the hierarchy of tube under leg under tripod.
            _tripod1Trans = transform.parent.parent;

            _tube0Trans = _tube0.transform;
            _leg0Trans = _tube0.transform.parent;
            Transform  tripod0Trans = _tube0.transform.parent.parent;

            // Partner at z 0.2 and this tripod at 0.8 give a target z of 0.6; with equal z the
            // target is 0.4 below.
            if (tripod0Trans.localPosition.z < _tripod1Trans.localPosition.z)
            {
                _tripod0Pos = new Vector3(tripod0Trans.localPosition.x, tripod0Trans.localPosition.y,
                    tripod0Trans.localPosition.z + 0.4f);
            }
            else
            {
                _tripod0Pos = new Vector3(tripod0Trans.localPosition.x, tripod0Trans.localPosition.y,
                    tripod0Trans.localPosition.z - 0.4f);
            }
            
            // Both tubes call this on pairing, so both show their notification.
            _notification.SetActive(true);
        }

        public void OnNotification()
        {
            string closeWithBungText = LocalizationSettings.GetLocalizedString(5030);
            string pourWaterText = LocalizationSettings.GetLocalizedString(5043);
            
            switch (_nNotification)
            {
                case 3:
                    _notification.SetActive(false);
                    _bung.gameObject.SetActive(true);
                    _isRePosition = true;
                    break;
                case 2:
                    // The text is set for the next prompt while panel and background are hidden;
                    // the prompt reappears when the fill ends.
                    NotificationOff(closeWithBungText);
                    AddWater(50);
                    break;
                case 1:
                    // Hidden here and shown again by CreateHose once the legs and tripod have
                    // moved.
                    NotificationOff(pourWaterText);
                    _isLeg = true;
                    break;
            }

            _nNotification++;
        }

        private void NotificationOff(string text)
        {
            _notificationText.text = text;
            _notificationBackground.enabled = false;
            _notification.SetActive(false);
        }
        
        private void Update()
        {
            if (_isLeg)
            {
                // Both legs rise to local y 0.4 at 0.5 units per second; MoveTowards lands exactly
                // on the target, so the equality test ends the phase.
                Vector3 posTo = new Vector3(_leg0Trans.localPosition.x, 0.4f, _leg0Trans.localPosition.z );
                _leg0Trans.localPosition = Vector3.MoveTowards( _leg0Trans.localPosition, posTo, Time.deltaTime / 2);
                
                Vector3 posTo1 = new Vector3(_leg1Trans.localPosition.x, 0.4f,_leg1Trans.localPosition.z);
                _leg1Trans.localPosition = Vector3.MoveTowards(_leg1Trans.localPosition, posTo1, Time.deltaTime / 2);
                
                if (_leg0Trans.localPosition == posTo && _leg1Trans.localPosition == posTo1)
                {
                    _isLeg = false;
                    _isTripod = true;
                }
            }

            if (_isTripod)
            {
                Vector3 pos = _tripod0Pos;
                // The tripod moves at 1 unit per second to the target, taking the partner's x and
                // y too, but the end test checks z only.
                _tripod1Trans.localPosition = Vector3.MoveTowards( _tripod1Trans.localPosition, pos, Time.deltaTime);
                
                if (_tripod1Trans.localPosition.z == pos.z)
                {
                    _isTripod = false;
                    CreateHose();
                }
            }

            if (_isAddWater)
            {
                if (_waterNumber < _waterTillNumber)
                {
                    // At 40 per second a fill from 0 to 50 takes about 1.25 s; the else branch
                    // pins the final value to exactly 50.
                    _waterNumber += Time.deltaTime * 40;
                    _tube0._mWater.SetBlendShapeWeight(0, _waterNumber);
                    _mWater.SetBlendShapeWeight(0, _waterNumber);
                }
                else
                {
                    _waterNumber = _waterTillNumber;
                    _tube0._mWater.SetBlendShapeWeight(0, _waterNumber);
                    _mWater.SetBlendShapeWeight(0, _waterNumber);
                    _notification.SetActive(true);
                    _isAddWater = false;
                }
    
            }

            if (_isRePosition)
            {
                // Stays on once set. A partner leg at y 0.4 settles this tube at 0.4·125 = 50 and
                // the partner at 100 − 50 = 50; at y 0.2 they settle at 25 and 75.
                _legPosY = _leg0Trans.localPosition.y;
                _waterNumber = Mathf.SmoothDamp(_waterNumber, _legPosY * 125, ref yVelocity, smoothTime);
                _mWater.SetBlendShapeWeight(0, _waterNumber);
                _tube0._mWater.SetBlendShapeWeight(0, 100- _waterNumber);
            }
        }

        private void CreateHose()
        {
            _notification.SetActive(true);
        }

        private void AddWater(float number)
        {
            _waterTillNumber = number;
            _isAddWater = true;
        }
    }
}
