namespace VB
{
    [Microsoft.VisualBasic.CompilerServices.StandardModule()]
    internal sealed class RuntimePersistence
    {
        [System.STAThread()]
        public static void Main()
        {
            // The persistence broker is initialized before the form is created, so anything the
            // form loads can use it.
            Braritor.HyperDAL.PersistenceBroker.Initialize();
            VB.frmMain _frmMain = new VB.frmMain();
            System.Windows.Forms.Application.Run(_frmMain);
        }
    }
}
