/*
 * builds one form and fills it with demo controls from the FenleNia library, then hands it to the
 * message loop. Bevels are laid out in a grid with one column per shape and one row per style. The
 * labeled edits are stacked below the bevels, and the unknown control sits to their right.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenleNia;

namespace FenleNiaDemo
{
	// a window with a bevel of each shape in both styles, a labeled edit
	// for each label position and an unknown control.
	public class Program
	{
		[STAThread]
		public static void Main()
		{
			Form form = new Form();
			form.Text = "FenleNia";
			form.ClientSize = new Size(720, 420);

			int x = 10;
			// columns start at x 10 and step by 100, and rows start at y 10 and step by 70, so
			// each 80 by 60 bevel keeps a 20 pixel gap beside it and a 10 pixel gap below it.
			foreach (BevelShape shape in Enum.GetValues(typeof(BevelShape)))
			{
				int y = 10;
				foreach (BevelStyle style in Enum.GetValues(typeof(BevelStyle)))
				{
					Bevel bevel = new Bevel();
					bevel.BevelShape = shape;
					bevel.BevelStyle = style;
					bevel.Bounds = new Rectangle(x, y, 80, 60);
					form.Controls.Add(bevel);
					y += 70;
				}
				x += 100;
			}

			// the edits start at y 190 and step down by 50 for each position, which leaves room
			// for a label above or below each box.
			int top = 190;
			foreach (LabelPosition position in Enum.GetValues(typeof(LabelPosition)))
			{
				LabeledEdit edit = new LabeledEdit();
				edit.LabelPosition = position;
				edit.LabelText = position.ToString();
				// a label on the left sits to the left of the box, so that box starts at 150
				// instead of 60 to leave the label room.
				edit.Bounds = new Rectangle(position == LabelPosition.Left ? 150 : 60, top, 150, 20);
				form.Controls.Add(edit);
				top += 50;
			}

			UnknownCtrl unknown = new UnknownCtrl();
			unknown.OriginalType = "TSomeDelphiControl";
			unknown.Text = unknown.OriginalType;
			unknown.Bounds = new Rectangle(420, 200, 200, 60);
			form.Controls.Add(unknown);

			// Windows Forms needs the STA thread set on Main; Run blocks until the form is closed.
			Application.Run(form);
		}
	}
}
