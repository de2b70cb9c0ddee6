/*
 * Table item that, on initialization, takes the first ItemBase under its children container,
 * initializes it and adopts it as a child. It slides along the parent's local x within ±0.43.
 */
using UnityEngine;

namespace Default
{
    public class OpticTableMain : ItemBase
    {
        public override void Initialize()
        {
            ItemBase item = itemData.ChildsContainer.GetComponentInChildren<ItemBase>();
            item.Initialize();
            item.ItemParent = this;
            ItemChilds.Add(item);
        }

        public override void TunePosition(Vector3 position)
        {
            float x = itemData.Transform.parent.InverseTransformPoint(position).x;
            x = Mathf.Clamp(x, -.43f, .43f);
            SetPosition(1, new Vector3(x, 0, 0));
        }
    }
}
