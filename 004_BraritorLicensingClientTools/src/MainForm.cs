namespace Braritor.Licensing.Client.Tools
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Resources;
    using System.Globalization;


    public partial class MainForm : System.Windows.Forms.Form
    {
        #region Constants

        private const string BASE_NAME = "Braritor.Licensing.Client.Tools.Resources.Messages";

        #endregion

        #region Static Fields

        private static ResourceManager bundle;

        #endregion

        private Button btnLicense;
        private Button btnDownload;
        private Button btnConfigure;

        static MainForm()
        {
            bundle = new ResourceManager(BASE_NAME, typeof(MainForm).Assembly);
        }

        internal static ResourceManager Resources
        {
            get
            {
                return bundle;
            }
        }

        #region Fields

        private System.ComponentModel.Container components = null;

        #endregion

        #region Constructors

        public MainForm()
        {
            InitializeComponent();

            this.Text = bundle.GetString("MAIN_TITLE", CultureInfo.CurrentCulture);

            btnConfigure.Text = bundle.GetString("BTN_CONFIGURE", CultureInfo.CurrentCulture);
            btnLicense.Text = bundle.GetString("BTN_LICENSE", CultureInfo.CurrentCulture);
            btnDownload.Text = bundle.GetString("BTN_DOWNLOAD", CultureInfo.CurrentCulture);
        }

        #endregion

        #region Methods

        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }

        #endregion

        #region Event Handlers

        private void CmdConfigure_Click(Object sender, EventArgs e)
        {
            var client = new LicenseForm();
            client.ShowDialog();
            client.Dispose();
        }

        private void CmdLicense_Click(Object sender, EventArgs e)
        {
            var client = new LicenseForm2();
            client.ApplyMode(false);
            client.ShowDialog();
            client.Dispose();
        }

        private void CmdDownload_Click(Object sender, EventArgs e)
        {
            var client = new LicenseForm2();
            client.ApplyMode(true);
            client.ShowDialog();
            client.Dispose();
        }
        #endregion

    }
}
