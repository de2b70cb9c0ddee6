namespace Default
{
    /// <summary>
    /// Inventory ids the code names, grouped by physics category; (int) of a member is the id of
    /// that item in the data's Inventory list.
    /// </summary>
    public static class Inventories
    {
        public enum Molecular
        {
            /// <summary>
            /// The scale (Weigher); items with mass offer to be put on it.
            /// </summary>
            Weight = 106,
        }
    }
}
