/*
 * Base for drawable regions of interest. It pairs a geometry model in roi with display state:
 * selection and unselection colours, a selection flag changed by Select and Unselect, a list of
 * Forms, and a parent UserControl. Subclasses cast roi to their own model type when drawing.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using IxviDor.Atomics;
using IxviDor.Molecules.Image;
using Color = System.Drawing.Color;

namespace IxviDor.Compounds.Image
{
	public abstract class RegionOfInterest
	{
		protected const int SELECTION_BOX_SIZE = 7;
		/// <summary>
		/// Integer division gives 3, so a 7-pixel handle starting 3 pixels before an anchor is
		/// centred on it.
		/// </summary>
		protected const int SELECTION_BOX_HALFSIZE = SELECTION_BOX_SIZE / 2;
		
		protected bool isSelected;
		private List<Form> forms;
		private UserControl parentControl;
		
		protected RegionOfInterest() {
			this.forms = new List<Form>();
		}

		protected RegionOfInterest (Color selColor, Color unselColor) {
			this.selectColor = selColor;
			this.unselectColor = unselColor;
			this.forms = new List<Form> ();
		}

		/// <summary>
		/// Only the model is cloned. The copy starts unselected, with the default Orange and Green
		/// colours, an empty form list and no parent control.
		/// </summary>
		protected RegionOfInterest (RegionOfInterest argRoi) {
			this.roi = argRoi.Roi.Clone ();
			this.forms = new List<Form> ();
		}
		
		public abstract RegionOfInterest Clone ();

		private Color selectColor = Color.Orange;
		public Color SelectColor {
			get { return selectColor; }
			set { selectColor = value; }
		}

		private Color unselectColor =  Color.Green;
		public Color UnselectColor {
			get { return unselectColor; }
			set { unselectColor = value; }
		}

		public void Select() {
			isSelected = true;
		}

		public void Unselect() {
			isSelected = false;
		}
		
		protected IxviDor.Molecules.Image.RegionOfInterest roi;
		public IxviDor.Molecules.Image.RegionOfInterest Roi {
			get { return roi; }
		}

		public List<Form> Forms {
			get {
				return forms;
			}
			set {
				forms = value;
			}
		}

		public UserControl ParentControl {
			get {
				return parentControl;
			}
			set {
				parentControl = value;
			}
		}

		public abstract void Draw(Graphics g);
		public abstract void Draw(Graphics g, Point point);
	}
}
