/*
 * Extension that records which ItemBase belongs to an entity in the shared ItemBase.Storage array,
 * indexed by entity id.
 */
using Default;

using Pixeye.Actors;

using System;

namespace Sandbox.Scripts.Actors.Common
{
    public static class EntExtension
    {
       public static void Bind(this ent entity, ItemBase itemBase)
        {
            if (entity.id >= ItemBase.Storage.Length)
            {
                // Grows the array to twice the id, so an id of 8 with a length of 8 resizes it to
                // 16, leaving room for later ids.
                Array.Resize(ref ItemBase.Storage, entity.id << 1);
            }

            ItemBase.Storage[entity.id] = itemBase;
        }
    }

}
