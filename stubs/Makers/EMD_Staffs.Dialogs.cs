// Stand-in for the insurance (EMD) library's sign-in dialog EMD_Staffs.FEMD_loading: a plain sign-in
// form showing the user name and password it is given; OK signs in (both must be filled), Cancel gives up.
using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;

namespace EMD_Staffs
{
    /// <summary>
    /// Holds the sign-in fields in its own text boxes, exposed through nd_uname and nd_upass.
    /// Entries of only spaces are refused because the check trims them, and the form stores Conn
    /// and which_action but never reads them.
    /// </summary>
    public class FEMD_loading : Form
    {
        private readonly TextBox unameBox = new TextBox { Location = new Point(110, 20), Width = 170 };
        private readonly TextBox upassBox = new TextBox { Location = new Point(110, 50), Width = 170, UseSystemPasswordChar = true };
        private readonly Button okBtn = new Button { Text = "Нэвтрэх", Location = new Point(110, 85), Width = 80 };
        private readonly Button cancelBtn = new Button { Text = "Болих", Location = new Point(200, 85), Width = 80, DialogResult = DialogResult.Cancel };

        public SqlConnection Conn;
        public string which_action = string.Empty;

        public FEMD_loading()
        {
            Text = "ЭМД нэвтрэх";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = ShowIcon = false;
            ClientSize = new Size(300, 125);
            Controls.Add(new Label { Text = "Нэвтрэх нэр:", Location = new Point(15, 23), AutoSize = true });
            Controls.Add(new Label { Text = "Нууц үг:", Location = new Point(15, 53), AutoSize = true });
            Controls.AddRange(new Control[] { unameBox, upassBox, okBtn, cancelBtn });
            AcceptButton = okBtn;
            CancelButton = cancelBtn;
            okBtn.Click += okBtn_Click;
        }

        public string nd_uname
        {
            get { return unameBox.Text; }
            set { unameBox.Text = value; }
        }

        public string nd_upass
        {
            get { return upassBox.Text; }
            set { upassBox.Text = value; }
        }

        private void okBtn_Click(object sender, EventArgs e)
        {
            if (nd_uname.Trim() == string.Empty || nd_upass.Trim() == string.Empty)
            {
                MessageBox.Show(this, "Нэвтрэх нэр, нууц үгээ оруулна уу.");
                return;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
