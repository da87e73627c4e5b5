/*
 * Tests put each control on a shown form with Host, reach its child controls by name with Find,
 * and answer the file dialogs its buttons open with ClickAndChooseFile, so every check goes
 * through the inputs a user would touch. SerializedDescriptions writes the binary description file
 * that the loader and the category table then read. The checks cover how the parameters panel's
 * properties and filename suffix follow its inputs, how the category table merges rows whose paths
 * differ only in form, and what the EA dialog returns after OK.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IxviDor.Compounds.Image;
using IxviDor.Compounds.MachineLearning;
using IxviDor.Molecules;
using IxviDor.Molecules.Image;
using Xunit;
using static IxviDor.Tests.TestImages;

namespace IxviDor.Tests
{
    /// <summary>
    /// Jobs 19 to 22: the Windows Forms controls and the EA dialog, shown on forms under Xvfb
    /// and used through their buttons and inputs.
    /// </summary>
    public class ControlTests
    {
        /// <summary>
        /// Showing the form creates the control's window, and DoEvents processes the messages that
        /// showing queues before the test reads or clicks anything; callers wrap the returned form
        /// in using, so disposing it also disposes the hosted control.
        /// </summary>
        private static Form Host(Control control)
        {
            var form = new Form();
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// Searches every level below parent by control Name; Single throws when the name matches
        /// no control or several, so a renamed or duplicated control fails the test instead of
        /// matching the wrong one.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Clicks the button and answers the file dialog it opens with the file, as a user would:
        /// typing the name and pressing the dialog's Open or Save button.
        /// </summary>
        private static void ClickAndChooseFile(Control parent, string buttonName, string file)
        {
            // The timer is armed before the click: if the button opens a modal dialog,
            // PerformClick returns only after that dialog closes, and the timer's Tick still runs
            // inside the dialog's message loop every 100 ms.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Each tick looks for an open form whose type is named DialogForm; until one is
                // shown the tick does nothing and waits for the next.
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "DialogForm");
                if (dialog == null)
                    return;
                // Stopping first keeps a later tick from answering the same dialog again while it
                // closes.
                timer.Stop();
                // The file name is typed into the one ComboBox of exactly that type that accepts
                // typed text; Single fails the test if the dialog offers none or more than one.
                var nameBox = dialog.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle != ComboBoxStyle.DropDownList && c.GetType() == typeof(ComboBox));
                nameBox.Text = file;
                // Accepting either caption lets the same helper answer both open and save dialogs.
                dialog.Controls.OfType<Button>().Single(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            };
            timer.Start();
            // When the button opens no dialog, as ClearBtn with a null file, the click returns at
            // once and the timer is disposed without having acted.
            Find<Button>(parent, buttonName).PerformClick();
            timer.Dispose();
        }

        /// <summary>
        /// Each named description holds one two-value row under a two-column header; the file name
        /// in dir is always the same, so a second call in one folder overwrites the first.
        /// </summary>
        private static string SerializedDescriptions(string dir, params string[] names)
        {
            var descrs = names.Select(n => new SparseImageDescription(new List<float[]> { new[] { 1f, 2f } }, "A\tB", n)).ToList();
            string file = Path.Combine(dir, "descriptions.bin");
            ImageDescriptionElements.Serialize(descrs, file);
            return file;
        }

        #region Job 19: image description parameters panel
        [Fact]
        public void ParamsPanelPropertiesAndSuffixFollowItsOptions()
        {
            var panel = new ImageDescriptionParamsControl();
            using (Host(panel))
            {
                // Defaults before any input changes: the second point detector, all five local
                // features, no quantization, images reduced to 256, radius 2 and 100 quantization
                // vectors.
                var props = panel.ImageDescriptionProperties;
                Assert.Equal(ImageAnalysis.POINT_DETECTORS[1], props.PointDetectorName);
                Assert.True(props.UseLocalColor && props.UseLocalBrightness && props.UseLocalBrightnessVariance
                    && props.UseLocalBrightnessEntropy && props.UseLocalEdgeOrientation);
                Assert.False(props.UseVectorQuantization);
                Assert.Equal(new[] { 256, 2, 100 }, new[] { props.MaxImageDimension, props.Radius, props.MaxQuantizationVectorsCount });
                // The suffix ends with an underscore and the current date in year-month-day form,
                // so the expected text is built from the clock rather than written out.
                string date = "_" + DateTime.Now.ToString("yyyy-MM-dd");
                // The suffix lists detector, reduction, radius and each chosen feature in a fixed
                // order: color, ent, var, edge.
                Assert.Equal("_" + ImageAnalysis.POINT_DETECTORS[1] + "_reduce256_r2_color_ent_var_edge" + date, panel.GetFilenameSuffix());

                Find<CheckBox>(panel, "LocalEntropyCheck").Checked = false;
                // The colour check alone turns off both UseLocalColor and UseLocalBrightness, as
                // the assertions below show.
                Find<CheckBox>(panel, "LocalColorCheck").Checked = false;
                // Unchecking the reduction gives MaxImageDimension 0, which keeps images at full
                // size, drops reduce256 from the suffix and disables the size input.
                Find<CheckBox>(panel, "ReduceImageCheck").Checked = false;
                Find<CheckBox>(panel, "UseQuantizationCheck").Checked = true;
                // With quantization on, the net size is a side length: 4 gives
                // MaxQuantizationVectorsCount 4 * 4 = 16 and the suffix part net4.
                Find<NumericUpDown>(panel, "KohonenNetSize").Value = 4;
                Find<NumericUpDown>(panel, "RadiusNumeric").Value = 3;
                Find<ComboBox>(panel, "PointDetectorsList").SelectedIndex = 0;
                props = panel.ImageDescriptionProperties;
                Assert.False(props.UseLocalBrightnessEntropy || props.UseLocalColor || props.UseLocalBrightness);
                Assert.True(props.UseVectorQuantization && props.UseLocalBrightnessVariance);
                Assert.Equal(new[] { 0, 3, 16 }, new[] { props.MaxImageDimension, props.Radius, props.MaxQuantizationVectorsCount });
                Assert.Equal(ImageAnalysis.POINT_DETECTORS[0], props.PointDetectorName);
                Assert.Equal("_" + ImageAnalysis.POINT_DETECTORS[0] + "_r3_var_edge_net4" + date, panel.GetFilenameSuffix());
                // Creating an empty file whose name carries the suffix checks that the suffix
                // holds only characters the file system accepts.
                File.WriteAllText(Path.Combine(NewFolder(), "descr" + panel.GetFilenameSuffix() + ".txt"), "");
                Assert.False(Find<NumericUpDown>(panel, "MaxImageSizeNumeric").Enabled);
                // The net size input is shown once quantization is checked.
                Assert.True(Find<NumericUpDown>(panel, "KohonenNetSize").Visible);
            }
        }
        #endregion

        #region Job 20: description loader
        [Fact]
        public void LoaderFillsDescriptionsAndFilenameFromTheChosenFile()
        {
            string file = SerializedDescriptions(NewFolder(), "x.bmp", "y.bmp");
            var loader = new ImageDescriptionLoaderControl();
            using (Host(loader))
            {
                // A loader with no chosen file has no descriptions at all, not an empty list.
                Assert.Null(loader.Descriptions);
                ClickAndChooseFile(loader, "LoadDescriptionBtn", file);
                Assert.Equal(file, loader.Filename);
                // Descriptions come back in the order they were serialized, with the names they
                // were written with.
                Assert.Equal(new[] { "x.bmp", "y.bmp" }, loader.Descriptions.Select(d => d.ImageName));
            }
        }
        #endregion

        #region Job 21: image category table
        [Fact]
        public void CategoryTableAddsLoadsSavesAndClearsItsRows()
        {
            string dir = NewFolder();
            string image = Path.Combine(dir, "cat.bmp");
            // A real 4 x 4 image is written so the add dialog is answered with a file that exists.
            Flat(4, 4, System.Drawing.Color.Red).Save(image);
            var table = new ImageCategoryTableControl();
            using (Host(table))
            {
                ClickAndChooseFile(table, "AddImage", image);
                // The upper-case form of the same path adds no second row, so paths match without
                // regard to case and only dog.bmp is new. Count is one more than the image rows,
                // hence the Count - 1 checks throughout.
                table.AddFiles(new[] { image.ToUpperInvariant(), Path.Combine(dir, "dog.bmp") });
                Assert.Equal(2, table.Count - 1);

                // Loading descriptions adds a row only for bird.bmp, whose path is new, yet keeps
                // both descriptions.
                ClickAndChooseFile(table, "LoadDescrBtn", SerializedDescriptions(dir, image, Path.Combine(dir, "bird.bmp")));
                Assert.Equal(3, table.Count - 1);
                Assert.Equal(2, table.Descriptions.Count);

                string cats = Path.Combine(dir, "cats.txt");
                // Lines are path, tab, category id; eel.bmp has no id. fish.bmp and eel.bmp become
                // new rows, and CategoryInfo holds only the three paths that have an id, mapped to
                // the id text.
                File.WriteAllLines(cats, new[] { image + "\t1", Path.Combine(dir, "dog.bmp") + "\t0", Path.Combine(dir, "fish.bmp") + "\t2", Path.Combine(dir, "eel.bmp") });
                ClickAndChooseFile(table, "LoadCatInfoBtn", cats);
                Assert.Equal(5, table.Count - 1);
                var info = table.CategoryInfo;
                Assert.Equal(new[] { "1", "0", "2" }, new[] { image, Path.Combine(dir, "dog.bmp"), Path.Combine(dir, "fish.bmp") }.Select(f => info[f]));
                Assert.Equal(3, info.Count);

                string saved = Path.Combine(dir, "saved.txt");
                ClickAndChooseFile(table, "SaveBtn", saved);
                var lines = FileIO.ReadColumns(saved, null);
                // The saved file keeps all five rows in table order, the first with its full path
                // and id, and the uncategorised row as its path alone.
                Assert.Equal(5, lines.Count);
                Assert.Equal(new[] { image, "1" }, lines[0]);
                Assert.Single(lines.Single(l => l[0].EndsWith("eel.bmp")));
                Assert.Equal(new[] { image, "1" }, File.ReadAllLines(saved)[0].Split('\t'));
                // Loading what was saved adds no row, not even for the file with no category.
                ClickAndChooseFile(table, "LoadCatInfoBtn", saved);
                Assert.Equal(5, table.Count - 1);

                // ClearBtn opens no dialog, so the null file is never typed; clearing drops every
                // row and every loaded description.
                ClickAndChooseFile(table, "ClearBtn", null);
                Assert.Equal(0, table.Count - 1);
                Assert.Empty(table.Descriptions);
                ClickAndChooseFile(table, "LoadCatInfoBtn", saved);
                // Reloading the saved file alone rebuilds the same path-to-category map.
                Assert.Equal(info, table.CategoryInfo);
            }
        }

        [Fact]
        public void RowsAreFoundByAnyFormOfTheirPath()
        {
            string dir = NewFolder();
            // The current directory is process-wide, so it is moved to the new folder for relative
            // paths and put back in finally even when an assertion fails.
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                var table = new ImageCategoryTableControl();
                using (Host(table))
                {
                    table.AddFiles(new[] { Path.Combine("sub", "a.bmp"), Path.Combine(dir, "b.bmp") });
                    // A row is found by its full path whatever form it was added in: relative,
                    // with a leading dot, or in another case.
                    Assert.NotNull(table.GetRowByFilename(Path.Combine(dir, "sub", "a.bmp")));
                    Assert.NotNull(table.GetRowByFilename(Path.Combine(".", "SUB", "A.BMP")));
                    // A row added by its absolute path is found from a bare name and keeps that
                    // absolute path in its first cell.
                    Assert.Equal(Path.Combine(dir, "b.bmp"), table.GetRowByFilename("b.bmp").Cells[0].Value);
                    Assert.Null(table.GetRowByFilename("c.bmp"));
                    // A path under the current directory shortens to its relative form; one
                    // outside it comes back whole, with no part of the test folder in it.
                    Assert.Equal(Path.Combine("sub", "a.bmp"), FileIO.GetShortRelativePath(Path.Combine(dir, "sub", "a.bmp")));
                    Assert.Equal(Path.Combine(previous, "x"), FileIO.GetShortRelativePath(Path.Combine(previous, "x")).Replace(dir, "?"));
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }
        #endregion

        #region Job 22: EA parameters dialog
        [Fact]
        public void EADialogReturnsWhatItsInputsHoldAndOkHidesIt()
        {
            using (var form = new EAPropertiesForm())
            {
                form.Show();
                Application.DoEvents();
                var control = Find<EAPropertiesControl>(form, "eaPropertiesControl1");
                Assert.Equal(new System.Drawing.Size(190, 152), control.Size);
                // Ordered by tab order, the five inputs are generations, population size,
                // tournament size, crossover rate and stop fitness, as the assertions below map
                // them.
                var inputs = control.Controls.OfType<NumericUpDown>().OrderBy(n => n.TabIndex).ToList();
                Assert.Equal(5, inputs.Count);
                inputs[0].Value = 40;
                inputs[1].Value = 30;
                inputs[2].Value = 4;
                inputs[3].Value = 0.8m;
                inputs[4].Value = 0.001m;

                // OK hides the form rather than closing it, so Parameters can still be read; the
                // using block disposes it afterwards.
                Find<Button>(form, "OkBtn").PerformClick();
                Assert.False(form.Visible);
                var p = form.Parameters;
                Assert.Equal(new[] { 40, 30, 4 }, new[] { p.GenerationsNumber, p.PopulationSize, p.TournamentSize });
                // Decimal inputs come back as floats: 0.8m as 0.8f.
                Assert.Equal(0.8f, p.XRate);
                Assert.Equal(0.001f, p.StopFitness);
                // The parameters carry a random number generator, though no input sets one.
                Assert.NotNull(p.RNG);
                // Every input shows inside the dialog's fixed 190 x 152 box.
                Assert.All(control.Controls.Cast<Control>(), c => Assert.True(new System.Drawing.Rectangle(System.Drawing.Point.Empty, control.Size).Contains(c.Bounds), c.Text + c.Bounds));
            }
        }
        #endregion
    }
}
