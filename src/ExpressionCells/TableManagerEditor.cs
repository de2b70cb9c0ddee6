/*
 * Declares TableManagerEditor, an empty class with no members.
 */
using UnityEngine;

namespace ExpressionCells
{
    public class TableManagerEditor
    {
        
    }
}
