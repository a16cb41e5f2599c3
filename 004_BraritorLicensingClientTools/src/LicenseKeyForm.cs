using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Braritor.Licensing.Client;

namespace Braritor.Licensing.Client.Tools
{
	/// <summary>
	/// Applies a serial number or an activation key to a licence of a licence file.
	/// </summary>
	public class LicenseKeyForm : LicenseForm
	{
		private Label lblKey;
		private TextBox tbKey;
		private Button btnApply;
		private bool activation;

		public LicenseKeyForm()
		{
			lblKey = new Label();
			lblKey.Location = new Point(10, 25);
			lblKey.Size = new Size(490, 20);
			tbKey = new TextBox();
			tbKey.Location = new Point(10, 48);
			tbKey.Size = new Size(490, 20);
			btnApply = new Button();
			btnApply.Location = new Point(330, 76);
			btnApply.Size = new Size(170, 26);
			btnApply.Text = MainForm.Resources.GetString("Apply", CultureInfo.CurrentCulture);
			btnApply.Click += new EventHandler(BtnApply_Click);

			// The base group's licence-code controls are replaced by the key entry, which reuses
			// the same positions.
			LicenseInfo.Controls.Clear();
			LicenseInfo.Controls.AddRange(new Control[] { lblKey, tbKey, btnApply });
		}

		/// <summary>
		/// true: the key is an activation key; false: the key is a serial number.
		/// </summary>
		public void ApplyMode(bool activationKey)
		{
			// Until this is called, activation is false and the title and key label have no text,
			// so it should run before the form is shown.
			activation = activationKey;
			Text = MainForm.Resources.GetString(activation ? "ActivateLicense" : "UnlockLicense", CultureInfo.CurrentCulture);
			lblKey.Text = MainForm.Resources.GetString(activation ? "ActivationKey" : "SerialNumber", CultureInfo.CurrentCulture);
		}

		private void BtnApply_Click(object sender, EventArgs e)
		{
			// A licence must be chosen before the key is checked.
			if (SelectedLicense == null)
			{
				MessageBox.Show(this, MainForm.Resources.GetString("NoTicketsAvailable", CultureInfo.CurrentCulture), MainForm.Resources.GetString("Warning", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			if (tbKey.Text.Trim() == "")
			{
				tbKey.Focus();
				MessageBox.Show(this, MainForm.Resources.GetString("EmptyKey", CultureInfo.CurrentCulture), MainForm.Resources.GetString("Warning", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			// The key is trimmed the same way for the check and for the call. The result is only
			// reported, and the form stays open.
			bool applied = activation
				? SmartLicenseProvider.ActiveLicense(LicenseFileName, SelectedLicense, tbKey.Text.Trim())
				: SmartLicenseProvider.UnlockLicense(LicenseFileName, SelectedLicense, tbKey.Text.Trim());

			if (applied)
				MessageBox.Show(this, MainForm.Resources.GetString("KeyApplied", CultureInfo.CurrentCulture), MainForm.Resources.GetString("Information", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Information);
			else
				MessageBox.Show(this, MainForm.Resources.GetString("KeyRefused", CultureInfo.CurrentCulture), MainForm.Resources.GetString("Error", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}
