using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Braritor.HyperDAL.Tools
{
	public partial class frmCodeBuilder
	{
		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.textMapFile = new TextBox();
			this.bnBrowse = new Button();
			this.bnChangeMap = new Button();
			this.label2 = new Label();
			this.comboDBMaps = new ComboBox();
			this.bnNewMap = new Button();
			this.groupFilter = new GroupBox();
			this.label3 = new Label();
			this.textNameSpace = new TextBox();
			this.label4 = new Label();
			this.textLocation = new TextBox();
			this.bnBrowsePath = new Button();
			this.label5 = new Label();
			this.textFilter = new TextBox();
			this.label6 = new Label();
			this.groupOutput = new GroupBox();
			this.label7 = new Label();
			this.comboTemplets = new ComboBox();
			this.label8 = new Label();
			this.comboLanguage = new ComboBox();
			this.textMessage = new TextBox();
			this.bnBuild = new Button();
			this.bnClose = new Button();
			this.SuspendLayout();

			this.label1.Location = new Point(12, 15);
			this.label1.Size = new Size(100, 20);
			this.textMapFile.Location = new Point(115, 12);
			this.textMapFile.Size = new Size(300, 20);
			this.bnBrowse.Location = new Point(421, 10);
			this.bnBrowse.Size = new Size(30, 24);
			this.bnBrowse.Text = "...";
			this.bnBrowse.Click += new System.EventHandler(this.bnBrowse_Click);
			this.bnChangeMap.Location = new Point(457, 10);
			this.bnChangeMap.Size = new Size(85, 24);
			this.bnChangeMap.Click += new System.EventHandler(this.bnChangeMap_Click);

			this.label2.Location = new Point(12, 45);
			this.label2.Size = new Size(100, 20);
			this.comboDBMaps.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboDBMaps.Location = new Point(115, 42);
			this.comboDBMaps.Size = new Size(336, 21);
			this.comboDBMaps.SelectedIndexChanged += new System.EventHandler(this.comboDBMaps_SelectedIndexChanged);
			this.bnNewMap.Enabled = false;
			this.bnNewMap.Location = new Point(457, 40);
			this.bnNewMap.Size = new Size(85, 24);
			this.bnNewMap.Click += new System.EventHandler(this.NewMap);

			this.groupFilter.Location = new Point(12, 75);
			this.groupFilter.Size = new Size(530, 125);
			this.label3.Location = new Point(10, 25);
			this.label3.Size = new Size(95, 20);
			this.textNameSpace.Location = new Point(105, 22);
			this.textNameSpace.Size = new Size(334, 20);
			this.label4.Location = new Point(10, 53);
			this.label4.Size = new Size(95, 20);
			this.textLocation.Location = new Point(105, 50);
			this.textLocation.Size = new Size(334, 20);
			this.textLocation.Validating += new System.ComponentModel.CancelEventHandler(this.textLocation_Validating);
			this.bnBrowsePath.Location = new Point(445, 48);
			this.bnBrowsePath.Size = new Size(30, 24);
			this.bnBrowsePath.Text = "...";
			this.bnBrowsePath.Click += new System.EventHandler(this.bnBrowsePath_Click);
			this.label5.Location = new Point(10, 81);
			this.label5.Size = new Size(95, 20);
			this.textFilter.Location = new Point(105, 78);
			this.textFilter.Size = new Size(334, 20);
			this.label6.Location = new Point(105, 101);
			this.label6.Size = new Size(415, 18);
			this.groupFilter.Controls.AddRange(new Control[] { this.label3, this.textNameSpace, this.label4, this.textLocation,
				this.bnBrowsePath, this.label5, this.textFilter, this.label6 });

			this.groupOutput.Location = new Point(12, 206);
			this.groupOutput.Size = new Size(530, 55);
			this.label7.Location = new Point(10, 25);
			this.label7.Size = new Size(95, 20);
			this.comboTemplets.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboTemplets.Location = new Point(105, 22);
			this.comboTemplets.Size = new Size(160, 21);
			this.label8.Location = new Point(285, 25);
			this.label8.Size = new Size(80, 20);
			this.comboLanguage.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboLanguage.Items.AddRange(new object[] { "C#", "VB.NET" });
			this.comboLanguage.SelectedIndex = 0;
			this.comboLanguage.Location = new Point(365, 22);
			this.comboLanguage.Size = new Size(110, 21);
			this.groupOutput.Controls.AddRange(new Control[] { this.label7, this.comboTemplets, this.label8, this.comboLanguage });

			this.textMessage.Location = new Point(12, 270);
			this.textMessage.Multiline = true;
			this.textMessage.ReadOnly = true;
			this.textMessage.ScrollBars = ScrollBars.Vertical;
			this.textMessage.Size = new Size(530, 160);

			this.bnBuild.Enabled = false;
			this.bnBuild.Location = new Point(376, 440);
			this.bnBuild.Size = new Size(80, 26);
			this.bnBuild.Click += new System.EventHandler(this.bnBuild_Click);
			this.bnClose.Location = new Point(462, 440);
			this.bnClose.Size = new Size(80, 26);
			this.bnClose.Click += new System.EventHandler(this.bnClose_Click);

			this.ClientSize = new Size(554, 478);
			this.Controls.AddRange(new Control[] { this.label1, this.textMapFile, this.bnBrowse, this.bnChangeMap, this.label2,
				this.comboDBMaps, this.bnNewMap, this.groupFilter, this.groupOutput, this.textMessage, this.bnBuild, this.bnClose });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmCodeBuilder_Closing);
			this.ResumeLayout(false);
		}

		private void bnBuild_Click(object sender, System.EventArgs e)
		{
			_thread = new Thread(new ThreadStart(DoBuild));
			_thread.Start();
		}
	}
}
