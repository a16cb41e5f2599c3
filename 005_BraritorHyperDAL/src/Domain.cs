namespace Braritor.HyperDAL
{
	using System;

	/// <summary>
	/// Enum NodeType
	/// </summary>
	
	public enum NodeType : int
	{
		/// <summary>
		/// Enum Clause
		/// </summary>
		Clause,
		/// <summary>
		/// Enum Predicate
		/// </summary>
		Predicate,
		/// <summary>
		/// Enum Operator
		/// </summary>
		Operator,
		/// <summary>
		/// Enum Unknown
		/// </summary>
		Unknown

	}

	public enum ObjectState : int
	{
        New     = 0x0001,
        NewDirty  = 0x0002,
        OldClean  = 0x0004,
        OldDirty  = 0x0008,
        OldDelete = 0x0010,
    }
}
