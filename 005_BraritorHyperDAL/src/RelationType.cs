namespace Braritor.HyperDAL
{
	/// <summary>
	/// Summary description for RelationType.
	/// </summary>
	public enum RelationType
	{
		OneToOne,
		OneToMany,
		Unknown
	}
}
