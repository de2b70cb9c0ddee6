/*
 * Replaces the system cursor with a texture chosen by item stage. SetCrosshair hides the system
 * cursor and picks a texture, and OnGUI draws that texture centred on the mouse while the
 * crosshair flag is on.
 */
using UnityEngine;

namespace Default
{
    public class MouseHoverState : MonoBehaviour
    {
        public Texture2D _take;
        public Texture2D _moveOnTable;
        public Texture2D _moveOnAbstractArea;
        public Texture2D _connect;
        public Texture2D _gizmo;

        private bool _isCrosshair;
        private Texture2D _currentTexture;
        private bool _isStylusActive;
        private bool _isZCoreActive;
        void Start()
        {
        }

        void OnGUI()
        {
            if (_isCrosshair)
            {
                Vector3 mousePosition = Input.mousePosition;
                // GUI y runs down from the top, so mouse y is flipped: on a 1080-pixel screen,
                // with the mouse at y 100 and a 32-pixel texture, the top edge is 1080 - 100 - 16
                // = 964.
                GUI.DrawTexture(new Rect(mousePosition.x - _currentTexture.width / 2,
                    Screen.height - mousePosition.y - _currentTexture.height / 2, _currentTexture.width,
                    _currentTexture.height), _currentTexture);
            }
        }

        public void SetCrosshair(EItemStage itemStage)
        {
            switch (itemStage)
            {
                // None changes nothing and keeps the current cursor and texture; Default restores
                // the system cursor.
                case EItemStage.None:
                    break;
                case EItemStage.Default:
                    SetActiveCursor(true);
                    break;
                case EItemStage.Take:
                    SetActiveCursor(false);
                    _currentTexture = _take;
                    break;
                case EItemStage.PlacableArea:
                    SetActiveCursor(false);
                    _currentTexture = _moveOnTable;
                    break;
                case EItemStage.UnplacableArea:
                    SetActiveCursor(false);
                    _currentTexture = _moveOnAbstractArea;
                    break;
                case EItemStage.Connection:
                    SetActiveCursor(false);
                    _currentTexture = _connect;
                    break;
                case EItemStage.Gizmo:
                    SetActiveCursor(false);
                    _currentTexture = _gizmo;
                    break;
            }
        }

        void SetActiveCursor(bool value)
        {
            Cursor.visible = value;
            // The system cursor and the drawn crosshair are always opposite.
            _isCrosshair = !value;
        }

        private void OnDisable()
        {
            // Restores the system cursor so that it is not left hidden when this component turns
            // off.
            SetActiveCursor(true);
        }
    }
}
