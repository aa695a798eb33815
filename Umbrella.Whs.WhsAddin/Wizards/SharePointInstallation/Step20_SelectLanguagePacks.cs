/*
 * Builds the language-pack page of the SharePoint installation wizard. StartRealWork fills the
 * grid with one row per installation file and keeps that file in the row's Tag. The OK handler
 * gathers the files whose rows are checked into the wizard's SelectedInstallationFiles, then moves
 * to the download page. Cancel closes the wizard only after the user confirms. Flag images are
 * looked up by ISO code in an image list filled by the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Instances.Contracts;
using System.Threading;
using Microsoft.HomeServer.Controls;
using Umbrella.SharePoint;
using Xceed.Zip;
using Umbrella.Whs.WhsAddin.Controls;

namespace Umbrella.Whs.WhsAddin.Wizards.SharePointInstallation
{
    /// <summary>
    /// Lets the user choose the language packs to install.
    /// </summary>
    internal class Step20_SelectLanguagePacks : WizardPageClientBannerTop
    {
        private System.Windows.Forms.ImageList imageList;
        private System.Windows.Forms.DataGridView langs;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column1;
        private System.Windows.Forms.DataGridViewImageColumn Column2;
        private System.Windows.Forms.DataGridViewImageColumn Column3;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The cast runs on every access and throws if the parent wizard is not a
        /// SharePointInstallationWizard.
        /// </summary>
        private SharePointInstallationWizard InstallationWizard { get { return (SharePointInstallationWizard)ParentWizard; } }

        public Step20_SelectLanguagePacks()
        {
            InitializeComponent();

            // These keys must match the ISO values of the languages for a flag to appear in a row.
            imageList.Images.Add("de", FlagIcons.de);
            imageList.Images.Add("en", FlagIcons.en);
        }

        public override void StartRealWork()
        {
            base.StartRealWork();

            // Rows are cleared first so that running this again does not add duplicate rows.
            langs.Rows.Clear();
            // Paired with ResumeLayout after the sort, so adding rows in the loop does not lay out
            // the grid again each time.
            langs.SuspendLayout();

            // Get current UI culture
            int uiLCID = System.Threading.Thread.CurrentThread.CurrentUICulture.LCID;
            
            foreach (var file in InstallationWizard.InstallationFiles)
            {
                // First() throws if a file's LanguageLCID has no entry in Languages.
                var lang = InstallationWizard.Languages.Where(l => l.LCID == file.LanguageLCID).First();
                // Cells are added in the same order as the grid's columns: check box, flag, title.
                DataGridViewRow row = new DataGridViewRow();
                row.Tag = file;
                // LCID 1033 is English (United States). Its row is read-only, so English stays
                // checked and cannot be removed.
                row.ReadOnly = 1033 == lang.LCID;
                // Checked when the row is English or matches the UI culture. For example, a German
                // UI (1031) preselects German plus English.
                row.Cells.Add(new DataGridViewCheckBoxCell() { Value = row.ReadOnly || uiLCID == lang.LCID});
                // The constructor registers only "de" and "en", so any other ISO code gets no flag
                // image.
                row.Cells.Add(new DataGridViewImageCell() { Value = imageList.Images[lang.ISO] });
                row.Cells.Add(new DataGridViewTextBoxCell() { Value = lang.Title});

                langs.Rows.Add(row);
            }

            // Column index 2 holds the language title, so rows are listed alphabetically by title.
            langs.Sort(langs.Columns[2], System.ComponentModel.ListSortDirection.Ascending);

            langs.ResumeLayout();
        }

        private void Step20_SelectLanguagePacks_OkButtonClick(object sender, EventArgs e)
        {
            // Cell 0 always holds a bool set in StartRealWork, and Tag holds the row's
            // SharePointInstallationFile.
            InstallationWizard.SelectedInstallationFiles = langs.Rows
                .Cast<DataGridViewRow>()
                .Where(r => (bool)r.Cells[0].Value)
                .Select(r => (SharePointInstallationFile) r.Tag)
                .ToList();

            // The selection is stored before the page changes, even if it is empty apart from the
            // read-only English row.
            this.SetCurrentPage<Step30_Download>();
        }

        private void Step20_SelectLanguagePacks_CancelButtonClick(object sender, EventArgs e)
        {
            // Any answer other than Yes leaves the page and its selection unchanged.
            if (QMessageBox.Show(Resources.txtCancelVerifyText, Resources.txtCancelVerifyTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                System.Windows.Forms.DialogResult.Yes)
            {
                // Cancel is turned off before the wizard closes.
                this.CancelButtonEnabled = false;
                ParentWizard.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the first column can be edited. The other two are read-only, and row headers and
        /// column headers are hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle alternatingRowStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.langs = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewImageColumn();
            ((System.ComponentModel.ISupportInitialize)(this.langs)).BeginInit();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // langs
            // 
            this.langs.AllowUserToAddRows = false;
            this.langs.AllowUserToDeleteRows = false;
            alternatingRowStyle.BackColor = System.Drawing.Color.Azure;
            this.langs.AlternatingRowsDefaultCellStyle = alternatingRowStyle;
            this.langs.BackgroundColor = System.Drawing.Color.White;
            this.langs.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.langs.ColumnHeadersVisible = false;
            this.langs.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2,
            this.Column3});
            this.langs.GridColor = System.Drawing.Color.White;
            this.langs.Location = new System.Drawing.Point(75, 33);
            this.langs.MultiSelect = false;
            this.langs.Name = "langs";
            this.langs.RowHeadersVisible = false;
            this.langs.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.langs.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.langs.ShowEditingIcon = false;
            this.langs.Size = new System.Drawing.Size(345, 183);
            this.langs.TabIndex = 1;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "";
            this.Column1.Name = "Column1";
            this.Column1.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Column1.Width = 20;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Column2.Width = 20;
            // 
            // Column3
            // 
            this.Column3.HeaderText = "Language";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column3.Width = 305;
            // 
            // Step20_SelectLanguagePacks
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackButtonName = WizardPageClientButtonText.NoButton;
            this.Controls.Add(this.langs);
            this.Name = "Step20_SelectLanguagePacks";
            this.TitleText = "Select Language Packs";
            this.OkButtonClick += new System.EventHandler(this.Step20_SelectLanguagePacks_OkButtonClick);
            this.CancelButtonClick += new System.EventHandler(this.Step20_SelectLanguagePacks_CancelButtonClick);
            ((System.ComponentModel.ISupportInitialize)(this.langs)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
