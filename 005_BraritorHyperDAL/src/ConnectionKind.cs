/*
 * Connection kinds; the update builder below names parameters for ORA and SQL, and uses '?' for
 * the others.
 */
namespace Braritor.HyperDAL
{
	public enum ConnectionKind : int
	{
		ODBC,
		OLE,
		ORA,
		SQL
	}
}
