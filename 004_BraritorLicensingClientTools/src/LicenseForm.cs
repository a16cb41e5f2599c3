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
        private const string licenseGuid="licenseGuid";
		
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox tbActiveLicensePassword;
		private System.Windows.Forms.TextBox tbActiveLicenseCode;
		private System.Windows.Forms.ComboBox cbTickets;
		private System.Windows.Forms.Label lblActivceLicenses;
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
			lblActivceLicenses.Text = MainForm.Resources.GetString("ActiveLicenses", CultureInfo.CurrentCulture);
			btnBrowse.Text = MainForm.Resources.GetString("Browse", CultureInfo.CurrentCulture);
			btnOpen.Text = MainForm.Resources.GetString("Open", CultureInfo.CurrentCulture);
			groupBox1.Text = MainForm.Resources.GetString("LicenseInfo", CultureInfo.CurrentCulture);
			btnClose.Text = MainForm.Resources.GetString("Close", CultureInfo.CurrentCulture);
			btnCreateLicense.Text = MainForm.Resources.GetString("CreateLicenseString", CultureInfo.CurrentCulture);



		}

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
              this.tbLicenseFileName.ReadOnly=true;
              this.btnRefreshTickets.Enabled=false;
              this.btnBrowse.Enabled=false;
              this.btnOpen.Enabled=true;
              this.btnClose.Enabled=true;
              this.cbTickets.Enabled=false;

              this.cbTickets.Items.Clear();
              try
              {
                  XmlDocument xmldoc = new XmlDocument();
                  xmldoc.XmlResolver = null;
                  xmldoc.Load(tbLicenseFileName.Text);

                  XmlNodeList nodelist = xmldoc.SelectNodes("/BrariTor/Products/BrariTorProduct");

                  foreach ( XmlNode node in nodelist )
                  {
                      try
                      {
                          XmlAttribute temp_attribute = null; 

                          string tmp4 = "";

                          temp_attribute = node.Attributes[licenseGuid];
                          if ( temp_attribute != null )
                             tmp4 = temp_attribute.Value;

                          cbTickets.Items.Add(tmp4); 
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
			if (cbTickets.Items.Count<=0 || cbTickets.SelectedItem==null)
			{
		  	cbTickets.Select();
		  	cbTickets.Focus();
              MessageBox.Show(this, MainForm.Resources.GetString("NoTicketsAvailable", CultureInfo.CurrentCulture),MainForm.Resources.GetString("Warning", CultureInfo.CurrentCulture), MessageBoxButtons.OK , MessageBoxIcon.Information);			
				this.DialogResult=DialogResult.None;

				return;
			}

		  
		  string[] strActiveLicenseInfo;

          strActiveLicenseInfo = SmartLicenseProvider.GetActiveTicket(tbLicenseFileName.Text, cbTickets.SelectedItem as string);

          tbActiveLicenseCode.Text=FormatActiveLicenseCode(strActiveLicenseInfo[0]);
          tbActiveLicensePassword.Text=FormatActiveLicenseCode(strActiveLicenseInfo[1]);
		}


		private string FormatActiveLicenseCode(string codestr)
		{
		  if (codestr=="")
		  {
		  	return "";
		  }

		  int no_of_char_pos = 6;

		  StringBuilder sb = new StringBuilder();

		  sb.Append(codestr.Substring(0, no_of_char_pos));
		  sb.Append("-");
		  sb.Append(codestr.Substring(no_of_char_pos, 5));
		  sb.Append("-");
		  sb.Append(codestr.Substring(no_of_char_pos + 5, 5));
		  sb.Append("-");
		  sb.Append(codestr.Substring(no_of_char_pos + 10, 5));
		  sb.Append("-");
		  sb.Append(codestr.Substring(no_of_char_pos + 15, 5));
		  sb.Append("-");
		  sb.Append(codestr.Substring(no_of_char_pos + 20, 5));
		  sb.Append("-");
		  sb.Append(codestr.Substring(no_of_char_pos + 25, no_of_char_pos));

		  return sb.ToString();
		}




	} 
}
