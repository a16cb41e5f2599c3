namespace Braritor.HyperDAL
{
   /// <summary>
   /// Represents generic ObjectState.
   /// </summary>
   internal enum EntityState
   {
      New       = 0x0001,
      NewDirty  = 0x0002,
      OldClean  = 0x0004,
      OldDirty  = 0x0008,
      OldDelete = 0x0010,
   }
}
