namespace Braritor.HyperDAL
{
	public delegate void SetupStringEventHandler( object sender, SetupStringEventArgs e );
}
