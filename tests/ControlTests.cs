/*
 * paints Bevel into 20 by 10 bitmaps and checks pixel colours for each shape and style. It checks
 * where LabeledEdit places its label for each position, and that the label follows the box when it
 * moves, resizes or changes parent. It also checks how UnknownCtrl looks and that its designer
 * passes the control to the host's default action.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using FenleNia;
using Xunit;

namespace Tests
{
	public class BevelTests
	{
		/// <summary>
		/// colours are compared as ARGB ints because Color equality also compares names, and
		/// GetPixel returns unnamed colours.
		/// </summary>
		static readonly int dark_ = Color.DarkGray.ToArgb();
		static readonly int white_ = Color.White.ToArgb();
		static readonly int back_ = Color.Black.ToArgb();

		/// <summary>
		/// the black background makes every pixel the bevel leaves unpainted read as back_.
		/// </summary>
		static Bitmap Paint(BevelShape shape, BevelStyle style)
		{
			Bevel bevel = new Bevel();
			bevel.BackColor = Color.Black;
			bevel.Size = new Size(20, 10);
			bevel.BevelShape = shape;
			bevel.BevelStyle = style;
			Bitmap bmp = new Bitmap(20, 10);
			bevel.DrawToBitmap(bmp, new Rectangle(0, 0, 20, 10));
			return bmp;
		}

		[Theory]
		[InlineData(BevelStyle.bsLowered)]
		[InlineData(BevelStyle.bsRaised)]
		public void BoxEdgesFollowTheStyle(BevelStyle style)
		{
			Bitmap bmp = Paint(BevelShape.bsBox, style);
			// lowered gives dark top and left edges with white bottom and right edges, and raised
			// swaps them; one midpoint of each edge is sampled, plus the centre, which must stay
			// background.
			int topLeft = style == BevelStyle.bsLowered ? dark_ : white_;
			int bottomRight = style == BevelStyle.bsLowered ? white_ : dark_;
			Assert.Equal(topLeft, bmp.GetPixel(10, 0).ToArgb());
			Assert.Equal(topLeft, bmp.GetPixel(0, 5).ToArgb());
			Assert.Equal(bottomRight, bmp.GetPixel(10, 9).ToArgb());
			Assert.Equal(bottomRight, bmp.GetPixel(19, 5).ToArgb());
			Assert.Equal(back_, bmp.GetPixel(10, 5).ToArgb());
		}

		// first is the light row or column, first + 1 the dark one; a spacer draws none at run time.
		[Theory]
		[InlineData(BevelShape.bsTopLine, true, 0)]
		[InlineData(BevelShape.bsBottomLine, true, 8)]
		[InlineData(BevelShape.bsLeftLine, false, 0)]
		[InlineData(BevelShape.bsRightLine, false, 18)]
		[InlineData(BevelShape.bsSpacer, true, -2)]
		public void LineDrawsOnlyItsTwoRowsOrColumns(BevelShape shape, bool horizontal, int first)
		{
			Bitmap bmp = Paint(shape, BevelStyle.bsRaised);
			// every pixel is checked, so a stray stroke anywhere fails. For bsBottomLine, first is
			// 8, so row 8 must be white, row 9 dark and rows 0 to 7 black. For bsSpacer, rows -2
			// and -1 do not exist, so every pixel must be black.
			for (int x = 0; x < 20; x++)
			{
				for (int y = 0; y < 10; y++)
				{
					int at = horizontal ? y : x;
					int expected = at == first ? white_ : at == first + 1 ? dark_ : back_;
					Assert.Equal(expected, bmp.GetPixel(x, y).ToArgb());
				}
			}
		}
	}

	public class LabeledEditTests
	{
		/// <summary>
		/// returns the first Label among the direct children of parent, or null.
		/// </summary>
		static Label LabelOf(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				if (c is Label)
				{
					return (Label)c;
				}
			}
			return null;
		}

		[Fact]
		public void LabelSitsBesideTheBoxAndFollowsIt()
		{
			Form form = new Form();
			LabeledEdit edit = new LabeledEdit();
			edit.LabelText = "Name";
			edit.LabelSpacing = 5;
			edit.Bounds = new Rectangle(100, 100, 80, 20);
			form.Controls.Add(edit);
			// the label is found among the form's children, not the edit's, so adding the edit
			// also put its label in the same parent.
			Label label = LabelOf(form);
			Assert.Equal("Name", label.Text);

			// above is the default.
			Assert.Equal(100, label.Left);
			// the label's bottom is the box top 100 minus the spacing 5, so 95.
			Assert.Equal(100 - 5, label.Bottom);

			edit.LabelPosition = LabelPosition.Below;
			Assert.Equal(100, label.Left);
			Assert.Equal(edit.Bottom + 5, label.Top);

			edit.LabelPosition = LabelPosition.Left;
			Assert.Equal(100 - 5, label.Right);
			// a side label is centred on the box, and the integer division rounds any odd leftover
			// height down.
			Assert.Equal(edit.Top + (edit.Height - label.Height) / 2, label.Top);

			edit.LabelPosition = LabelPosition.Right;
			// the box's right edge is 100 + 80 = 180, and the label starts 5 past it at 185.
			Assert.Equal(180 + 5, label.Left);
			Assert.Equal(edit.Top + (edit.Height - label.Height) / 2, label.Top);

			edit.Location = new Point(40, 60);
			// moving the box to x 40 puts its right edge at 120, so the label moves to 125;
			// widening the box to 100 pushes it to 145.
			Assert.Equal(120 + 5, label.Left);
			edit.Width = 100;
			Assert.Equal(140 + 5, label.Left);

			Panel panel = new Panel();
			form.Controls.Add(panel);
			// moving the edit into the panel takes its label along, leaving none on the form.
			panel.Controls.Add(edit);
			Assert.Same(label, LabelOf(panel));
			Assert.Null(LabelOf(form));
		}
	}

	public class UnknownCtrlTests
	{
		[Fact]
		public void LooksLikeAPlaceholder()
		{
			UnknownCtrl ctrl = new UnknownCtrl();
			ctrl.Size = new Size(200, 40);
			new Form().Controls.Add(ctrl);
			ctrl.Text = "TSomeControl";
			// setting Text must not change the size chosen earlier.
			Assert.Equal(new Size(200, 40), ctrl.Size);
			Bitmap bmp = new Bitmap(200, 40);
			ctrl.DrawToBitmap(bmp, new Rectangle(0, 0, 200, 40));
			Assert.Equal(Color.DarkGray.ToArgb(), bmp.GetPixel(5, 5).ToArgb());
			// the fixed border takes a pixel on each side.
			Assert.Equal(new Size(198, 38), ctrl.ClientSize);
			bool red = false;
			// the whole bitmap is scanned because the test fixes only that some red is drawn, not
			// where.
			for (int x = 0; x < 200; x++)
			{
				for (int y = 0; y < 40; y++)
				{
					red |= bmp.GetPixel(x, y).ToArgb() == Color.Red.ToArgb();
				}
			}
			Assert.True(red);
		}

		[Fact]
		public void DesignerRunsTheHostsDefaultAction()
		{
			DesignSurface surface = new DesignSurface(typeof(Form));
			IDesignerHost host = (IDesignerHost)surface.GetService(typeof(IDesignerHost));
			// creating the control through the host attaches its designer, which GetDesigner then
			// returns.
			UnknownCtrl ctrl = (UnknownCtrl)host.CreateComponent(typeof(UnknownCtrl));
			UnknownCtrlDesigner designer = (UnknownCtrlDesigner)host.GetDesigner(ctrl);
			object sender = null;
			designer.DefaultAction = delegate(object s, EventArgs e) { sender = s; };
			// the designer must call the assigned handler with the control itself as sender.
			designer.DoDefaultAction();
			Assert.Same(ctrl, sender);
		}
	}
}
