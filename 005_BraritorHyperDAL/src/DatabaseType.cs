/*
 * Three int-backed database types, where None is zero and so the default.
 */
namespace Braritor.HyperDAL
{
	public enum DatabaseType : int
	{
		None,
		File,
		Service
	}
}
