namespace ManualSelector.Update.MainModule
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.labelOutline = new System.Windows.Forms.Label();
            this.progressBarMain = new System.Windows.Forms.ProgressBar();
            this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.labelCurrentTask = new System.Windows.Forms.Label();
            this.listViewDownloadFiles = new System.Windows.Forms.ListView();
            this.columnHeaderFile = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderStates = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderSize = new System.Windows.Forms.ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();

            resources.ApplyResources(this.labelOutline, "labelOutline");
            this.labelOutline.Name = "labelOutline";

            resources.ApplyResources(this.progressBarMain, "progressBarMain");
            this.progressBarMain.MarqueeAnimationSpeed = 20;
            this.progressBarMain.Name = "progressBarMain";
            this.progressBarMain.Style = System.Windows.Forms.ProgressBarStyle.Marquee;

            this.pictureBoxIcon.Image = global::ManualSelector.Update.MainModule.Properties.Resources.ManuSelector;
            resources.ApplyResources(this.pictureBoxIcon, "pictureBoxIcon");
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.TabStop = false;

            resources.ApplyResources(this.labelCurrentTask, "labelCurrentTask");
            this.labelCurrentTask.Name = "labelCurrentTask";

            resources.ApplyResources(this.listViewDownloadFiles, "listViewDownloadFiles");
            this.listViewDownloadFiles.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderFile,
            this.columnHeaderStates,
            this.columnHeaderSize});
            this.listViewDownloadFiles.FullRowSelect = true;
            this.listViewDownloadFiles.GridLines = true;
            this.listViewDownloadFiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewDownloadFiles.Name = "listViewDownloadFiles";
            this.listViewDownloadFiles.UseCompatibleStateImageBehavior = false;
            this.listViewDownloadFiles.View = System.Windows.Forms.View.Details;

            resources.ApplyResources(this.columnHeaderFile, "columnHeaderFile");
            resources.ApplyResources(this.columnHeaderStates, "columnHeaderStates");
            resources.ApplyResources(this.columnHeaderSize, "columnHeaderSize");

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.listViewDownloadFiles);
            this.Controls.Add(this.labelCurrentTask);
            this.Controls.Add(this.progressBarMain);
            this.Controls.Add(this.labelOutline);
            this.Controls.Add(this.pictureBoxIcon);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Name = "MainForm";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.PictureBox pictureBoxIcon;
        private System.Windows.Forms.Label labelOutline;
        private System.Windows.Forms.ProgressBar progressBarMain;
        private System.Windows.Forms.Label labelCurrentTask;
        private System.Windows.Forms.ListView listViewDownloadFiles;
        private System.Windows.Forms.ColumnHeader columnHeaderFile;
        private System.Windows.Forms.ColumnHeader columnHeaderStates;
        private System.Windows.Forms.ColumnHeader columnHeaderSize;
    }
}
