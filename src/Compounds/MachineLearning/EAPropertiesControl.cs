using System;
using System.Windows.Forms;

namespace IxviDor.Compounds.MachineLearning
{
  /// <summary>
  /// Inputs for the evolutionary algorithm parameters that a user chooses. The caller sets the
  /// gene range, the individual size and the mutation rate itself.
  /// </summary>
  public class EAPropertiesControl : UserControl
  {
    #region Windows

    private NumericUpDown GenerationsNumeric;
    private NumericUpDown PopulationNumeric;
    private NumericUpDown TournamentNumeric;
    private NumericUpDown XRateNumeric;
    private NumericUpDown StopFitnessNumeric;

    private void InitializeComponent()
    {
      this.SuspendLayout();
      this.GenerationsNumeric = AddRow("Generations:", 0, 1, 100000, 0, 100);
      this.PopulationNumeric = AddRow("Population size:", 1, 2, 100000, 0, 50);
      this.TournamentNumeric = AddRow("Tournament size:", 2, 1, 100000, 0, 2);
      this.XRateNumeric = AddRow("Crossover rate:", 3, 0, 1, 2, 0.7m);
      this.StopFitnessNumeric = AddRow("Stop fitness:", 4, -1000000, 1000000, 4, 0);
      this.Name = "EAPropertiesControl";
      this.Size = new System.Drawing.Size(190, 152);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// A label and a numeric input on row index, 28 pixels apart.
    /// </summary>
    private NumericUpDown AddRow(string text, int index, decimal min, decimal max, int decimals, decimal value)
    {
      Label label = new Label();
      label.Text = text;
      label.Location = new System.Drawing.Point(0, 3 + index * 28);
      label.Size = new System.Drawing.Size(90, 20);
      NumericUpDown numeric = new NumericUpDown();
      numeric.Minimum = min;
      numeric.Maximum = max;
      numeric.DecimalPlaces = decimals;
      numeric.Increment = decimals == 0 ? 1 : 0.1m;
      numeric.Value = value;
      numeric.Location = new System.Drawing.Point(95, index * 28);
      numeric.Size = new System.Drawing.Size(62, 20);
      numeric.TabIndex = index;
      this.Controls.Add(label);
      this.Controls.Add(numeric);
      return numeric;
    }

    #endregion

    #region Properties

    /// <summary>
    /// A new parameter set from the inputs on every read, with its own random number generator.
    /// </summary>
    public IxviDor.Molecules.MachineLearning.EAParameters Parameters
    {
      get
      {
        return new IxviDor.Molecules.MachineLearning.EAParameters()
        {
          GenerationsNumber = (int)GenerationsNumeric.Value,
          PopulationSize = (int)PopulationNumeric.Value,
          TournamentSize = (int)TournamentNumeric.Value,
          XRate = (float)XRateNumeric.Value,
          StopFitness = (float)StopFitnessNumeric.Value,
          RNG = new Random()
        };
      }
    }

    #endregion

    #region Constructors

    public EAPropertiesControl()
    {
      InitializeComponent();
    }

    #endregion
  }
}
