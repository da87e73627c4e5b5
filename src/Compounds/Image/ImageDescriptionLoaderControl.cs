/*
 * A Windows Forms user control that lets the user pick a file through an open-file dialog and
 * deserializes it into a list of sparse image descriptions. The Load button's click handler does
 * all the work: it shows the dialog, deserializes the chosen file into Descriptions, then shows
 * the file's path in the read-only text box. Filename reads that text box back, so it reports the
 * last file that loaded without error. Caption reads and writes the group box title.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IxviDor.Compounds.Image
{
    public class ImageDescriptionLoaderControl : System.Windows.Forms.UserControl
    {
        #region private List<Molecules.Image.SparseImageDescription> descriptions;
        /// <summary>
        /// Null until a file is loaded or a caller assigns the property; the setter accepts any
        /// list, including null.
        /// </summary>
        private List<Molecules.Image.SparseImageDescription> descriptions;

        public List<Molecules.Image.SparseImageDescription> Descriptions
        {
            get { return descriptions; }
            set { descriptions = value; }
        }
        #endregion
        #region public string Filename
        public string Filename
        {
            get
            {
                return DescriptionFilenameBox.Text;
            }
        }
        #endregion
        #region public string Caption
        public string Caption
        {
            get
            {
                return groupBox1.Text;
            }
            set
            {
                groupBox1.Text = value;
            }
        }

        #endregion
        // Designer stuff
        #region Designer stuff
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox DescriptionFilenameBox;
        private System.Windows.Forms.Button LoadDescriptionBtn;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region CTors
        public ImageDescriptionLoaderControl()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }
        #endregion

        #region private void LoadDescriptionBtn_Click(object sender, EventArgs e)
        /// <summary>
        /// If the dialog is cancelled, nothing changes. If deserialization throws, the exception
        /// text is folded into the message of a new Exception. Descriptions and the path box both
        /// keep their previous values, because the throw happens before either is updated.
        /// </summary>
        private void LoadDescriptionBtn_Click(object sender, EventArgs e)
        {
            DialogResult dlgRes = openFileDialog1.ShowDialog();
            if (dlgRes == DialogResult.OK)
            {
                try
                {
                    Descriptions = Molecules.Image.ImageDescriptionElements.Deserialize
                        (openFileDialog1.FileName);
                }
                catch (Exception ex)
                {
                    throw new Exception("[LoadDescriptionBtn_Click]: Error during deserialization of the sparse image descriptions. (" + ex + ")");
                }
                DescriptionFilenameBox.Text = openFileDialog1.FileName;
            }
        }
        #endregion

        // Designer stuff
        #region Designer stuff
        protected override void Dispose( bool disposing )
        {
            // components is never assigned in InitializeComponent, so it stays null here; the
            // check keeps Dispose from dereferencing it.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.LoadDescriptionBtn = new System.Windows.Forms.Button();
            this.DescriptionFilenameBox = new System.Windows.Forms.TextBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.DescriptionFilenameBox);
            this.groupBox1.Controls.Add(this.LoadDescriptionBtn);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(375, 50);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Image Description Loading";
            // 
            // LoadDescriptionBtn
            // 
            this.LoadDescriptionBtn.Location = new System.Drawing.Point(6, 19);
            this.LoadDescriptionBtn.Name = "LoadDescriptionBtn";
            this.LoadDescriptionBtn.Size = new System.Drawing.Size(75, 23);
            this.LoadDescriptionBtn.TabIndex = 0;
            this.LoadDescriptionBtn.Text = "Load...";
            this.LoadDescriptionBtn.UseVisualStyleBackColor = true;
            this.LoadDescriptionBtn.Click += new System.EventHandler(this.LoadDescriptionBtn_Click);
            // 
            // DescriptionFilenameBox
            // 
            this.DescriptionFilenameBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.DescriptionFilenameBox.Location = new System.Drawing.Point(87, 21);
            this.DescriptionFilenameBox.Name = "DescriptionFilenameBox";
            this.DescriptionFilenameBox.ReadOnly = true;
            this.DescriptionFilenameBox.Size = new System.Drawing.Size(282, 20);
            this.DescriptionFilenameBox.TabIndex = 1;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // ImageDescriptionLoaderControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.MinimumSize = new System.Drawing.Size(150, 50);
            this.Name = "ImageDescriptionLoaderControl";
            this.Size = new System.Drawing.Size(375, 50);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
