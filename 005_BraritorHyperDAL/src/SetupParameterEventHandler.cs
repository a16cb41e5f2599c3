namespace Braritor.HyperDAL
{
	public delegate void SetupParameterEventHandler( object sender, SetupParameterEventArgs e );
}
