/*
 * Collects the options for image description in one fixed panel: a point detector, a local radius,
 * optional image reduction with a maximum size, which local features to compute, and optional
 * vector quantization with a network size. The constructor fills the detector list and picks an
 * entry, and the two check handlers only show, hide, enable or disable the fields that depend on
 * those boxes. Callers read ImageDescriptionProperties for an options object and GetFilenameSuffix
 * for a string naming the same choices. Both read the controls directly at call time, so nothing
 * else is stored between calls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IxviDor.Molecules.Image;

namespace IxviDor.Compounds.Image
{
    /// <summary>
    /// Minimum and maximum size both equal the designed size of 594 by 100, so a parent layout
    /// cannot stretch or shrink the panel.
    /// </summary>
    public class ImageDescriptionParamsControl : UserControl
    {
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Starts at 2 and cannot go below 1. Its maximum is left at the NumericUpDown default of
        /// 100.
        /// </summary>
        private System.Windows.Forms.NumericUpDown RadiusNumeric;
        private System.Windows.Forms.CheckBox ReduceImageCheck;
        private System.Windows.Forms.Label MaxSizeLabel;
        /// <summary>
        /// Accepts 64 to 10000 and starts at 256. Its value is used only while ReduceImageCheck is
        /// checked.
        /// </summary>
        private System.Windows.Forms.NumericUpDown MaxImageSizeNumeric;
        private System.Windows.Forms.Label KohonenNetLabel;
        /// <summary>
        /// Starts at 10 with a minimum of 1 and the default maximum of 100. Because the value is
        /// squared, the vector count runs from 1 to 10000.
        /// </summary>
        private System.Windows.Forms.NumericUpDown KohonenNetSize;
        private System.Windows.Forms.CheckBox UseQuantizationCheck;
        /// <summary>
        /// The DropDownList style lets the user pick only one of the listed detector names, never
        /// type free text.
        /// </summary>
        private System.Windows.Forms.ComboBox PointDetectorsList;
        /// <summary>
        /// Drives two property flags, local colour and local brightness, and adds "_color" to the
        /// suffix.
        /// </summary>
        private System.Windows.Forms.CheckBox LocalColorCheck;
        private System.Windows.Forms.CheckBox LocalVarianceCheck;
        private System.Windows.Forms.CheckBox LocalEntropyCheck;
        private System.Windows.Forms.CheckBox EdgeCheck;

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
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.RadiusNumeric = new System.Windows.Forms.NumericUpDown();
            this.ReduceImageCheck = new System.Windows.Forms.CheckBox();
            this.MaxSizeLabel = new System.Windows.Forms.Label();
            this.MaxImageSizeNumeric = new System.Windows.Forms.NumericUpDown();
            this.KohonenNetLabel = new System.Windows.Forms.Label();
            this.KohonenNetSize = new System.Windows.Forms.NumericUpDown();
            this.UseQuantizationCheck = new System.Windows.Forms.CheckBox();
            this.PointDetectorsList = new System.Windows.Forms.ComboBox();
            this.LocalColorCheck = new System.Windows.Forms.CheckBox();
            this.LocalVarianceCheck = new System.Windows.Forms.CheckBox();
            this.LocalEntropyCheck = new System.Windows.Forms.CheckBox();
            this.EdgeCheck = new System.Windows.Forms.CheckBox();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RadiusNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MaxImageSizeNumeric)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.KohonenNetSize)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.RadiusNumeric);
            this.groupBox2.Controls.Add(this.ReduceImageCheck);
            this.groupBox2.Controls.Add(this.MaxSizeLabel);
            this.groupBox2.Controls.Add(this.MaxImageSizeNumeric);
            this.groupBox2.Controls.Add(this.KohonenNetLabel);
            this.groupBox2.Controls.Add(this.KohonenNetSize);
            this.groupBox2.Controls.Add(this.UseQuantizationCheck);
            this.groupBox2.Controls.Add(this.PointDetectorsList);
            this.groupBox2.Controls.Add(this.LocalColorCheck);
            this.groupBox2.Controls.Add(this.LocalVarianceCheck);
            this.groupBox2.Controls.Add(this.LocalEntropyCheck);
            this.groupBox2.Controls.Add(this.EdgeCheck);
            this.groupBox2.Location = new System.Drawing.Point(2, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(590, 100);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Image Description Parameters";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 47);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(67, 13);
            this.label1.TabIndex = 19;
            this.label1.Text = "Local radius:";
            // 
            // RadiusNumeric
            // 
            this.RadiusNumeric.Location = new System.Drawing.Point(6, 68);
            this.RadiusNumeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.RadiusNumeric.Name = "RadiusNumeric";
            this.RadiusNumeric.Size = new System.Drawing.Size(67, 20);
            this.RadiusNumeric.TabIndex = 18;
            this.RadiusNumeric.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // ReduceImageCheck
            // 
            this.ReduceImageCheck.AutoSize = true;
            this.ReduceImageCheck.Checked = true;
            this.ReduceImageCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ReduceImageCheck.Location = new System.Drawing.Point(105, 46);
            this.ReduceImageCheck.Name = "ReduceImageCheck";
            this.ReduceImageCheck.Size = new System.Drawing.Size(96, 17);
            this.ReduceImageCheck.TabIndex = 17;
            this.ReduceImageCheck.Text = "Reduce Image";
            this.ReduceImageCheck.UseVisualStyleBackColor = true;
            this.ReduceImageCheck.CheckedChanged += new System.EventHandler(this.ReduceImageCheck_CheckedChanged);
            // 
            // MaxSizeLabel
            // 
            this.MaxSizeLabel.AutoSize = true;
            this.MaxSizeLabel.Location = new System.Drawing.Point(161, 70);
            this.MaxSizeLabel.Name = "MaxSizeLabel";
            this.MaxSizeLabel.Size = new System.Drawing.Size(50, 13);
            this.MaxSizeLabel.TabIndex = 16;
            this.MaxSizeLabel.Text = "Max Size";
            // 
            // MaxImageSizeNumeric
            // 
            this.MaxImageSizeNumeric.Location = new System.Drawing.Point(105, 68);
            this.MaxImageSizeNumeric.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.MaxImageSizeNumeric.Minimum = new decimal(new int[] {
            64,
            0,
            0,
            0});
            this.MaxImageSizeNumeric.Name = "MaxImageSizeNumeric";
            this.MaxImageSizeNumeric.Size = new System.Drawing.Size(50, 20);
            this.MaxImageSizeNumeric.TabIndex = 15;
            this.MaxImageSizeNumeric.Value = new decimal(new int[] {
            256,
            0,
            0,
            0});
            // 
            // KohonenNetLabel
            // 
            this.KohonenNetLabel.AutoSize = true;
            this.KohonenNetLabel.Location = new System.Drawing.Point(447, 22);
            this.KohonenNetLabel.Name = "KohonenNetLabel";
            this.KohonenNetLabel.Size = new System.Drawing.Size(123, 13);
            this.KohonenNetLabel.TabIndex = 14;
            this.KohonenNetLabel.Text = "Kohonen Network\'s Size";
            this.KohonenNetLabel.Visible = false;
            // 
            // KohonenNetSize
            // 
            this.KohonenNetSize.Location = new System.Drawing.Point(372, 20);
            this.KohonenNetSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.KohonenNetSize.Name = "KohonenNetSize";
            this.KohonenNetSize.Size = new System.Drawing.Size(69, 20);
            this.KohonenNetSize.TabIndex = 13;
            this.KohonenNetSize.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.KohonenNetSize.Visible = false;
            // 
            // UseQuantizationCheck
            // 
            this.UseQuantizationCheck.AutoSize = true;
            this.UseQuantizationCheck.Location = new System.Drawing.Point(225, 21);
            this.UseQuantizationCheck.Name = "UseQuantizationCheck";
            this.UseQuantizationCheck.Size = new System.Drawing.Size(141, 17);
            this.UseQuantizationCheck.TabIndex = 12;
            this.UseQuantizationCheck.Text = "Use Vector Quantization";
            this.UseQuantizationCheck.UseVisualStyleBackColor = true;
            this.UseQuantizationCheck.CheckedChanged += new System.EventHandler(this.UseQuantizationCheck_CheckedChanged);
            // 
            // PointDetectorsList
            // 
            this.PointDetectorsList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PointDetectorsList.FormattingEnabled = true;
            this.PointDetectorsList.Location = new System.Drawing.Point(6, 19);
            this.PointDetectorsList.Name = "PointDetectorsList";
            this.PointDetectorsList.Size = new System.Drawing.Size(188, 21);
            this.PointDetectorsList.TabIndex = 6;
            // 
            // LocalColorCheck
            // 
            this.LocalColorCheck.AutoSize = true;
            this.LocalColorCheck.Checked = true;
            this.LocalColorCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.LocalColorCheck.Location = new System.Drawing.Point(217, 46);
            this.LocalColorCheck.Name = "LocalColorCheck";
            this.LocalColorCheck.Size = new System.Drawing.Size(114, 17);
            this.LocalColorCheck.TabIndex = 7;
            this.LocalColorCheck.Text = "Local Mean Colors";
            this.LocalColorCheck.UseVisualStyleBackColor = true;
            // 
            // LocalVarianceCheck
            // 
            this.LocalVarianceCheck.AutoSize = true;
            this.LocalVarianceCheck.Checked = true;
            this.LocalVarianceCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.LocalVarianceCheck.Location = new System.Drawing.Point(217, 69);
            this.LocalVarianceCheck.Name = "LocalVarianceCheck";
            this.LocalVarianceCheck.Size = new System.Drawing.Size(149, 17);
            this.LocalVarianceCheck.TabIndex = 9;
            this.LocalVarianceCheck.Text = "Local Brightness Variance";
            this.LocalVarianceCheck.UseVisualStyleBackColor = true;
            // 
            // LocalEntropyCheck
            // 
            this.LocalEntropyCheck.AutoSize = true;
            this.LocalEntropyCheck.Checked = true;
            this.LocalEntropyCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.LocalEntropyCheck.Location = new System.Drawing.Point(372, 46);
            this.LocalEntropyCheck.Name = "LocalEntropyCheck";
            this.LocalEntropyCheck.Size = new System.Drawing.Size(143, 17);
            this.LocalEntropyCheck.TabIndex = 8;
            this.LocalEntropyCheck.Text = "Local Brightness Entropy";
            this.LocalEntropyCheck.UseVisualStyleBackColor = true;
            // 
            // EdgeCheck
            // 
            this.EdgeCheck.AutoSize = true;
            this.EdgeCheck.Checked = true;
            this.EdgeCheck.CheckState = System.Windows.Forms.CheckState.Checked;
            this.EdgeCheck.Location = new System.Drawing.Point(372, 69);
            this.EdgeCheck.Name = "EdgeCheck";
            this.EdgeCheck.Size = new System.Drawing.Size(134, 17);
            this.EdgeCheck.TabIndex = 11;
            this.EdgeCheck.Text = "Local Edge Orientation";
            this.EdgeCheck.UseVisualStyleBackColor = true;
            // 
            // ImageDescriptionParamsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.MaximumSize = new System.Drawing.Size(594, 100);
            this.MinimumSize = new System.Drawing.Size(594, 100);
            this.Name = "ImageDescriptionParamsControl";
            this.Size = new System.Drawing.Size(594, 100);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RadiusNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MaxImageSizeNumeric)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.KohonenNetSize)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ImageDescriptionParamsControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Items keep the order of ImageAnalysis.POINT_DETECTORS, so index 1 below is that
            // collection's second entry.
            foreach (var i in ImageAnalysis.POINT_DETECTORS)
            {
                this.PointDetectorsList.Items.Add(i);
            }
            // Selecting index 1 needs ImageAnalysis.POINT_DETECTORS to hold at least two entries,
            // or this assignment throws; later reads of SelectedItem rely on it being set here.
            this.PointDetectorsList.SelectedIndex = 1;
        }

        /// <summary>
        /// The Kohonen size field and its label are shown only while vector quantization is
        /// checked. Both start hidden because the box starts unchecked.
        /// </summary>
        private void UseQuantizationCheck_CheckedChanged(object sender, EventArgs e)
        {
            this.KohonenNetSize.Visible = UseQuantizationCheck.Checked;
            this.KohonenNetLabel.Visible = UseQuantizationCheck.Checked;
        }
        /// <summary>
        /// Disabling the size field only greys it out. The properties and the file name suffix test
        /// ReduceImageCheck themselves rather than this Enabled state.
        /// </summary>
        private void ReduceImageCheck_CheckedChanged(object sender, EventArgs e)
        {
            this.MaxSizeLabel.Enabled = ReduceImageCheck.Checked;
            this.MaxImageSizeNumeric.Enabled = ReduceImageCheck.Checked;
        }
        /// <summary>
        /// Builds a new properties object from the current control state on every read, so later
        /// edits to the panel do not reach objects already returned.
        /// </summary>
        public ImageDescriptionProperties ImageDescriptionProperties
        {
            get
            {
                // One checkbox drives both local colour and local brightness, so the two flags are
                // always equal.
                bool b = LocalColorCheck.Checked;
                // The Kohonen size is squared for the vector count, e.g. 10 gives 100.
                // MaxImageDimension is 0 whenever reduction is unchecked.
                return new ImageDescriptionProperties()
                {
                    UseLocalColor = b,
                    UseLocalBrightness = b,
                    UseLocalBrightnessVariance = LocalVarianceCheck.Checked,
                    UseLocalBrightnessEntropy = LocalEntropyCheck.Checked,
                    UseLocalEdgeOrientation = EdgeCheck.Checked,
                    UseVectorQuantization = UseQuantizationCheck.Checked,
                    PointDetectorName = this.PointDetectorsList.SelectedItem.ToString(),
                    MaxQuantizationVectorsCount =
                        (int)KohonenNetSize.Value * (int)KohonenNetSize.Value,
                    MaxImageDimension =
                        (ReduceImageCheck.Checked) ? (int)MaxImageSizeNumeric.Value : 0,
                    Radius = (int)RadiusNumeric.Value
                };
            }
        }
        /// <summary>
        /// Builds a suffix that records every option, e.g. "_" + detector +
        /// "_reduce256_r2_color_ent_var_edge" + "_" + the date. The order of the flags is fixed.
        /// The date is written as yyyy-MM-dd, so the suffix holds no path separator.
        /// </summary>
        public string GetFilenameSuffix()
        {
            string s = "";
                s += "_" + this.PointDetectorsList.SelectedItem;
            // A value of 256 gives "_reduce256". Nothing is added when reduction is off, matching
            // the 0 that the properties report in that case.
            s += (ReduceImageCheck.Checked) ?
                "_reduce" + MaxImageSizeNumeric.Value : "";
            s += "_r" + RadiusNumeric.Value;
            s += (LocalColorCheck.Checked) ? "_color" : "";
            // Entropy is written before variance here, while the properties set variance first.
            // Reordering these lines changes the suffix for the same options.
            s += (LocalEntropyCheck.Checked) ? "_ent" : "";
            s += (LocalVarianceCheck.Checked) ? "_var" : "";
            s += (EdgeCheck.Checked) ? "_edge" : "";
            // Writes the network side, for example "_net10", not the squared count of 100 passed
            // in the properties.
            s += (UseQuantizationCheck.Checked) ? "_net" + KohonenNetSize.Value : "";
            // Uses the local date, so two calls on the same day with the same options return the
            // same suffix.
            s = s + "_" + System.DateTime.Now.ToString("yyyy-MM-dd");
            return s;
        }
    }
}
