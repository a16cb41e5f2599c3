/*
 * Delegate signature that takes a sender object and a PersistenceEventArgs argument.
 */
namespace Braritor.HyperDAL
{
public delegate void PersistenceEventHandler (object sender, PersistenceEventArgs e);
}
