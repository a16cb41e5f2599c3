using System.Drawing;
using System.Windows.Forms;

namespace Braritor.Licensing.Client.Tools
{
	public partial class LicenseForm
	{
		private void InitializeComponent()
		{
			this.lblLicenseFile = new Label();
			this.tbLicenseFileName = new TextBox();
			this.btnBrowse = new Button();
			this.btnOpen = new Button();
			this.lblActiveLicenses = new Label();
			this.cbTickets = new ComboBox();
			this.btnRefreshTickets = new Button();
			this.groupLicenseInfo = new GroupBox();
			this.tbActiveLicenseCode = new TextBox();
			this.tbActiveLicensePassword = new TextBox();
			this.btnCreateLicense = new Button();
			this.btnClose = new Button();
			this.SuspendLayout();

			this.lblLicenseFile.Location = new Point(12, 15);
			this.lblLicenseFile.Size = new Size(100, 20);
			this.tbLicenseFileName.Location = new Point(115, 12);
			this.tbLicenseFileName.Size = new Size(245, 20);
			this.btnBrowse.Location = new Point(366, 10);
			this.btnBrowse.Size = new Size(75, 24);
			this.btnBrowse.Click += new System.EventHandler(this.BtnBrowse_Click);
			this.btnOpen.Location = new Point(447, 10);
			this.btnOpen.Size = new Size(75, 24);
			this.btnOpen.Click += new System.EventHandler(this.BtnOpen_Click);

			this.lblActiveLicenses.Location = new Point(12, 45);
			this.lblActiveLicenses.Size = new Size(100, 20);
			this.cbTickets.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbTickets.Location = new Point(115, 42);
			this.cbTickets.Size = new Size(326, 21);
			this.btnRefreshTickets.Location = new Point(447, 40);
			this.btnRefreshTickets.Size = new Size(75, 24);
			this.btnRefreshTickets.Text = "...";
			this.btnRefreshTickets.Click += new System.EventHandler(this.BtnRefreshTickets_Click);

			this.groupLicenseInfo.Location = new Point(12, 75);
			this.groupLicenseInfo.Size = new Size(510, 110);
			this.tbActiveLicenseCode.Location = new Point(10, 22);
			this.tbActiveLicenseCode.Size = new Size(490, 20);
			this.tbActiveLicenseCode.ReadOnly = true;
			this.tbActiveLicensePassword.Location = new Point(10, 48);
			this.tbActiveLicensePassword.Size = new Size(490, 20);
			this.tbActiveLicensePassword.ReadOnly = true;
			this.btnCreateLicense.Location = new Point(330, 76);
			this.btnCreateLicense.Size = new Size(170, 26);
			this.btnCreateLicense.Click += new System.EventHandler(this.BtnCreateLicense_Click);
			this.groupLicenseInfo.Controls.AddRange(new Control[] { this.tbActiveLicenseCode, this.tbActiveLicensePassword, this.btnCreateLicense });

			this.btnClose.DialogResult = DialogResult.Cancel;
			this.btnClose.Location = new Point(447, 195);
			this.btnClose.Size = new Size(75, 26);

			this.AcceptButton = this.btnOpen;
			this.CancelButton = this.btnClose;
			this.ClientSize = new Size(534, 231);
			this.Controls.AddRange(new Control[] { this.lblLicenseFile, this.tbLicenseFileName, this.btnBrowse, this.btnOpen,
				this.lblActiveLicenses, this.cbTickets, this.btnRefreshTickets, this.groupLicenseInfo, this.btnClose });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The licence file named in the form.
		/// </summary>
		protected string LicenseFileName
		{
			get { return tbLicenseFileName.Text; }
		}

		/// <summary>
		/// The licence chosen in the list, or null.
		/// </summary>
		protected string SelectedLicense
		{
			get { return cbTickets.SelectedItem as string; }
		}

		/// <summary>
		/// The box that shows what is done with the chosen licence.
		/// </summary>
		protected GroupBox LicenseInfo
		{
			get { return groupLicenseInfo; }
		}
	}
}
