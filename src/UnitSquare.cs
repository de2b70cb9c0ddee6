/*
 * Marker unit for a squared term; it adds no members to Unit.
 */
using UnityEngine;

public class UnitSquare : Unit
{
}
