using System;
using System.Windows.Forms;
using Braritor.HyperDAL;

namespace VB
{
    internal static class UseSqlCommand
    {
        [STAThread()]
        public static void Main()
        {
            // Runs before the form exists, since every click creates a broker.
            PersistenceBroker.Initialize();
            Application.Run(new frmMain());
        }
    }
}
