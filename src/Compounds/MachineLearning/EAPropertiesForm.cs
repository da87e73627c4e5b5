/*
 * Shows an EAPropertiesControl in a fixed-size dialog and passes its Parameters through unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxviDor.Compounds.MachineLearning
{
  public class EAPropertiesForm : Form
  {
    #region Windows

    private IContainer components = null;

    protected override void Dispose(bool disposing)
    {
      if(disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.eaPropertiesControl1 = new EAPropertiesControl();
      this.OkBtn = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // eaPropertiesControl1
      // 
      this.eaPropertiesControl1.Location = new System.Drawing.Point(12, 12);
      this.eaPropertiesControl1.MaximumSize = new System.Drawing.Size(190, 152);
      this.eaPropertiesControl1.MinimumSize = new System.Drawing.Size(190, 152);
      this.eaPropertiesControl1.Name = "eaPropertiesControl1";
      this.eaPropertiesControl1.Size = new System.Drawing.Size(190, 152);
      this.eaPropertiesControl1.TabIndex = 0;
      // 
      // OkBtn
      // 
      this.OkBtn.Location = new System.Drawing.Point(70, 170);
      this.OkBtn.Name = "OkBtn";
      this.OkBtn.Size = new System.Drawing.Size(75, 23);
      this.OkBtn.TabIndex = 1;
      this.OkBtn.Text = "OK";
      this.OkBtn.UseVisualStyleBackColor = true;
      this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
      // 
      // EAPropertiesForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(214, 201);
      this.Controls.Add(this.OkBtn);
      this.Controls.Add(this.eaPropertiesControl1);
      this.MaximizeBox = false;
      this.Name = "EAPropertiesForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "EA Properties";
      this.ResumeLayout(false);
      }

    #endregion

    #region Fields

    #endregion

    #region Properties

    /// <summary>
    /// Reads straight from the hosted control, so it reflects whatever values were entered in it.
    /// </summary>
    public IxviDor.Molecules.MachineLearning.EAParameters Parameters => eaPropertiesControl1.Parameters;

    #endregion

    #region Constructors

    public EAPropertiesForm()
    {
      InitializeComponent();
    }

    #endregion

    #region Methods

    #region Events

    private void OkBtn_Click(object sender, EventArgs e)
    {
      // Hiding ends the modal ShowDialog loop but keeps the form and its control alive, so the
      // caller can still read Parameters afterwards.
      this.Hide();
    }

    #endregion

    #endregion

    private EAPropertiesControl eaPropertiesControl1;
    private Button OkBtn;
  }
}
