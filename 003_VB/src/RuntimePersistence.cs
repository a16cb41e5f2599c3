/*
 * Entry point that initializes the persistence broker, then runs the main form on a
 * single-threaded apartment thread.
 */
namespace VB
{
    [Microsoft.VisualBasic.CompilerServices.StandardModule()]
    internal sealed class RuntimePersistence
    {
        [System.STAThread()]
        public static void Main()
        {
            Braritor.HyperDAL.PersistenceBroker.Initialize();
            System.Windows.Forms.Application.Run(new VB.frmMain());
        }
    }
}
