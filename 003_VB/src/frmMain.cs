using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Braritor.HyperDAL;

namespace VB
{
    /// <summary>
    /// Each button opens its own broker per click, runs one command, then disconnects and disposes
    /// it; no connection outlives a handler.
    /// </summary>
    public class frmMain : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button _btnScalar;
        private System.Windows.Forms.Button _btnReader;
        private System.Windows.Forms.Button _btnNonQuery;
        private IContainer components;

        public frmMain()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// InitializeComponent assigns buttons through these setters, which is what wires their
        /// Click handlers.
        /// </summary>
        internal virtual System.Windows.Forms.Button btnNonQuery
        {
            get { return _btnNonQuery; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                // Unhook the old button first so reassigning neither leaves a handler on it nor
                // subscribes twice.
                if (_btnNonQuery != null)
                    _btnNonQuery.Click -= btnNonQuery_Click;
                _btnNonQuery = value;
                if (_btnNonQuery != null)
                    _btnNonQuery.Click += btnNonQuery_Click;
            }
        }

        internal virtual System.Windows.Forms.Button btnReader
        {
            get { return _btnReader; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                if (_btnReader != null)
                    _btnReader.Click -= btnReader_Click;
                _btnReader = value;
                if (_btnReader != null)
                    _btnReader.Click += btnReader_Click;
            }
        }

        internal virtual System.Windows.Forms.Button btnScalar
        {
            get { return _btnScalar; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                if (_btnScalar != null)
                    _btnScalar.Click -= btnScalar_Click;
                _btnScalar = value;
                if (_btnScalar != null)
                    _btnScalar.Click += btnScalar_Click;
            }
        }

        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            btnNonQuery = new System.Windows.Forms.Button();
            btnReader = new System.Windows.Forms.Button();
            btnScalar = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // btnNonQuery
            // 
            this.btnNonQuery.Location = new Point(24, 24);
            this.btnNonQuery.Name = "btnNonQuery";
            this.btnNonQuery.Size = new Size(192, 23);
            this.btnNonQuery.TabIndex = 0;
            this.btnNonQuery.Text = "Execute NonQuery";
            // 
            // btnReader
            // 
            this.btnReader.Location = new Point(25, 64);
            this.btnReader.Name = "btnReader";
            this.btnReader.Size = new Size(192, 23);
            this.btnReader.TabIndex = 1;
            this.btnReader.Text = "Execute Reader";
            // 
            // btnScalar
            // 
            this.btnScalar.Location = new Point(25, 104);
            this.btnScalar.Name = "btnScalar";
            this.btnScalar.Size = new Size(192, 23);
            this.btnScalar.TabIndex = 2;
            this.btnScalar.Text = "Execute Scalar";
            // 
            // frmMain
            // 
            this.AutoScaleBaseSize = new Size(5, 13);
            this.ClientSize = new Size(242, 152);
            this.Controls.Add(this.btnScalar);
            this.Controls.Add(this.btnReader);
            this.Controls.Add(this.btnNonQuery);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "frmMain";
            this.Text = "Use Sql Command";
            ResumeLayout(false);
        }

        private void btnNonQuery_Click(object sender, EventArgs e)
        {
            PersistenceBroker broker = PersistenceBroker.CreateBroker("SampleA");
            broker.Connect();

            System.Data.IDbCommand cmd = broker.CreateCommand();
            // No column list, so the four values must match the table's column count and order.
            cmd.CommandText = "insert into Products values(100, '龙井茶', '4 盒', 50.00)";
            int rows = broker.ExecuteNonQuery(cmd);

            broker.Disconnect();
            broker.Dispose();

            // A failed insert (product 100 saved before) tells the broker's message.
            MessageBox.Show(rows > 0 ? "Saving is done" : PersistenceBroker.PeekMessage(), "Use Sql Command");
        }

        private void btnReader_Click(object sender, EventArgs e)
        {
            PersistenceBroker broker = PersistenceBroker.CreateBroker("SampleA");
            broker.Connect();

            System.Data.IDbCommand cmd = broker.CreateCommand();
            cmd.CommandText = "select * from Products where ProductID = 100";

            // Starts null; concatenating null adds nothing, and if no row matches, the box shows
            // empty text.
            string results = null;
            System.Data.IDataReader reader = null;
            try
            {
                reader = broker.ExecuteReader(cmd, false);
                while (reader.Read())
                    results = results + reader[0] + " - " + reader[1] + " - " + reader[2] + " - " + reader[3] + "\r\n";
            }
            finally
            {
                // Close the reader before disconnecting the broker it reads through.
                if (reader != null)
                    reader.Close();
                broker.Disconnect();
                broker.Dispose();
            }

            MessageBox.Show(results, "Use Sql Command");
        }

        private void btnScalar_Click(object sender, EventArgs e)
        {
            PersistenceBroker broker = PersistenceBroker.CreateBroker("SampleA");
            broker.Connect();

            System.Data.IDbCommand cmd = broker.CreateCommand();
            cmd.CommandText = "select sum(UnitPrice) from Products";

            string results = null;
            object sum = broker.ExecuteScalar(cmd);
            // Sum over an empty table returns DBNull, which concatenates as an empty string.
            results = results + sum;

            broker.Disconnect();
            broker.Dispose();

            MessageBox.Show(results, "Use Sql Command");
        }
    }
}
