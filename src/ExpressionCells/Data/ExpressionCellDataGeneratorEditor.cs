/*
 * Declares ExpressionCellDataGeneratorEditor, an empty class with no members.
 */
using UnityEngine;

namespace ExpressionCells.Data
{
    public class ExpressionCellDataGeneratorEditor
    {
        
    }
}
