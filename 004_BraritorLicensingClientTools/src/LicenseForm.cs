/*
 * Provides a Windows Forms dialog that lists the licence GUIDs found in a chosen XML licence file
 * and shows the active licence code and password for the one selected. The user picks a path with
 * Browse. Open reads the licenseGuid attribute of each /BrariTor/Products/BrariTorProduct node
 * into the combo box. Create License passes the path and the selected GUID to
 * SmartLicenseProvider.GetActiveTicket and formats the two returned strings into dash-separated
 * groups. Refresh clears the list and both outputs and unlocks the file name box so another file
 * can be chosen. Captions come from the MainForm resource set for the current culture.
 */
using System ;
using System.Text;
using System.Xml ;
using System.ComponentModel ;
using System.Globalization ;
using System.Resources ;
using System.Xml.Serialization ;
using System.Diagnostics.CodeAnalysis ;
using System.Security.Cryptography ;
using Braritor.Licensing.Client ;
using System.Windows.Forms;

namespace Braritor.Licensing.Client.Tools
{
	public partial class LicenseForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Name of the attribute read from each product node to fill the combo box.
        /// </summary>
        private const string licenseGuid="licenseGuid";
		
		private System.Windows.Forms.GroupBox groupLicenseInfo;
		private System.Windows.Forms.TextBox tbActiveLicensePassword;
		private System.Windows.Forms.TextBox tbActiveLicenseCode;
		private System.Windows.Forms.ComboBox cbTickets;
		private System.Windows.Forms.Label lblActiveLicenses;
		private System.Windows.Forms.Button btnRefreshTickets;
		private System.Windows.Forms.Label lblLicenseFile;
		private System.Windows.Forms.TextBox tbLicenseFileName;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.Button btnCreateLicense;
		private System.Windows.Forms.Button btnClose;

		
		private System.ComponentModel.Container components = null;

		public LicenseForm()
		{

			InitializeComponent();

			
			Text = MainForm.Resources.GetString("LicenseMaintenance", CultureInfo.CurrentCulture);
			lblLicenseFile.Text = MainForm.Resources.GetString("LicenseFile", CultureInfo.CurrentCulture);
			lblActiveLicenses.Text = MainForm.Resources.GetString("ActiveLicenses", CultureInfo.CurrentCulture);
			btnBrowse.Text = MainForm.Resources.GetString("Browse", CultureInfo.CurrentCulture);
			btnOpen.Text = MainForm.Resources.GetString("Open", CultureInfo.CurrentCulture);
			groupLicenseInfo.Text = MainForm.Resources.GetString("LicenseInfo", CultureInfo.CurrentCulture);
			btnClose.Text = MainForm.Resources.GetString("Close", CultureInfo.CurrentCulture);
			btnCreateLicense.Text = MainForm.Resources.GetString("CreateLicenseString", CultureInfo.CurrentCulture);



		}

		/// <summary>
		/// Disposes the designer container only on explicit disposal, not during finalization.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		private void BtnBrowse_Click(object sender, System.EventArgs e)
		{
            OpenFileDialog openFileDialog = new OpenFileDialog();

			openFileDialog.Filter = MainForm.Resources.GetString("LicenseFileFilter", CultureInfo.CurrentCulture);

			openFileDialog.FilterIndex = 1;
			openFileDialog.RestoreDirectory = true;

			if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{				
				this.tbLicenseFileName.Text = openFileDialog.FileName;
				
				tbLicenseFileName.Select();
				tbLicenseFileName.Focus();
			}
		}

