/*
 * Windows Forms tool that loads a database map document and lets the user choose one map, a
 * template folder, a language, a namespace, a name filter and an output folder, then hands these
 * to a HyperCodeBuilder to generate source. Main checks that the default map manager exists and
 * that the form can be built before it starts the message loop. A map file must be loaded through
 * bnChangeMap before Build is enabled, and NewMap resets the manager and returns the form to file
 * entry. Text the builder reports arrives through NotifyMessage and is appended to the output box.
 */
using System;
using System.Threading;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;

using Braritor.SmartCore;
using Braritor.Licensing.Client;

namespace Braritor.HyperDAL.Tools
{
	/// <summary>
	/// Windows应用程序窗口.
	/// </summary>
	[LicenseProvider(typeof(SmartLicenseProvider))]
	public partial class frmCodeBuilder : System.Windows.Forms.Form
	{
		#region Windows 窗体设计器生成的代码
		private System.Windows.Forms.Button bnBrowse;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textMapFile;
		private System.Windows.Forms.ComboBox comboDBMaps;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button bnChangeMap;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textNameSpace;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textLocation;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textFilter;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.GroupBox groupFilter;
		private System.Windows.Forms.ComboBox comboTemplets;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox comboLanguage;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.GroupBox groupOutput;
		private System.Windows.Forms.TextBox textMessage;
		private System.Windows.Forms.Button bnClose;
		private System.Windows.Forms.Button bnBuild;
		private System.Windows.Forms.Button bnBrowsePath;
		private System.Windows.Forms.Button bnNewMap;
		#endregion
		/// <summary>
		/// Map chosen in comboDBMaps; it stays null until a selection is made and is reset to null
		/// on each reload.
		/// </summary>
		private DatabaseMap _map;
		/// <summary>
		/// Closing the form is cancelled while this thread is alive.
		/// </summary>
		private System.Threading.Thread _thread;
		/// <summary>
		/// Relative to the application base directory; each subdirectory under it becomes one
		/// template choice.
		/// </summary>
		private const  string           _templetDir="Templets\\Source\\";
		private HyperCodeBuilder		_codeBuilder=null;
		/// <summary>
		/// Static so Main can show localized messages before any form exists; strings come from the
		/// Messages resource for CurrentCulture.
		/// </summary>
		private static System.Resources.ResourceManager _resources=new System.Resources.ResourceManager("Braritor.HyperDAL.Tools.Resources.Messages",typeof(frmCodeBuilder).Assembly);
		/// <summary>
		/// Obtained from LicenseManager.Validate in the constructor and released in Dispose.
		/// </summary>
		private SmartLicense			_license=null;
		private System.ComponentModel.Container components = null;
		internal static System.Resources.ResourceManager Resources { get { return _resources;}}
		internal SmartLicense License { get { return _license;}}
			   
		/// <summary>
		/// frmCodeBuilder 窗口构造函数.
		/// </summary>
		public frmCodeBuilder()
		{
			// Validate throws when no valid license is granted, so construction fails and Main
			// shows MSG_CONFIG_ERROR2.
			_license=System.ComponentModel.LicenseManager.Validate(typeof(frmCodeBuilder),this) as SmartLicense;

			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			// Captions are replaced with resource strings keyed by MSG_ names, overriding the
			// designer text.
			this.Text=_resources.GetString("MSG_TITLE",CultureInfo.CurrentCulture);
			groupFilter.Text	=_resources.GetString("MSG_FILTER",CultureInfo.CurrentCulture);

			label1.Text=_resources.GetString("MSG_MAPFILE",CultureInfo.CurrentCulture);
			label2.Text=_resources.GetString("MSG_FILENAMEM",CultureInfo.CurrentCulture);
			label3.Text=_resources.GetString("MSG_NAMESPACE",CultureInfo.CurrentCulture);
			label4.Text=_resources.GetString("MSG_OUTDIR",CultureInfo.CurrentCulture);
			label5.Text=_resources.GetString("MSG_INCLUDE",CultureInfo.CurrentCulture);
			label6.Text=_resources.GetString("MSG_EXCLUDE",CultureInfo.CurrentCulture);
			label7.Text=_resources.GetString("MSG_TEMPLET",CultureInfo.CurrentCulture);
			label8.Text=_resources.GetString("MSG_LANGUAGE",CultureInfo.CurrentCulture);
			
			groupOutput.Text	=_resources.GetString("MSG_OUTPUT",CultureInfo.CurrentCulture);

			bnChangeMap.Text=_resources.GetString("MSG_MAP",CultureInfo.CurrentCulture);
			bnNewMap.Text	=_resources.GetString("MSG_NEWMAP",CultureInfo.CurrentCulture);
			bnBuild.Text	=_resources.GetString("MSG_BUILD",CultureInfo.CurrentCulture);
			bnClose.Text	=_resources.GetString("MSG_CLOSE",CultureInfo.CurrentCulture);

			comboTemplets.Items.Clear();

			// A missing or unreadable template directory is swallowed, which leaves the template
			// list empty.
			try
			{
				// GetFileName on a directory path gives its last folder, e.g.
				// "...\Templets\Source\Basic" adds "Basic".
				foreach(string dir in System.IO.Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory+_templetDir))
					comboTemplets.Items.Add(System.IO.Path.GetFileName(dir));
			}
			catch
			{
			}

