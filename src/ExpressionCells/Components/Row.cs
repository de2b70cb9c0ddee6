/*
 * Pairs a row's root transform, null until set, with a list of its Cell components.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ExpressionCells.Components
{
    public class Row
    {
        public Transform root { get; set; } = null;
        public List<Cell> Cells { get; } = new List<Cell>();
    }
}
