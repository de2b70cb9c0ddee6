/*
 * A Unity component that stores a cell's symbol and a linked data object, which is null by
 * default.
 */
using UnityEngine;

namespace ExpressionCells.Components
{
    public class Cell : MonoBehaviour
    {
        public GameObject dataObject = null;
        public string symbol;
    }
}
