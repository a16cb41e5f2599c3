/*
 * A small Windows Forms dialog with three buttons, each of which runs one SQL statement against
 * the Products table through a PersistenceBroker named "SampleA". Main initializes
 * PersistenceBroker once, then shows the form. Every click handler follows the same sequence:
 * create the broker, connect, create a command, execute it, disconnect, dispose, and show the
 * result in a message box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Braritor.HyperDAL;
using System.Data;

namespace CS
{
	/// <summary>
	/// Summary description for frmMain.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button btnNonQuery;
		private System.Windows.Forms.Button btnReader;
		private System.Windows.Forms.Button btnScalar;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Child components are released only on an explicit Dispose call. The base class is
			// disposed in either case.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnNonQuery = new Button();
			this.btnReader = new Button();
			this.btnScalar = new Button();
			this.SuspendLayout();
			this.btnNonQuery.Location = new Point(24, 24);
			this.btnNonQuery.Name = "btnNonQuery";
			this.btnNonQuery.Size = new Size(192, 23);
			this.btnNonQuery.TabIndex = 0;
			this.btnNonQuery.Text = "Execute NonQuery";
			this.btnNonQuery.Click += new System.EventHandler(this.btnNonQuery_Click);
			this.btnReader.Location = new Point(25, 64);
			this.btnReader.Name = "btnReader";
			this.btnReader.Size = new Size(192, 23);
			this.btnReader.TabIndex = 1;
			this.btnReader.Text = "Execute Reader";
			this.btnReader.Click += new System.EventHandler(this.btnReader_Click);
			this.btnScalar.Location = new Point(25, 104);
			this.btnScalar.Name = "btnScalar";
			this.btnScalar.Size = new Size(192, 23);
			this.btnScalar.TabIndex = 2;
			this.btnScalar.Text = "Execute Scalar";
			this.btnScalar.Click += new System.EventHandler(this.btnScalar_Click);
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(242, 144);
			this.Controls.AddRange(new Control[] {this.btnScalar,
																							 this.btnReader,
																							 this.btnNonQuery});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "frmMain";
			this.Text = "Use Sql Command";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// This runs once, before the form opens, so every CreateBroker call in the click
			// handlers comes after it.
			PersistenceBroker.Initialize();
			Application.Run(new frmMain());
		}

		private void btnNonQuery_Click(object sender, System.EventArgs e)
		{
			// Each click creates its own broker, and the broker is disposed before the message box
			// appears.
			PersistenceBroker broker = PersistenceBroker.CreateBroker("SampleA");
			broker.Connect();
			IDbCommand dbCommand = broker.CreateCommand();
			dbCommand.CommandText = "insert into Products values(100, '龙井茶', '4 盒', 50.00)";
			int rows = broker.ExecuteNonQuery(dbCommand);
			broker.Disconnect();
			broker.Dispose();
			// A failed insert (product 100 saved before) tells the broker's message.
			MessageBox.Show(rows > 0 ? "Saving is done" : PersistenceBroker.PeekMessage(), "Use Sql Command");
		}

		private void btnReader_Click(object sender, System.EventArgs e)
		{
			string msg = "";
			PersistenceBroker broker = PersistenceBroker.CreateBroker("SampleA");
			broker.Connect();
			IDbCommand dbCommand = broker.CreateCommand();
			dbCommand.CommandText = "select * from Products where ProductID = 100";
			IDataReader reader = null;
			try
			{
				// If ExecuteReader throws, reader stays null and the finally block skips Close.
				reader = broker.ExecuteReader(dbCommand, false);
				while(reader.Read())
				{
					// Each row becomes the first four columns joined by " - ", one row per line.
					// If no row with ProductID 100 exists, msg stays empty.
					msg = msg + reader[0] + " - " + reader[1] + " - " + reader[2] + " - " + reader[3] + "\r\n";
				}
			}
			finally
			{
				// The reader is closed before the broker disconnects, even when Read throws.
				if(reader != null)
					reader.Close();
				broker.Disconnect();
				broker.Dispose();
			}
			MessageBox.Show(msg, "Use Sql Command");
		}

		private void btnScalar_Click(object sender, System.EventArgs e)
		{
			string msg = "";
			PersistenceBroker broker = PersistenceBroker.CreateBroker("SampleA");
			broker.Connect();
			IDbCommand dbCommand = broker.CreateCommand();
			dbCommand.CommandText = "select sum(UnitPrice) from Products";
			object sum = broker.ExecuteScalar(dbCommand);
			// If sum is null, concatenating it leaves msg empty.
			msg += sum;
			broker.Disconnect();
			broker.Dispose();
			MessageBox.Show(msg, "Use Sql Command");
		}
	}
}
