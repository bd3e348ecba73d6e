/*
 * A modal dialog over the shared export settings in Program: the constructor copies the template
 * and the HTML flag into the controls, and only btnOK_Click writes them back.
 */
using System;
using System.Windows.Forms;

namespace RapMan
{
    /// <summary>
    /// Edits Program.strExportTemplate and Program.isHTML. OK stores both for the next export;
    /// Cancel leaves them as they were.
    /// </summary>
    public class ExportTemplate : System.Windows.Forms.Form
    {
        private Label lblPlaceholders;
        private TextBox txtTemplate;
        private CheckBox chkHTML;
        private Button btnOK;
        private Button btnCancel;

        public ExportTemplate()
        {
            // Creates the controls; the two lines below would hit null fields if they ran before
            // it.
            InitializeComponent();

            txtTemplate.Text = Program.strExportTemplate;
            chkHTML.Checked = Program.isHTML;
        }

        private void InitializeComponent()
        {
            this.lblPlaceholders = new System.Windows.Forms.Label();
            this.txtTemplate = new System.Windows.Forms.TextBox();
            this.chkHTML = new System.Windows.Forms.CheckBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblPlaceholders
            // 
            this.lblPlaceholders.AutoSize = true;
            this.lblPlaceholders.Location = new System.Drawing.Point(12, 9);
            this.lblPlaceholders.Name = "lblPlaceholders";
            this.lblPlaceholders.Text = "Placeholders: %FILENAME% %SIZE% %URL% %IMDB_TITLE% %IMDB_URL%";
            // 
            // txtTemplate
            // 
            this.txtTemplate.AcceptsReturn = true;
            this.txtTemplate.Location = new System.Drawing.Point(12, 30);
            this.txtTemplate.Multiline = true;
            this.txtTemplate.Name = "txtTemplate";
            this.txtTemplate.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtTemplate.Size = new System.Drawing.Size(460, 200);
            this.txtTemplate.TabIndex = 0;
            // 
            // chkHTML
            // 
            this.chkHTML.AutoSize = true;
            this.chkHTML.Location = new System.Drawing.Point(12, 240);
            this.chkHTML.Name = "chkHTML";
            this.chkHTML.TabIndex = 1;
            this.chkHTML.Text = "HTML";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(316, 236);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(397, 236);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            // 
            // ExportTemplate
            // 
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(484, 271);
            this.Controls.Add(this.lblPlaceholders);
            this.Controls.Add(this.txtTemplate);
            this.Controls.Add(this.chkHTML);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportTemplate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Export Template Editor";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Program.strExportTemplate = txtTemplate.Text;
            Program.isHTML = chkHTML.Checked;
            // Closes a dialog shown with ShowDialog; Cancel needs no handler, since CancelButton
            // closes without writing back.
            this.DialogResult = DialogResult.OK;
        }
    }
}
