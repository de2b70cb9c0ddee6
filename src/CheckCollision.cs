/*
 * Sets the parent ItemBase's isOverlaping flag while a trigger tagged Unlayering stays in contact,
 * and clears it when one exits; the parent is looked up once in Start.
 */
using Default;
using UnityEngine;

public class CheckCollision : MonoBehaviour
{
    private ItemBase _itemBase;
    private void Start()
    {
        _itemBase = GetComponentInParent<ItemBase>();
    }
    private void OnTriggerExit(Collider other)
    {
        // Leaving any single Unlayering collider clears the flag, even if another one still
        // overlaps.
        if (other.CompareTag("Unlayering"))
        {
            _itemBase.isOverlaping = false;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        // Untagged colliders return early and never change the flag.
        if (other.CompareTag("Untagged"))
        {
            return;
        }

        if (other.CompareTag("Unlayering"))
        {
            _itemBase.isOverlaping = true;
        }


    }
}