			_map		=null;
			_thread		=null;

			// The builder receives this form, and its messages are routed to the output box.
			_codeBuilder=new HyperCodeBuilder(this);
			_codeBuilder.NotifyMessage+=new NotifyEventHandler(this.NotifyMessage);
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The license is released whether or not disposing is true; the designer components
			// are disposed only when it is.
			if(this._license!=null)
			{
				this._license.Dispose(this.GetType());
				this._license = null;
			}

			if(disposing && this.components!=null)
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}
		#endregion
		
		/// <summary>
		/// 应用程序的主入口点.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			try
			{
				// With no default manager the tool shows MSG_CONFIG_ERROR and exits without
				// opening a window.
				if(DatabaseMapMgr.DefaultMgr == null)
				{
					MessageBox.Show(_resources.GetString("MSG_CONFIG_ERROR" ,CultureInfo.CurrentCulture) ,_resources.GetString("MSG_TITLE" ,CultureInfo.CurrentCulture), MessageBoxButtons.OK ,MessageBoxIcon.Information);

					return;
				}
			}
			catch
			{
				// Any exception while reaching DefaultMgr is reported with a separate message,
				// MSG_CONFIG_ERROR1.
				MessageBox.Show(_resources.GetString("MSG_CONFIG_ERROR1" ,CultureInfo.CurrentCulture) ,_resources.GetString("MSG_TITLE1" ,CultureInfo.CurrentCulture) ,MessageBoxButtons.OK ,MessageBoxIcon.Information);

				return;
			}

			frmCodeBuilder form =null;
			
			try 
			{
				// Constructor failures, including license validation, are caught here and reported
				// below.
				form =new frmCodeBuilder();
			}
			catch
			{	
				form=null;
			}

