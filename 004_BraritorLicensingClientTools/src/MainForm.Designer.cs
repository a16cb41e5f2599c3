namespace Braritor.Licensing.Client.Tools
{
    using System.Drawing;
    using System.Windows.Forms;

    public partial class MainForm
    {
        private void InitializeComponent()
        {
            this.btnConfigure = new Button();
            this.btnLicense = new Button();
            this.btnDownload = new Button();
            this.SuspendLayout();

            this.btnConfigure.Location = new Point(12, 12);
            this.btnConfigure.Size = new Size(200, 30);
            this.btnConfigure.Click += new System.EventHandler(this.BtnConfigure_Click);

            this.btnLicense.Location = new Point(12, 48);
            this.btnLicense.Size = new Size(200, 30);
            this.btnLicense.Click += new System.EventHandler(this.BtnLicense_Click);

            this.btnDownload.Location = new Point(12, 84);
            this.btnDownload.Size = new Size(200, 30);
            this.btnDownload.Click += new System.EventHandler(this.BtnDownload_Click);

            this.ClientSize = new Size(224, 126);
            this.Controls.AddRange(new Control[] { this.btnConfigure, this.btnLicense, this.btnDownload });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
