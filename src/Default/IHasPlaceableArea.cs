/*
 * Contract exposing a read-only position for an object's placeable area.
 */
using UnityEngine;

namespace Default
{
    public interface IHasPlaceableArea
    {
        Vector3 PlaceableAreaPosition { get; }
    }
}