			if(form == null)
			{
				MessageBox.Show(_resources.GetString("MSG_CONFIG_ERROR2" ,CultureInfo.CurrentCulture) ,_resources.GetString("MSG_TITLE2" ,CultureInfo.CurrentCulture) ,MessageBoxButtons.OK ,MessageBoxIcon.Information);

				return;
			}

			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.Run(form);
		}

		private void bnBrowse_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			
			// The filter comes from resources; FilterIndex 1 selects its first entry.
			openFileDialog.Filter = _resources.GetString("MSG_FILTER_MAP",CultureInfo.CurrentCulture);

			while(true)
			{
				openFileDialog.FilterIndex = 1 ;
				openFileDialog.RestoreDirectory = true ;

				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
					// Only the path is set here; the file is loaded when bnChangeMap is clicked.
					textMapFile.Text=openFileDialog.FileName;
					textMapFile.Select();
					textMapFile.Focus();

					break;
				}
				else
					break;
			}

			openFileDialog.Dispose();
		}

		private void bnChangeMap_Click(object sender, System.EventArgs e)
		{
			string fileName=textMapFile.Text;

			while(true)
			{
				// With an empty path, focus returns to the box and nothing else changes.
				if(fileName=="")
				{
					textMapFile.Select();
					textMapFile.Focus();

					MessageBox.Show(this,_resources.GetString("MSG_ENTER_FILENAMEM",CultureInfo.CurrentCulture)  ,_resources.GetString("MSG_TITLE2",CultureInfo.CurrentCulture) ,MessageBoxButtons.OK ,MessageBoxIcon.Information);

					return;
				}

				comboDBMaps.Enabled=false;

				// Clearing first means a false result from LoadDocument leaves the list empty and
				// _map null.
				comboDBMaps.Items.Clear();
				_map=null;

				if(DatabaseMapMgr.DefaultMgr.LoadDocument(textMapFile.Text))
				{
					foreach(DatabaseMap map in DatabaseMapMgr.DefaultMgr.DatabaseMaps)
					{
						comboDBMaps.Items.Add(map.Name);
					}
				}

				// Path entry and browsing are locked until New Map is chosen, and Build becomes
				// available.
				textMapFile.ReadOnly		=true;
				bnBrowse.Enabled			=false;
				bnChangeMap.Enabled			=false;
				bnNewMap.Enabled			=true;
				bnBuild.Enabled				=true;

				comboDBMaps.Enabled=true;
				comboDBMaps.Select();
				comboDBMaps.Focus();
				break;
			}

			this.Update();
		}


		private void NewMap(object sender, System.EventArgs e)
		{
			// Discards the manager's document and returns the controls to the file-entry state
			// with Build disabled.
			DatabaseMapMgr.DefaultMgr.NewDocument();
			comboDBMaps.Items.Clear();
			

			textMapFile.ReadOnly			=false;
			bnBrowse.Enabled				=true;
			bnChangeMap.Enabled				=true;
			bnNewMap.Enabled				=false;
			bnBuild.Enabled					=false;

			comboDBMaps.Select();
			comboDBMaps.Focus();

			this.Update();
		}

		private void comboDBMaps_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Looks up the map by its displayed name; the guard skips the lookup while the list is
			// empty or nothing is selected.
			if(comboDBMaps.Items.Count>0 && comboDBMaps.SelectedItem!=null)
				_map=DatabaseMapMgr.DefaultMgr.DatabaseMaps[comboDBMaps.SelectedItem as string];
		}

		private void bnBrowsePath_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog folder=new FolderBrowserDialog();

			while(true)
			{
				folder.Description			=_resources.GetString("MSG_FOLDER_DLG",CultureInfo.CurrentCulture);
				folder.RootFolder			=Environment.SpecialFolder.MyComputer;
				folder.ShowNewFolderButton	=true;
				
				if(folder.ShowDialog()==DialogResult.OK)
				{
					textLocation.Text=folder.SelectedPath;
   					textLocation.Select();
					textLocation.Focus();

					break;
				}
				else
					break;
			}

			folder.Dispose();
		}

		private void bnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void frmCodeBuilder_Closing(object sender, System.ComponentModel.CancelEventArgs args)
		{
			if(_thread!=null && _thread.IsAlive)
			{
				args.Cancel=true;
			}
		}

		private void NotifyMessage(object send, NotifyEventArgs args)
		{
			// Update forces an immediate repaint, so each line shows before the caller continues.
			textMessage.AppendText(args.Message+"\r\n");
			textMessage.Update();
		}

		private void DoBuild()
		{
			// Inputs, Build and Close are disabled for the run and re-enabled afterwards, whether
			// Build returns or throws.
			groupFilter.Enabled	=false;
			groupOutput.Enabled	=false;
			this.bnBuild.Enabled=false;
			this.bnClose.Enabled=false;

			textMessage.Text="";
			
			try
			{
				_codeBuilder.DatabaseMap= this._map;
				_codeBuilder.Name		= textFilter.Text;
				_codeBuilder.Location	= textLocation.Text;
				_codeBuilder.Namespace	= textNameSpace.Text;
				// Null when no template has been chosen.
				_codeBuilder.Templet	= comboTemplets.SelectedItem as string;

				// Index 0 selects C#; any other index, including -1 when nothing is selected,
				// selects VB.NET.
				if(comboLanguage.SelectedIndex ==0)
					_codeBuilder.Language=HyperCodeBuilder.LanguageKind.CS_NET;
				else
					_codeBuilder.Language=HyperCodeBuilder.LanguageKind.VB_NET;
				
				_codeBuilder.Build();
			}
			catch(Exception err)
			{
				// Exceptions from setting the inputs or from Build become a line in the output box
				// instead of propagating.
				NotifyMessage(this, new NotifyEventArgs(err.Message));
			}

			groupFilter.Enabled	=true;
			groupOutput.Enabled	=true;
			this.bnBuild.Enabled=true;
			this.bnClose.Enabled=true;
		}

		private void textLocation_Validating(object sender, CancelEventArgs args)
		{
			try
			{
				// A relative entry is expanded against the current directory, e.g. "out" becomes
				// "<current dir>\out"; text GetFullPath rejects, including empty text, is cleared.
				textLocation.Text=System.IO.Path.GetFullPath(textLocation.Text);
			}
			catch
			{
				textLocation.Text="";
			}
		}
	}
}
