/*
 * Event handler signature: receives the sender and a NotifyEventArgs payload.
 */
namespace Braritor.HyperDAL.Tools
{
	public delegate void NotifyEventHandler(object sender, NotifyEventArgs e);
}
