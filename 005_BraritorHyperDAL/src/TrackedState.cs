namespace Braritor.HyperDAL
{
    /// <summary>
    /// Represents object states such as new, old, dirty or clean
    /// </summary>
    enum TrackedState
    {
        New         = 0x0001,
        NewDirty    = 0x0002,
        OldClean    = 0x0004,
        OldDirty    = 0x0008,
        OldDelete   = 0x0010,
    }
}