		private void BtnOpen_Click(object sender, System.EventArgs e)
		{
		  if (tbLicenseFileName.Text!="")
		  {
              // Locks the path and the list while the file is read, so the user cannot change
              // either mid-load.
              this.tbLicenseFileName.ReadOnly=true;
              this.btnRefreshTickets.Enabled=false;
              this.btnBrowse.Enabled=false;
              this.btnOpen.Enabled=true;
              this.btnClose.Enabled=true;
              this.cbTickets.Enabled=false;

              this.cbTickets.Items.Clear();
              // Any failure to load or query the file is swallowed here. The combo box keeps
              // whatever entries were added before the failure and is still re-enabled below.
              try
              {
                  XmlDocument document = new XmlDocument();
                  // A null resolver stops Load from fetching external DTDs or entities that the
                  // file references.
                  document.XmlResolver = null;
                  document.Load(tbLicenseFileName.Text);

                  XmlNodeList nodes = document.SelectNodes("/BrariTor/Products/BrariTorProduct");

                  foreach ( XmlNode node in nodes )
                  {
                      // The per-node catch lets one bad node be skipped without abandoning the
                      // rest of the list.
                      try
                      {
                          // A node without the attribute is still listed as an empty string, so
                          // the list holds one entry per product node.
                          string guid = "";

                          XmlAttribute attribute = node.Attributes[licenseGuid];
                          if ( attribute != null )
                             guid = attribute.Value;

                          cbTickets.Items.Add(guid); 
                      }
                      catch
                      {
                      }
                  }

              }
              catch  
              {
              }

              this.cbTickets.Enabled=true;
              this.cbTickets.Select();
              cbTickets.Focus();

              Update();
		  }
          else
          {
              this.tbLicenseFileName.Select();
              tbLicenseFileName.Focus();

              MessageBox.Show(this, MainForm.Resources.GetString("EmptyFileName", CultureInfo.CurrentCulture),MainForm.Resources.GetString("Error", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Information);
          }
		}

		private void BtnRefreshTickets_Click(object sender, System.EventArgs e)
		{
			cbTickets.Items.Clear() ;
			tbLicenseFileName.ReadOnly=false ;
			btnRefreshTickets.Enabled=true ;
			btnBrowse.Enabled=true ;
			btnOpen.Enabled=false ;
			btnClose.Enabled=false ;
			tbLicenseFileName.Select();
			tbLicenseFileName.Focus();
			tbActiveLicenseCode.Text="";
			tbActiveLicensePassword.Text="";
			Update();
		}

		private void BtnCreateLicense_Click(object sender, System.EventArgs e)
		{  
			// Requires a real selection, because an empty list or no selected item would give
			// GetActiveTicket no GUID.
			if (cbTickets.Items.Count<=0 || cbTickets.SelectedItem==null)
			{
		  	cbTickets.Select();
		  	cbTickets.Focus();
              MessageBox.Show(this, MainForm.Resources.GetString("NoTicketsAvailable", CultureInfo.CurrentCulture),MainForm.Resources.GetString("Warning", CultureInfo.CurrentCulture), MessageBoxButtons.OK , MessageBoxIcon.Information);			
				// Resetting DialogResult to None keeps a modal form open after this click.
				this.DialogResult=DialogResult.None;

				return;
			}

		  
          // Element 0 of the returned array is shown as the code and element 1 as the password.
          // Both go through the same formatter.
          string[] ticket = SmartLicenseProvider.GetActiveTicket(tbLicenseFileName.Text, cbTickets.SelectedItem as string);

          tbActiveLicenseCode.Text=FormatActiveLicenseCode(ticket[0]);
          tbActiveLicensePassword.Text=FormatActiveLicenseCode(ticket[1]);
		}


		/// <summary>
		/// Splits the first 37 characters into seven groups of 6, 5, 5, 5, 5, 5 and 6 and drops any
		/// extra characters. A non-empty input shorter than 37 characters makes Substring throw
		/// ArgumentOutOfRangeException. For example, a 37-character input yields 43 characters with
		/// six dashes.
		/// </summary>
		private string FormatActiveLicenseCode(string code)
		{
		  // Empty input returns empty, so Substring is never reached when there is nothing to
		  // format.
		  if (code=="")
		  {
		  	return "";
		  }

		  int endGroupLength = 6;

		  StringBuilder sb = new StringBuilder();

		  sb.Append(code.Substring(0, endGroupLength));
		  sb.Append("-");
		  sb.Append(code.Substring(endGroupLength, 5));
		  sb.Append("-");
		  sb.Append(code.Substring(endGroupLength + 5, 5));
		  sb.Append("-");
		  sb.Append(code.Substring(endGroupLength + 10, 5));
		  sb.Append("-");
		  sb.Append(code.Substring(endGroupLength + 15, 5));
		  sb.Append("-");
		  sb.Append(code.Substring(endGroupLength + 20, 5));
		  sb.Append("-");
		  // The last group starts at offset 31 and takes 6 characters, ending at character 37.
		  sb.Append(code.Substring(endGroupLength + 25, endGroupLength));

		  return sb.ToString();
		}




	} 
}
