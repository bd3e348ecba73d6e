/*
 * Main window of a file manager for a user's hosted files. After the form is shown it keeps
 * opening the login dialog until Program.IsLoggedIn is set. It then parses Program.RawList into
 * Program.RapidFiles and fills the checkable list from that collection. The buttons act on checked
 * rows: delete through RapidTools, refresh, IMDB lookup, and export to a text or HTML file built
 * from Program.strExportTemplate. Export and the IMDB lookup both re-sort the list by file name so
 * parts of one title sit next to each other, then restore the user's sort column and order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace RapMan
{
	public class RapMan : System.Windows.Forms.Form
	{
		/// <summary>
		/// Code reads row columns by fixed index: SubItems[1] is the file name, [5] the size in KB,
		/// [8] the kill code, and [9] and [10] the IMDB title and URL. Item Text (index 0) holds
		/// the file ID. Changing the column order in RapidReload breaks export, delete and the IMDB
		/// lookup.
		/// </summary>
		private System.Windows.Forms.ListView lstFiles;
		private System.Windows.Forms.ColumnHeader fileid;
		private System.Windows.Forms.ColumnHeader filename;
		private System.Windows.Forms.ColumnHeader previewcode;
		private System.Windows.Forms.ColumnHeader filestatusid;
		private System.Windows.Forms.ColumnHeader downloads;
		private System.Windows.Forms.ColumnHeader sizekb;
		private System.Windows.Forms.ColumnHeader folders;
		private System.Windows.Forms.ColumnHeader lastdownload;
		private System.Windows.Forms.ColumnHeader killcode;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabMyFiles;
        private System.Windows.Forms.TabPage tabUpload;
        private System.Windows.Forms.TabPage tabDownload;
        private System.Windows.Forms.TabPage tabSettings;
        private System.Windows.Forms.Button btnDeleteSelected;
        private System.Windows.Forms.Label lblTotalFiles;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.Button btnSelectClear;
        private System.Windows.Forms.Button btnExport;
        private System.ComponentModel.IContainer components = null;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ToolStripMenuItem mnuAutoSelectParts;
        private Label lblSearch;
        private TextBox txtSearch;
        private ToolStripMenuItem exportTemplateEditorToolStripMenuItem;
        private Button btnIMDB;
        private ColumnHeader imdbName;
        private ColumnHeader imdbURL;
        private ToolStripMenuItem accountInformationToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel lblStatus;
        private ToolStripStatusLabel statusLabel;
        private ToolStripProgressBar statusProgress;

        /// <summary>
        /// When true, checking or unchecking a ".part" row applies the same state to every row
        /// whose name contains that part's base name. The Settings menu toggles it.
        /// </summary>
        private bool bAutoSelectParts = true;

        /// <summary>
        /// This sorter is shared by the column-click handler, export and the IMDB lookup. The
        /// latter two change it temporarily and put the previous column and order back when they
        /// finish.
        /// </summary>
        private ListViewColumnSorter lvwColumnSorter;

		public RapMan()
		{
			InitializeComponent();

            // The list starts sorted by the file name column, ascending.
            lvwColumnSorter = new ListViewColumnSorter();
            this.lstFiles.ListViewItemSorter = lvwColumnSorter;
            lvwColumnSorter.SortColumn = 1;
            lvwColumnSorter.Order = SortOrder.Ascending;
            this.lstFiles.Sort();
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lstFiles = new System.Windows.Forms.ListView();
            this.fileid = new System.Windows.Forms.ColumnHeader();
            this.filename = new System.Windows.Forms.ColumnHeader();
            this.previewcode = new System.Windows.Forms.ColumnHeader();
            this.filestatusid = new System.Windows.Forms.ColumnHeader();
            this.downloads = new System.Windows.Forms.ColumnHeader();
            this.sizekb = new System.Windows.Forms.ColumnHeader();
            this.folders = new System.Windows.Forms.ColumnHeader();
            this.lastdownload = new System.Windows.Forms.ColumnHeader();
            this.killcode = new System.Windows.Forms.ColumnHeader();
            this.imdbName = new System.Windows.Forms.ColumnHeader();
            this.imdbURL = new System.Windows.Forms.ColumnHeader();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabMyFiles = new System.Windows.Forms.TabPage();
            this.btnIMDB = new System.Windows.Forms.Button();
            this.lblSearch = new System.Windows.Forms.Label();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.btnSelectClear = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.lblTotalFiles = new System.Windows.Forms.Label();
            this.btnDeleteSelected = new System.Windows.Forms.Button();
            this.tabUpload = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.tabDownload = new System.Windows.Forms.TabPage();
            this.label2 = new System.Windows.Forms.Label();
            this.tabSettings = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.accountInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAutoSelectParts = new System.Windows.Forms.ToolStripMenuItem();
            this.exportTemplateEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusProgress = new System.Windows.Forms.ToolStripProgressBar();
            this.tabControl1.SuspendLayout();
            this.tabMyFiles.SuspendLayout();
            this.tabUpload.SuspendLayout();
            this.tabDownload.SuspendLayout();
            this.tabSettings.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstFiles
            // 
            this.lstFiles.AutoArrange = false;
            this.lstFiles.CheckBoxes = true;
            this.lstFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.fileid,
            this.filename,
            this.previewcode,
            this.filestatusid,
            this.downloads,
            this.sizekb,
            this.folders,
            this.lastdownload,
            this.killcode,
            this.imdbName,
            this.imdbURL});
            this.lstFiles.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lstFiles.GridLines = true;
            this.lstFiles.Location = new System.Drawing.Point(-4, 6);
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.Size = new System.Drawing.Size(1019, 200);
            this.lstFiles.TabIndex = 0;
            this.lstFiles.UseCompatibleStateImageBehavior = false;
            this.lstFiles.View = System.Windows.Forms.View.Details;
            this.lstFiles.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lstFiles_ItemChecked);
            this.lstFiles.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lstFiles_ColumnClick);
            // 
            // fileid
            // 
            this.fileid.Tag = "fileid";
            this.fileid.Text = "File ID";
            this.fileid.Width = 87;
            // 
            // filename
            // 
            this.filename.Tag = "filename";
            this.filename.Text = "File Name";
            this.filename.Width = 182;
            // 
            // previewcode
            // 
            this.previewcode.Tag = "previewcode";
            this.previewcode.Text = "Preview Code";
            this.previewcode.Width = 83;
            // 
            // filestatusid
            // 
            this.filestatusid.Tag = "filestatusid";
            this.filestatusid.Text = "File Status";
            this.filestatusid.Width = 66;
            // 
            // downloads
            // 
            this.downloads.Tag = "downloads";
            this.downloads.Text = "Downloads";
            this.downloads.Width = 75;
            // 
            // sizekb
            // 
            this.sizekb.Tag = "sizekb";
            this.sizekb.Text = "Size (kb)";
            this.sizekb.Width = 79;
            // 
            // folders
            // 
            this.folders.Tag = "folders";
            this.folders.Text = "Folders";
            this.folders.Width = 84;
            // 
            // lastdownload
            // 
            this.lastdownload.Tag = "lastdownload";
            this.lastdownload.Text = "Last Download";
            this.lastdownload.Width = 159;
            // 
            // killcode
            // 
            this.killcode.Tag = "killcode";
            this.killcode.Text = "Kill Code";
            this.killcode.Width = 113;
            // 
            // imdbName
            // 
            this.imdbName.Text = "IMDB Name";
            // 
            // imdbURL
            // 
            this.imdbURL.Text = "IMDB URL";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabMyFiles);
            this.tabControl1.Controls.Add(this.tabUpload);
            this.tabControl1.Controls.Add(this.tabDownload);
            this.tabControl1.Controls.Add(this.tabSettings);
            this.tabControl1.Location = new System.Drawing.Point(12, 118);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(700, 368);
            this.tabControl1.TabIndex = 2;
            // 
            // tabMyFiles
            // 
            this.tabMyFiles.Controls.Add(this.btnIMDB);
            this.tabMyFiles.Controls.Add(this.lblSearch);
            this.tabMyFiles.Controls.Add(this.txtSearch);
            this.tabMyFiles.Controls.Add(this.btnSelectClear);
            this.tabMyFiles.Controls.Add(this.btnExport);
            this.tabMyFiles.Controls.Add(this.btnRefresh);
            this.tabMyFiles.Controls.Add(this.lblTotalFiles);
            this.tabMyFiles.Controls.Add(this.btnDeleteSelected);
            this.tabMyFiles.Controls.Add(this.lstFiles);
            this.tabMyFiles.Location = new System.Drawing.Point(4, 22);
            this.tabMyFiles.Name = "tabMyFiles";
            this.tabMyFiles.Padding = new System.Windows.Forms.Padding(3);
            this.tabMyFiles.Size = new System.Drawing.Size(692, 342);
            this.tabMyFiles.TabIndex = 0;
            this.tabMyFiles.Text = "My Files";
            this.tabMyFiles.UseVisualStyleBackColor = true;
            // 
            // btnIMDB
            // 
            this.btnIMDB.Location = new System.Drawing.Point(409, 287);
            this.btnIMDB.Name = "btnIMDB";
            this.btnIMDB.Size = new System.Drawing.Size(99, 23);
            this.btnIMDB.TabIndex = 9;
            this.btnIMDB.Text = "IMDB Resolve";
            this.btnIMDB.UseVisualStyleBackColor = true;
            this.btnIMDB.Click += new System.EventHandler(this.btnIMDB_Click);
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.Location = new System.Drawing.Point(82, 242);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(30, 13);
            this.lblSearch.TabIndex = 8;
            this.lblSearch.Text = "Find:";
            // 
            // txtSearch
            // 
            this.txtSearch.Location = new System.Drawing.Point(82, 261);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(100, 20);
            this.txtSearch.TabIndex = 7;
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
            // 
            // btnSelectClear
            // 
            this.btnSelectClear.Location = new System.Drawing.Point(304, 258);
            this.btnSelectClear.Name = "btnSelectClear";
            this.btnSelectClear.Size = new System.Drawing.Size(99, 23);
            this.btnSelectClear.TabIndex = 6;
            this.btnSelectClear.Tag = "false";
            this.btnSelectClear.Text = "Select All";
            this.btnSelectClear.UseVisualStyleBackColor = true;
            this.btnSelectClear.Click += new System.EventHandler(this.btnSelectClear_Click);
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(292, 287);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(99, 23);
            this.btnExport.TabIndex = 5;
            this.btnExport.Text = "Export Selected";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new System.Drawing.Point(187, 287);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(99, 23);
            this.btnRefresh.TabIndex = 4;
            this.btnRefresh.Text = "Refresh List";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // lblTotalFiles
            // 
            this.lblTotalFiles.AutoSize = true;
            this.lblTotalFiles.Location = new System.Drawing.Point(82, 317);
            this.lblTotalFiles.Name = "lblTotalFiles";
            this.lblTotalFiles.Size = new System.Drawing.Size(0, 13);
            this.lblTotalFiles.TabIndex = 2;
            // 
            // btnDeleteSelected
            // 
            this.btnDeleteSelected.Location = new System.Drawing.Point(82, 287);
            this.btnDeleteSelected.Name = "btnDeleteSelected";
            this.btnDeleteSelected.Size = new System.Drawing.Size(99, 23);
            this.btnDeleteSelected.TabIndex = 1;
            this.btnDeleteSelected.Text = "Delete Selected";
            this.btnDeleteSelected.UseVisualStyleBackColor = true;
            this.btnDeleteSelected.Click += new System.EventHandler(this.btnDeleteSelected_Click);
            // 
            // tabUpload
            // 
            this.tabUpload.Controls.Add(this.label1);
            this.tabUpload.Location = new System.Drawing.Point(4, 22);
            this.tabUpload.Name = "tabUpload";
            this.tabUpload.Padding = new System.Windows.Forms.Padding(3);
            this.tabUpload.Size = new System.Drawing.Size(692, 342);
            this.tabUpload.TabIndex = 1;
            this.tabUpload.Text = "Upload";
            this.tabUpload.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 26.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(155, 205);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(382, 39);
            this.label1.TabIndex = 1;
            this.label1.Text = "TODO: MILESTONE 02";
            // 
            // tabDownload
            // 
            this.tabDownload.Controls.Add(this.label2);
            this.tabDownload.Location = new System.Drawing.Point(4, 22);
            this.tabDownload.Name = "tabDownload";
            this.tabDownload.Size = new System.Drawing.Size(692, 342);
            this.tabDownload.TabIndex = 2;
            this.tabDownload.Text = "Download";
            this.tabDownload.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 26.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(155, 205);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(382, 39);
            this.label2.TabIndex = 3;
            this.label2.Text = "TODO: MILESTONE 01";
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this.label3);
            this.tabSettings.Location = new System.Drawing.Point(4, 22);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.Size = new System.Drawing.Size(692, 342);
            this.tabSettings.TabIndex = 3;
            this.tabSettings.Text = "Settings";
            this.tabSettings.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 26.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(155, 205);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(382, 39);
            this.label3.TabIndex = 3;
            this.label3.Text = "TODO: MILESTONE 00";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.settingsToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(776, 24);
            this.menuStrip1.TabIndex = 3;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(92, 22);
            this.exitToolStripMenuItem.Text = "&Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.accountInformationToolStripMenuItem,
            this.toolStripMenuItem1,
            this.mnuAutoSelectParts,
            this.exportTemplateEditorToolStripMenuItem});
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            this.settingsToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            this.settingsToolStripMenuItem.Text = "Settings";
            // 
            // accountInformationToolStripMenuItem
            // 
            this.accountInformationToolStripMenuItem.Name = "accountInformationToolStripMenuItem";
            this.accountInformationToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
            this.accountInformationToolStripMenuItem.Text = "Account Information";
            this.accountInformationToolStripMenuItem.Click += new System.EventHandler(this.accountInformationToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(191, 6);
            // 
            // mnuAutoSelectParts
            // 
            this.mnuAutoSelectParts.Name = "mnuAutoSelectParts";
            this.mnuAutoSelectParts.Size = new System.Drawing.Size(194, 22);
            this.mnuAutoSelectParts.Text = "Auto Select Parts";
            this.mnuAutoSelectParts.Click += new System.EventHandler(this.mnuAutoSelectParts_Click);
            // 
            // exportTemplateEditorToolStripMenuItem
            // 
            this.exportTemplateEditorToolStripMenuItem.Name = "exportTemplateEditorToolStripMenuItem";
            this.exportTemplateEditorToolStripMenuItem.Size = new System.Drawing.Size(194, 22);
            this.exportTemplateEditorToolStripMenuItem.Text = "Export Template Editor";
            this.exportTemplateEditorToolStripMenuItem.Click += new System.EventHandler(this.exportTemplateEditorToolStripMenuItem_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus,
            this.statusLabel,
            this.statusProgress});
            this.statusStrip1.Location = new System.Drawing.Point(0, 476);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(776, 22);
            this.statusStrip1.TabIndex = 4;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lblStatus
            // 
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(42, 17);
            this.lblStatus.Text = "Status:";
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = false;
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(200, 17);
            this.statusLabel.Text = "Ready";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // statusProgress
            // 
            this.statusProgress.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.statusProgress.AutoSize = false;
            this.statusProgress.Name = "statusProgress";
            this.statusProgress.Size = new System.Drawing.Size(200, 16);
            this.statusProgress.Visible = false;
            // 
            // RapMan
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(776, 498);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.menuStrip1);
            this.Name = "RapMan";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RapMan v0.1 Build (M0)";
            this.Shown += new System.EventHandler(this.RapMan_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RapMan_FormClosing);
            this.Resize += new System.EventHandler(this.RapMan_Resize);
            this.tabControl1.ResumeLayout(false);
            this.tabMyFiles.ResumeLayout(false);
            this.tabMyFiles.PerformLayout();
            this.tabUpload.ResumeLayout(false);
            this.tabUpload.PerformLayout();
            this.tabDownload.ResumeLayout(false);
            this.tabDownload.PerformLayout();
            this.tabSettings.ResumeLayout(false);
            this.tabSettings.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
		}
        #endregion

        private void RapMan_Shown(object sender, System.EventArgs e)
        {
            // The form is shown and laid out before the modal login, so the login dialog has a
            // visible owner. This runs on Shown: Mono maps no window before Load has returned.
            this.Show();
            DoResize();

            Login frm = new Login();
            while (!Program.IsLoggedIn)
            {
                frm.ShowDialog();
            }

            // The menu check mark mirrors the field only from here on; mnuAutoSelectParts_Click
            // keeps the two in step afterwards.
            mnuAutoSelectParts.Checked = bAutoSelectParts;

            // This runs only after the login loop has ended, so the list is filled once a session
            // exists.
            ReloadFiles();
        }

        private void RapMan_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the main form ends the whole application, including any other open windows.
            // Mono raises this event again from Application.Exit, which must not call it again.
            if (e.CloseReason != CloseReason.ApplicationExitCall) Application.Exit();
        }

        private void RapMan_Resize(object sender, EventArgs e)
        {
            // Every resize recomputes the whole layout by hand rather than relying on anchoring.
            DoResize();
        }

        private void lstFiles_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Determine if the clicked column is already the column that is 
            // being sorted.
            if (e.Column == lvwColumnSorter.SortColumn)
            {
                // Reverse the current sort direction for this column.
                if (lvwColumnSorter.Order == SortOrder.Ascending)
                {
                    lvwColumnSorter.Order = SortOrder.Descending;
                }
                else
                {
                    lvwColumnSorter.Order = SortOrder.Ascending;
                }
            }
            else
            {
                // Set the column number that is to be sorted; default to ascending.
                lvwColumnSorter.SortColumn = e.Column;
                lvwColumnSorter.Order = SortOrder.Ascending;
            }

            // Perform the sort with these new sort options.
            this.lstFiles.Sort();
        }

        /// <summary>
        /// Rebuilds Program.RapidFiles from scratch by parsing Program.RawList, then redraws the
        /// list unfiltered.
        /// </summary>
        private void ReloadFiles()
        {
            Program.RapidFiles.Clear();

            // Each chunk between "= new Object();" markers describes one file. Empty chunks are
            // dropped by the split option.
            string[] FilesRaw = Program.RawList.Split(new string[] { "= new Object();" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < FilesRaw.Length; i++)
            {
                string file = FilesRaw[i];
                Program.HostedFile f = new Program.HostedFile();

                string[] val;
                // Inside a chunk, statements are separated by ';'. Non-breaking-space entities are
                // turned into plain spaces first so they do not reach the stored values.
                foreach (string sval in file.Replace("&nbsp;"," ").Split(';'))
                {
                    val = sval.Split(new string[] { "[\"" }, StringSplitOptions.RemoveEmptyEntries);
                    // Only a statement that splits into exactly three non-empty parts around `["`
                    // is read; anything else is skipped. For example, a third part of `fileid"] =
                    // '123'` gives the tag "fileid" (text up to the first quote). The data starts
                    // two characters after the '=', which skips "= ", giving "'123'".
                    if (val.Length == 3)
                    {
                        string tag = val[2].Substring(0, val[2].IndexOf("\""));
                        string data = val[2].Substring(val[2].IndexOf("=") + 2);

                        // clear these out  here
                        data = data.Replace("'", "");
                        // Both quote kinds are removed, so in the example the stored value becomes
                        // 123.
                        data = data.Replace("\"", "");

                        switch (tag)
                        {
                            case "fileid":
                                f.fileid = data;
                                break;
                            case "filename":
                                f.filename = data;
                                break;
                            case "previewcode":
                                f.previewcode = data;
                                break;
                            case "filestatusid":
                                f.filestatusid = data;
                                break;
                            case "downloads":
                                f.downloads = data;
                                break;
                            case "sizekb":
                                f.sizekb = data;
                                break;
                            case "folders":
                                f.folders = data;
                                break;
                            case "lastdownload":
                                f.lastdownload = data;
                                break;
                            case "killcode":
                                f.killcode = data;
                                break;
                            default:
                                // Unknown tags are ignored, so extra fields in the raw text do not
                                // break parsing.
                                break;
                        }
                    }
                }

                // A chunk that yields no file ID is not kept. This drops headers, trailing text
                // and malformed entries.
                if (!String.IsNullOrEmpty(f.fileid)) Program.RapidFiles.Add(f);
            }

            RapidReload(String.Empty);
        }

        /// <summary>
        /// Redraws the list from Program.RapidFiles, showing only files whose name contains the
        /// search text, case-insensitively. An empty search shows every file. The IMDB columns
        /// always start empty here, so values from a previous lookup are lost on every reload.
        /// </summary>
        private void RapidReload(string filenameToSearch)
        {
            lstFiles.BeginUpdate();
            lstFiles.Items.Clear();

            if (Program.RapidFiles.Count > 0)
            {
                // This label shows the size of the whole collection, not the filtered count. When
                // the collection is empty the label keeps its previous text.
                lblTotalFiles.Text = "Total File(s): " + Program.RapidFiles.Count;

                foreach (Program.HostedFile f in Program.RapidFiles)
                {
                    if (f.filename.IndexOf(filenameToSearch, StringComparison.CurrentCultureIgnoreCase) >= 0 || String.IsNullOrEmpty(filenameToSearch))
                    {
                        ListViewItem li = new ListViewItem();
                        li.Text = f.fileid;
                        li.SubItems.Add(f.filename).Tag = "filename";
                        li.SubItems.Add(f.previewcode).Tag = "previewcode";
                        li.SubItems.Add(f.filestatusid).Tag = "filestatusid";
                        li.SubItems.Add(f.downloads).Tag = "downloads";
                        li.SubItems.Add(f.sizekb).Tag = "sizekb";
                        li.SubItems.Add(f.folders).Tag = "folders";
                        li.SubItems.Add(f.lastdownload).Tag = "lastdownload";
                        li.SubItems.Add(f.killcode).Tag = "killcode";
                        // The IMDB cells are placeholders that DoIMDB fills in later.
                        li.SubItems.Add(String.Empty).Tag = "imdbtitle";
                        li.SubItems.Add(String.Empty).Tag = "imdburl";
                        lstFiles.Items.Add(li);
                    }
                }
            }
            lstFiles.EndUpdate();
        }

        /// <summary>
        /// Lays out the tab control below the menu with a 5-pixel side margin, then places the
        /// buttons right to left from the Delete button, 5 pixels apart. For example, with the list
        /// 700 wide and buttons 99 wide, Delete sits at x = 596, Refresh at 492, Export at 388 and
        /// Select All at 284.
        /// </summary>
        private void DoResize()
        {
            tabControl1.Location = new Point(5, menuStrip1.Height);
            tabControl1.Size = new Size(ClientSize.Width - (tabControl1.Left * 2),
                ClientSize.Height - (tabControl1.Top * 2));

            lstFiles.Location = new Point(0, 0);
            // The list fills the tab width and leaves room equal to two button heights below it
            // for the controls row.
            lstFiles.Size = new Size(tabMyFiles.Width,
                tabMyFiles.Height - btnDeleteSelected.Height * 2);

            btnDeleteSelected.Location = new Point(lstFiles.Width - btnDeleteSelected.Width - 5,
                lstFiles.Height + btnDeleteSelected.Height / 2);

            btnRefresh.Location = new Point(btnDeleteSelected.Left - btnRefresh.Width - 5, btnDeleteSelected.Top);
            btnExport.Location = new Point(btnRefresh.Left - btnExport.Width - 5, btnRefresh.Top);
            btnSelectClear.Location = new Point(btnExport.Left - btnSelectClear.Width - 5, btnExport.Top);
            
            btnIMDB.Location = new Point(btnSelectClear.Left - btnIMDB.Width - 5, btnSelectClear.Top);

            txtSearch.Location = new Point(btnIMDB.Left - txtSearch.Width - 5, btnIMDB.Top);
            // The search label is aligned to the list bottom plus half a button height, the same
            // vertical offset as the buttons.
            lblSearch.Location = new Point(txtSearch.Left - lblSearch.Width - 5, lstFiles.Height + btnRefresh.Height / 2);

            lblTotalFiles.Location = new Point(10, lstFiles.Height + btnRefresh.Height / 2);
        }

        /// <summary>
        /// Deletes each checked row by its file ID and kill code (SubItems[8]). The progress bar
        /// counts one step per row. The button is disabled while this runs so a second click cannot
        /// start an overlapping run.
        /// </summary>
        private void btnDeleteSelected_Click(object sender, EventArgs e)
        {
            if (lstFiles.CheckedItems.Count == 0) return;

            btnDeleteSelected.Enabled = false;

            statusProgress.Maximum = lstFiles.CheckedItems.Count;
            statusProgress.Value = 0;
            statusProgress.Step = 1;
            statusProgress.Visible = true;

            foreach (ListViewItem li in lstFiles.CheckedItems)
            {
                // Rows with an empty file ID are skipped without a server call and without
                // advancing the progress bar.
                if (!String.IsNullOrEmpty(li.Text))
                {
                    statusLabel.Text = "Deleting... " + li.Text;
                    statusProgress.Increment(1);
                    RapidTools.DeleteFile(li.Text, li.SubItems[8].Text);
                    // The list is rebuilt after each single delete, so it reflects the server-side
                    // list rather than the checked rows as they were when the loop began.
                    ReloadFiles();
                }
            }
            statusLabel.Text = "Ready";
            statusProgress.Visible = false;
            btnDeleteSelected.Enabled = true;
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            statusLabel.Text = "Refreshing...";
            // Marquee style shows activity without a known length. It is switched back to Blocks
            // at the end because the delete, export and IMDB handlers all step a blocks-style bar.
            statusProgress.Style = ProgressBarStyle.Marquee;
            statusProgress.Visible = true;

            RapidTools.Refresh();
            ReloadFiles();

            statusLabel.Text = "Ready";
            statusProgress.Visible = false;
            statusProgress.Style = ProgressBarStyle.Blocks;
        }

        /// <summary>
        /// Builds one export block per title from the checked rows and saves all blocks to a file
        /// the user chooses. Sorting by name first puts all ".part" files of one title next to each
        /// other, so one pass can group them.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            int originalColumn = lvwColumnSorter.SortColumn;
            SortOrder order = lvwColumnSorter.Order;

            string lastFilename = String.Empty;
            string workingFilename = String.Empty;
            string imdbTitle = String.Empty;
            // Running total of the group's sizes in KB. FormatOutput scales it to a larger unit
            // when writing.
            double totalSize = 0.0;

            // sort the list
            lvwColumnSorter.SortColumn = 1;
            lvwColumnSorter.Order = SortOrder.Ascending;
            this.lstFiles.Sort();

            StringBuilder sb = new StringBuilder();
            StringBuilder sbOutput = new StringBuilder();
            string imdbURL = String.Empty;

            statusProgress.Maximum = lstFiles.CheckedItems.Count;
            statusProgress.Value = 0;
            statusProgress.Step = 1;
            statusProgress.Visible = true;

            foreach (ListViewItem li in lstFiles.CheckedItems)
            {
                workingFilename = li.SubItems[1].Text;
                // Multi-part names are reduced to the text before ".part", with underscores turned
                // into spaces, so every part of a title gets the same group key. Names without
                // ".part" keep their underscores here.
                if (workingFilename.Contains(".part"))
                    workingFilename = workingFilename.Substring(0, workingFilename.IndexOf(".part")).Replace("_", " ");
                statusLabel.Text = "Exporting... " + workingFilename;

                if (!String.IsNullOrEmpty(lastFilename))
                {
                    // A name change closes the previous group: its block is written, then the URL
                    // buffer and size total restart from the current row.
                    if (workingFilename != lastFilename)
                    {
                        sbOutput.Append(FormatOutput(lastFilename.Replace("_", " "), sb.ToString(), totalSize, imdbTitle, imdbURL) + Environment.NewLine);
                        sb.Remove(0, sb.Length);
                        totalSize = double.Parse(li.SubItems[5].Text);
                        sb.Append(String.Format("http://rapidshare.com/files/{0}/{1}{2}", li.Text, li.SubItems[1].Text, Environment.NewLine));
                    }
                    else
                    {
                        totalSize += double.Parse(li.SubItems[5].Text);
                        sb.Append(String.Format("http://rapidshare.com/files/{0}/{1}{2}", li.Text, li.SubItems[1].Text, Environment.NewLine));                        
                    }
                }
                else
                {
                    // The first row only starts a group; nothing is written until the name changes
                    // or the loop ends.
                    totalSize += double.Parse(li.SubItems[5].Text);
                    sb.Append(String.Format("http://rapidshare.com/files/{0}/{1}{2}", li.Text, li.SubItems[1].Text, Environment.NewLine));                    
                }
                // The IMDB values are read after a finished group is written, so each group is
                // written with its own rows' values.
                imdbTitle = li.SubItems[9].Text;
                imdbURL = li.SubItems[10].Text;
                lastFilename = workingFilename;

                statusProgress.PerformStep();
            }

            statusProgress.Visible = false;
            statusLabel.Text = "Ready";

            // The last group is written after the loop, since no later name change closes it. With
            // no checked rows, this still formats one block with an empty name and no URLs.
            sbOutput.Append(FormatOutput(workingFilename.Replace("_", " "), sb.ToString(), totalSize, imdbTitle, imdbURL) + Environment.NewLine);

            SaveFileDialog sfd = new SaveFileDialog();
            if (Program.isHTML)
                sfd.Filter = "*.htm|*.htm";
            else
                sfd.Filter = "*.txt|*.txt";

            sfd.CheckPathExists = true;
            // The dialog result is not checked; the file is written only when a file name was
            // chosen.
            sfd.ShowDialog();

            if (!String.IsNullOrEmpty(sfd.FileName))
                File.WriteAllText(sfd.FileName, sbOutput.ToString());

            // Restore original column and sort order
            lvwColumnSorter.SortColumn = originalColumn;
            lvwColumnSorter.Order = order;
            this.lstFiles.Sort();
        }

        /// <summary>
        /// Fills Program.strExportTemplate for one title. It supports the tokens %FILENAME%,
        /// %SIZE%, %IMDB_TITLE%, %IMDB_URL% and %URL%, and wraps the result in HTML when
        /// Program.isHTML is set.
        /// </summary>
        private string FormatOutput(string name, string urls, double size, string imdbTitle, string imdbURL)
        {
            string[] suffix = { "KB", "MB", "GB" };
            int i;
            // Divides by 1024 at most twice, so GB is the largest unit. For example, 3,500,000 KB
            // becomes 3417.97 and then 3.34, which leaves i = 2 and prints "3GB".
            for (i = 0; i < 2; ++i)
            {
                if (size < 1024.0)
                    break;

                size /= 1024.0;
            }

            string outp = Program.strExportTemplate;

            // IMDB is queried only when a title or URL is missing and the template actually uses
            // one of those tokens. This avoids network calls for templates that do not show them.
            if ((String.IsNullOrEmpty(imdbTitle) || String.IsNullOrEmpty(imdbURL)) &&
                (outp.Contains("%IMDB_TITLE%") || outp.Contains("%IMDB_URL%")))
            {
                imdbURL = RapidTools.GetIMDB(name, out imdbTitle);
            }

            if (Program.isHTML)
            {
                string[] arrUrl = urls.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string u in arrUrl)
                {
                    // Each URL line is wrapped in a link by text replacement, so a URL that is a
                    // prefix of another would be replaced inside the longer one too.
                    urls = urls.Replace(u, String.Format("<a href=\"{0}\">{1}</a>", u, u));
                }
                imdbURL = String.Format("<a href=\"{0}\">{1}</a>", imdbURL, imdbURL);
            }

            outp = outp.Replace("%FILENAME%", name);
            outp = outp.Replace("%SIZE%", Math.Round(size) + suffix[i]);
            outp = outp.Replace("%IMDB_TITLE%", imdbTitle);
            outp = outp.Replace("%IMDB_URL%", imdbURL);
            // When the template is empty or has no %URL% token, the URLs are appended after a new
            // line so they are never lost. The check uses the raw template, not the partly
            // replaced text.
            if (String.IsNullOrEmpty(outp) || !Program.strExportTemplate.Contains("%URL%"))
                outp += Environment.NewLine + urls;
            else
                outp = outp.Replace("%URL%", urls);

            if (Program.isHTML)
            {
                // In HTML mode, line breaks become <BR> tags so the plain-text layout survives in
                // a browser.
                outp = outp.Replace(Environment.NewLine, "<BR>" + Environment.NewLine);
                outp += "<BR>";

                outp = "<DIV style=\"font-family:verdana;\">" + Environment.NewLine + outp + "</DIV>";                
            }

            return outp;
        }

        /// <summary>
        /// Toggles all rows checked or unchecked. The current state is kept in the button's Tag,
        /// which starts as the text "false" and later holds a bool. bool.TryParse reads either form
        /// because its match is case-insensitive.
        /// </summary>
        private void btnSelectClear_Click(object sender, EventArgs e)
        {
            bool autoSelectParts = bAutoSelectParts;

            // Part auto-selection is switched off during the bulk change so each row's ItemChecked
            // event does not scan the whole list again. The saved setting is restored afterwards.
            bAutoSelectParts = false;
            bool tag = false;
            bool.TryParse(btnSelectClear.Tag.ToString(), out tag);
            tag = !tag;
            btnSelectClear.Tag = tag;
            foreach (ListViewItem li in lstFiles.Items) li.Checked = tag;
            if (tag)
                btnSelectClear.Text = "Clear Selection";
            else
                btnSelectClear.Text = "Select All";

            bAutoSelectParts = autoSelectParts;
        }

        /// <summary>
        /// When a ".part" row changes state and auto-selection is on, every row whose name contains
        /// the text before ".part" takes the same checked state. The match is a substring test, so
        /// other titles whose names contain that text are affected too.
        /// </summary>
        private void lstFiles_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (e.Item.SubItems[1].Text.Contains(".part") && bAutoSelectParts)
            {
                string name = e.Item.SubItems[1].Text;
                name = name.Substring(0, name.IndexOf(".part"));

                foreach (ListViewItem li in lstFiles.Items)
                {
                    if (li.SubItems[1].Text.Contains(name)) li.Checked = e.Item.Checked;
                }
            } 
        }

        private void mnuAutoSelectParts_Click(object sender, EventArgs e)
        {
            this.bAutoSelectParts = !bAutoSelectParts;
            mnuAutoSelectParts.Checked = this.bAutoSelectParts;
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            // Yellow marks a search in progress. It ends as white when rows match, or deep pink
            // when the filter leaves the list empty.
            txtSearch.BackColor = Color.Yellow;
            txtSearch.Invalidate();

            if (lstFiles.Items.Count > 0)
            {
                // The item is focused in the list as it was before filtering; RapidReload then
                // clears and rebuilds the items.
                ListViewItem li = lstFiles.FindItemWithText(txtSearch.Text, true, 0);
                if (li != null) li.Focused = true;
            }
            RapidReload(txtSearch.Text);

            if (lstFiles.Items.Count > 0)
            {
                txtSearch.BackColor = Color.White;
                txtSearch.ForeColor = Color.Black;
            }
            else
            {
                txtSearch.BackColor = Color.DeepPink;
                txtSearch.ForeColor = Color.White;
            }

            // Unlike RapidReload, this label shows the filtered count.
            lblTotalFiles.Text = "Total Files: " + lstFiles.Items.Count;
        }

        private void exportTemplateEditorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new ExportTemplate().ShowDialog();
        }

        private void btnIMDB_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("This is EXPERIMENTAL and may not work as expected. This will try to connect to IMDB.com and get the movie details. Do you want to continue", "Confirm", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                DoIMDB();
            }
        }

        /// <summary>
        /// Looks up IMDB details for each checked row and writes the title and URL into columns 9
        /// and 10. Sorting by name first lets consecutive parts of one title share a single lookup.
        /// </summary>
        private void DoIMDB()
        {
            int originalColumn = lvwColumnSorter.SortColumn;
            SortOrder order = lvwColumnSorter.Order;

            string lastFilename = String.Empty;
            string workingFilename = String.Empty;

            // sort the list
            lvwColumnSorter.SortColumn = 1;
            lvwColumnSorter.Order = SortOrder.Ascending;
            this.lstFiles.Sort();

            string imdbTitle = String.Empty;
            string imdbURL = String.Empty;
            
            statusProgress.Maximum = lstFiles.CheckedItems.Count;
            statusProgress.Value = 0;
            statusProgress.Step = 1;
            statusProgress.Visible = true;
            List<ListViewItem> listChanges = new List<ListViewItem>();
            foreach (ListViewItem li in lstFiles.CheckedItems)
            {
                workingFilename = li.SubItems[1].Text;
                if (workingFilename.Contains(".part"))
                    workingFilename = workingFilename.Substring(0, workingFilename.IndexOf(".part")).Replace("_", " ").Trim();
                statusLabel.Text = "Querying IMDB for \"" + workingFilename + "\"";

                if (!String.IsNullOrEmpty(lastFilename))
                {
                    // A new lookup is made only when the base name differs from the previous row.
                    // Otherwise the last title and URL are reused. The first row always looks up
                    // unless its name is empty.
                    if (workingFilename != lastFilename)
                        imdbURL = RapidTools.GetIMDB(workingFilename, out imdbTitle);
                    li.SubItems[9].Text = imdbTitle;
                    li.SubItems[10].Text = imdbURL;
                }
                else
                {
                    if (workingFilename != lastFilename)
                        imdbURL = RapidTools.GetIMDB(workingFilename, out imdbTitle);
                    li.SubItems[9].Text = imdbTitle;
                    li.SubItems[10].Text = imdbURL;
                }
                lastFilename = workingFilename;
                statusProgress.PerformStep();
            }

            statusProgress.Visible = false;
            statusLabel.Text = "Ready";
            
            // Restore original column and sort order
            lvwColumnSorter.SortColumn = originalColumn;
            lvwColumnSorter.Order = order;
            this.lstFiles.Sort();
        }

        private void accountInformationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the current session's account fields in one message box; the values are shown
            // as formatted by String.Format.
            string str = String.Format("Overview of the Account: {0}\n\nLogin: {1}\nExpiration date: {2}\nTraffic Left: {3}\nRapid Points: {4}\nServer Time: {5}\nUsed Storage: {6}\nTraffic Share Left: {7}\nFiles: {8}",
            Program.CurrentSession.AccountID,
            Program.CurrentSession.Login,
            Program.CurrentSession.ExpirationDate,
            Program.CurrentSession.TrafficLeft,
            Program.CurrentSession.RapidPoints,
            Program.CurrentSession.ServerTime,
            Program.CurrentSession.UsedStorage,
            Program.CurrentSession.TrafficShareLeft,
            Program.CurrentSession.Files);

            MessageBox.Show(str, "Account Information");
        }
    }
}
