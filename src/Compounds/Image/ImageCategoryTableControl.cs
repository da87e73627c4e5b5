/*
 * A WinForms user control that lists image file names in a grid, each with an optional category
 * ID, and separately collects image descriptions. Rows come from picked image files, from
 * description files (whose image names become rows) or from tab-separated category files that set
 * or add categories. Lookups go through GetRowByFilename, which matches names case-insensitively
 * after path shortening, so these paths avoid adding a second row for a listed file. CategoryInfo
 * and SaveCategoryInfo read the grid back out, and Clear empties both the grid and the description
 * list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IxviDor.Molecules.Image;
using IxviDor.Molecules;

namespace IxviDor.Compounds.Image
{
    public class ImageCategoryTableControl : UserControl
    {
        private DataGridView dataGrid;
        private Button AddImage;
        private Button LoadDescrBtn;
        private Button LoadCatInfoBtn;
        private Button ClearBtn;
        private Button SaveBtn;
        private OpenFileDialog openFileDialog1;
        private DataGridViewTextBoxColumn FileCol;
        private DataGridViewTextBoxColumn CategoryCol;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGrid = new System.Windows.Forms.DataGridView();
            this.AddImage = new System.Windows.Forms.Button();
            this.LoadDescrBtn = new System.Windows.Forms.Button();
            this.LoadCatInfoBtn = new System.Windows.Forms.Button();
            this.ClearBtn = new System.Windows.Forms.Button();
            this.SaveBtn = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.FileCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CategoryCol = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGrid
            // 
            this.dataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FileCol,
            this.CategoryCol});
            this.dataGrid.Location = new System.Drawing.Point(0, 0);
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.Size = new System.Drawing.Size(526, 220);
            this.dataGrid.TabIndex = 0;
            // 
            // AddImage
            // 
            this.AddImage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.AddImage.Location = new System.Drawing.Point(3, 226);
            this.AddImage.Name = "AddImage";
            this.AddImage.Size = new System.Drawing.Size(87, 23);
            this.AddImage.TabIndex = 1;
            this.AddImage.Text = "Add Images...";
            this.AddImage.UseVisualStyleBackColor = true;
            this.AddImage.Click += new System.EventHandler(this.AddImage_Click);
            // 
            // LoadDescrBtn
            // 
            this.LoadDescrBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LoadDescrBtn.Location = new System.Drawing.Point(96, 226);
            this.LoadDescrBtn.Name = "LoadDescrBtn";
            this.LoadDescrBtn.Size = new System.Drawing.Size(118, 23);
            this.LoadDescrBtn.TabIndex = 2;
            this.LoadDescrBtn.Text = "Load Descriptions...";
            this.LoadDescrBtn.UseVisualStyleBackColor = true;
            this.LoadDescrBtn.Click += new System.EventHandler(this.LoadDescrBtn_Click);
            // 
            // LoadCatInfoBtn
            // 
            this.LoadCatInfoBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.LoadCatInfoBtn.Location = new System.Drawing.Point(220, 226);
            this.LoadCatInfoBtn.Name = "LoadCatInfoBtn";
            this.LoadCatInfoBtn.Size = new System.Drawing.Size(110, 23);
            this.LoadCatInfoBtn.TabIndex = 3;
            this.LoadCatInfoBtn.Text = "Load Cats Info...";
            this.LoadCatInfoBtn.UseVisualStyleBackColor = true;
            this.LoadCatInfoBtn.Click += new System.EventHandler(this.LoadCatInfoBtn_Click);
            // 
            // ClearBtn
            // 
            this.ClearBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.ClearBtn.Location = new System.Drawing.Point(448, 226);
            this.ClearBtn.Name = "ClearBtn";
            this.ClearBtn.Size = new System.Drawing.Size(75, 23);
            this.ClearBtn.TabIndex = 4;
            this.ClearBtn.Text = "Clear";
            this.ClearBtn.UseVisualStyleBackColor = true;
            this.ClearBtn.Click += new System.EventHandler(this.ClearBtn_Click);
            // 
            // SaveBtn
            // 
            this.SaveBtn.Location = new System.Drawing.Point(367, 226);
            this.SaveBtn.Name = "SaveBtn";
            this.SaveBtn.Size = new System.Drawing.Size(75, 23);
            this.SaveBtn.TabIndex = 5;
            this.SaveBtn.Text = "Save...";
            this.SaveBtn.UseVisualStyleBackColor = true;
            this.SaveBtn.Click += new System.EventHandler(this.SaveBtn_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            this.openFileDialog1.Multiselect = true;
            // 
            // FileCol
            // 
            this.FileCol.HeaderText = "Filename";
            this.FileCol.Name = "FileCol";
            this.FileCol.Width = 300;
            // 
            // CategoryCol
            // 
            this.CategoryCol.HeaderText = "Category ID";
            this.CategoryCol.Name = "CategoryCol";
            this.CategoryCol.ReadOnly = true;
            this.CategoryCol.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.CategoryCol.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.CategoryCol.Width = 80;
            // 
            // ImageCategoryTableControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SaveBtn);
            this.Controls.Add(this.ClearBtn);
            this.Controls.Add(this.LoadCatInfoBtn);
            this.Controls.Add(this.LoadDescrBtn);
            this.Controls.Add(this.AddImage);
            this.Controls.Add(this.dataGrid);
            this.Name = "ImageCategoryTableControl";
            this.Size = new System.Drawing.Size(526, 255);
            ((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public int Count
        {
            // Rows.Count includes the grid's blank new-row placeholder, since the designer code
            // leaves AllowUserToAddRows at its default of true.
            get { return dataGrid.Rows.Count; }
        }

        /// <summary>
        /// Only AddDescriptions grows this list and only Clear empties it; deleting a grid row
        /// leaves its descriptions in place.
        /// </summary>
        private List<SparseImageDescription> descrs = new List<SparseImageDescription>();
        public List<SparseImageDescription> Descriptions
        {
            get { return descrs; }
        }

        public Dictionary<string, string> CategoryInfo
        {
            get
            {
                Dictionary<string, string> ret =
                    new Dictionary<string, string>();
                foreach (DataGridViewRow row in this.dataGrid.Rows)
                {
                    // Rows missing a name or a category are skipped, which also drops the empty
                    // placeholder row.
                    if (row.Cells[0].Value == null ||
                        row.Cells[1].Value == null) continue;
                    // Keys are the raw cell text, not shortened paths, and Dictionary.Add throws
                    // if two rows hold the same name text.
                    ret.Add(row.Cells[0].Value.ToString(),
                        row.Cells[1].Value.ToString());                        
                }
                return ret;
            }
        }

        public bool ShowAddImageButton
        {
            get { return AddImage.Visible; }
            set { AddImage.Visible = value; }
        }

        public bool ShowLoadCatInfoButton
        {
            get { return LoadCatInfoBtn.Visible; }
            set { LoadCatInfoBtn.Visible = value; }
        }

        public bool ShowLoadDescriptionsButton
        {
            get { return LoadDescrBtn.Visible; }
            set { LoadDescrBtn.Visible = value; }
        }

        public ImageCategoryTableControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        private void AddImage_Click(object sender, EventArgs e)
        {
            // The dialog is shared by three handlers, so each one sets its own filter before
            // showing it.
            openFileDialog1.Filter = Const.IMAGE_FILE_FILTER;
            var res = openFileDialog1.ShowDialog();
            if (res == DialogResult.OK)
            {
                string[] files = openFileDialog1.FileNames;
                AddFiles(files);
            }
        }
        private void LoadDescrBtn_Click(object sender, EventArgs e)
        {
            openFileDialog1.Filter = "";
            var res = openFileDialog1.ShowDialog();
            if (res == DialogResult.OK)
            {
                string[] files = openFileDialog1.FileNames;
                foreach (var file in files)
                    AddDescriptions(file);
            }
        }
        private void LoadCatInfoBtn_Click(object sender, EventArgs e)
        {
            openFileDialog1.Filter = "";
            var res = openFileDialog1.ShowDialog();
            if (res == DialogResult.OK)
            {
                string[] files = openFileDialog1.FileNames;
                foreach (var file in files)
                {
                    // Each entry is one line split into columns: parts[0] is the file name and
                    // parts[1], if present, the category.
                    var lines = FileIO.ReadColumns(file, null);
                    foreach(var parts in lines)
                    {
                        var row = this.GetRowByFilename(parts[0]);
                        // A row that exists and a line with a category overwrites the category,
                        // e.g. "a.png", tab, "3" sets a listed a.png to 3. A new name gets a row
                        // with or without its category. A listed name with no category on the line
                        // is left unchanged.
                        if (row != null &&
                            parts.Length > 1)
                            row.Cells[1].Value = parts[1];
                        else if (parts.Length > 1)
                            dataGrid.Rows.Add(parts[0], parts[1]);
                        else if (row == null)
                            dataGrid.Rows.Add(parts[0]);
                    }
                }
            }
        }

        private void ClearBtn_Click(object sender, EventArgs e)
        {
            // Both stores are cleared together so the descriptions do not outlive the rows built
            // from them.
            dataGrid.Rows.Clear();
            this.descrs.Clear();
        }

        private void SaveBtn_Click(object sender, EventArgs e)
        {
            using (var dialog = new SaveFileDialog())
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                    SaveCategoryInfo(dialog.FileName);
            }
        }

        /// <summary>
        /// Writes a line per listed file, the file name and its category separated by a tab, in
        /// the form that Load Cats Info reads back. A file with no category gets its name alone.
        /// </summary>
        public void SaveCategoryInfo(string filename)
        {
            using (var writer = new System.IO.StreamWriter(filename))
            {
                foreach (DataGridViewRow row in dataGrid.Rows)
                {
                    // The placeholder row has null cells and would write an empty line.
                    if (row.IsNewRow) continue;
                    // With no category, only the name is written, so the file reloads as a row
                    // without a category.
                    writer.WriteLine(row.Cells[1].Value == null ? row.Cells[0].Value :
                        row.Cells[0].Value + "\t" + row.Cells[1].Value);
                }
            }
        }

        public void AddFiles(string[] files)
        {
            foreach (var file in files)
            {
                DataGridViewRow row = GetRowByFilename(file);
                if (row == null)
                    dataGrid.Rows.Add(file);
            }
        }
        public void AddDescriptions(string file)
        {
            // This local shadows the field; the field is reached below through this.descrs.
            var descrs = ImageDescriptionElements.Deserialize(file);
            List<string> files = new List<string>();
            foreach (var descr in descrs)
                files.Add(descr.ImageName);
            // Rows are added before the descriptions are appended, and descriptions are appended
            // as they are even when their image was already listed.
            AddFiles(files.ToArray());
            this.descrs.AddRange(descrs);
        }

        public DataGridViewRow GetRowByFilename(string file)
        {
            // Both the searched name and each row's name are shortened the same way before
            // comparing, so the comparison ignores letter case.
            string file2 = FileIO.GetShortRelativePath(file);
            foreach (DataGridViewRow row in dataGrid.Rows)
            {
                if (row.IsNewRow) continue;
                string file1 = (string)row.Cells[0].Value;
                string file1s = FileIO.GetShortRelativePath(file1);
                // The first matching row is returned; null means no row holds that file.
                if (String.Compare(file1s, file2, true) == 0)
                    return row;
            }
            return null;
        }
    }
}
