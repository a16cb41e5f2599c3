/*
 * Main window of a Windows Forms tool that offers three buttons, each opening a modal dialog. A
 * static constructor loads the embedded message resources once, and the instance constructor uses
 * them to set the title and button captions for the current culture. Main enables visual styles
 * and runs this form as the application's message loop. The license and download buttons share one
 * dialog class and differ only in the flag passed to ApplyMode before it is shown.
 */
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

        /// <summary>
        /// Must equal the full name of the embedded resource, without the .resources suffix, or
        /// every lookup throws MissingManifestResourceException.
        /// </summary>
        private const string BASE_NAME = "Braritor.Licensing.Client.Tools.Resources.Messages";

        #endregion

        #region Static Fields

        private static ResourceManager resources;

        #endregion

        private Button btnLicense;
        private Button btnDownload;
        private Button btnConfigure;

        /// <summary>
        /// Runs once before the type is first used, so resources is set before any constructor or
        /// the Resources property reads it.
        /// </summary>
        static MainForm()
        {
            resources = new ResourceManager(BASE_NAME, typeof(MainForm).Assembly);
        }

        internal static ResourceManager Resources
        {
            get
            {
                return resources;
            }
        }

        #region Fields

        private System.ComponentModel.Container components = null;

        #endregion

        #region Constructors

        public MainForm()
        {
            // Must run first because it creates the buttons; setting their Text earlier would hit
            // null fields.
            InitializeComponent();

            // Looks up CurrentCulture rather than CurrentUICulture, and falls back to the neutral
            // resources when no matching satellite exists.
            this.Text = resources.GetString("MAIN_TITLE", CultureInfo.CurrentCulture);

            btnConfigure.Text = resources.GetString("BTN_CONFIGURE", CultureInfo.CurrentCulture);
            btnLicense.Text = resources.GetString("BTN_LICENSE", CultureInfo.CurrentCulture);
            btnDownload.Text = resources.GetString("BTN_DOWNLOAD", CultureInfo.CurrentCulture);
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

        /// <summary>
        /// Windows Forms needs a single-threaded apartment for COM-based features such as dialogs
        /// and the clipboard.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }

        #endregion

        #region Event Handlers

        private void BtnConfigure_Click(Object sender, EventArgs e)
        {
            var form = new LicenseForm();
            // ShowDialog blocks until the dialog closes, and a modally shown form is not disposed
            // on close, hence the explicit Dispose.
            form.ShowDialog();
            form.Dispose();
        }

        private void BtnLicense_Click(Object sender, EventArgs e)
        {
            var form = new LicenseKeyForm();
            // The flag is false here and true in BtnDownload_Click.
            form.ApplyMode(false);
            form.ShowDialog();
            form.Dispose();
        }

        private void BtnDownload_Click(Object sender, EventArgs e)
        {
            var form = new LicenseKeyForm();
            form.ApplyMode(true);
            form.ShowDialog();
            form.Dispose();
        }
        #endregion

    }
}
