/*
 * Draws a one-pixel 3D-looking border or divider line on a Windows Forms control. Setting the
 * shape or style property stores the value and invalidates the control. OnPaint then draws the
 * chosen shape with pens picked by GetLightPen and GetDarkPen, and the box shape goes through
 * BevelRect.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace FenleNia
{
	/// <summary>
	/// Summary description for Bevel.
	/// </summary>
	public class Bevel : System.Windows.Forms.Control
	{
		private BevelStyle bevelStyle = BevelStyle.bsLowered;
		private BevelShape bevelShape = BevelShape.bsBox;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Bevel()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
		{
			base.OnPaint (pe);
			// Subtracting one puts Right and Bottom on the last visible pixel, because
			// DrawRectangle and DrawLine include their end points; a 100x50 control gives Right 99
			// and Bottom 49.
			Rectangle r = new Rectangle(0, 0, this.Width-1, this.Height-1);
			switch (this.BevelShape)
			{
				case BevelShape.bsBox:
					BevelRect(pe.Graphics, r, GetLightPen(), GetDarkPen());
					break;
				case BevelShape.bsFrame:
					// Draws two outlines one pixel apart: the dark one shifted down-right first,
					// then the light one at the origin over it.
					pe.Graphics.DrawRectangle(GetDarkPen(), new Rectangle(r.Left+1, r.Top+1, r.Width-1, r.Height-1));
					pe.Graphics.DrawRectangle(GetLightPen(), new Rectangle(r.Left, r.Top, r.Width-1, r.Height-1));
					break;
				case BevelShape.bsTopLine:
					pe.Graphics.DrawLine(GetLightPen(), r.Location, new Point(r.Right, r.Top));
					// Each line shape pairs a light line with a dark line one pixel beside it;
					// bottom and right put the dark line on the outermost pixel.
					pe.Graphics.DrawLine(GetDarkPen(), new Point(r.Left, r.Top+1), new Point(r.Right, r.Top+1));
					break;
				case BevelShape.bsBottomLine:
					pe.Graphics.DrawLine(GetLightPen(), new Point(r.Left, r.Bottom-1), new Point(r.Right, r.Bottom-1));
					pe.Graphics.DrawLine(GetDarkPen(), new Point(r.Left, r.Bottom), new Point(r.Right, r.Bottom));
					break;
				case BevelShape.bsLeftLine:
					pe.Graphics.DrawLine(GetLightPen(), new Point(r.Left, r.Top), new Point(r.Left, r.Bottom));
					pe.Graphics.DrawLine(GetDarkPen(), new Point(r.Left+1, r.Top), new Point(r.Left+1, r.Bottom));
					break;
				case BevelShape.bsRightLine:
					pe.Graphics.DrawLine(GetLightPen(), new Point(r.Right-1, r.Top), new Point(r.Right-1, r.Bottom));
					pe.Graphics.DrawLine(GetDarkPen(), new Point(r.Right, r.Top), new Point(r.Right, r.Bottom));
					break;
				case BevelShape.bsSpacer:
					// A spacer paints nothing at run time; the gray outline appears only in the
					// designer, so the control can still be found there.
					if (base.DesignMode)
					{
						pe.Graphics.DrawRectangle(Pens.DarkGray, r);
					}
					break;
			}
		}

		/// <summary>
		/// Light pen traces left then top edges, dark pen traces right then bottom; the two
		/// polylines share the top-right and bottom-left corners.
		/// </summary>
		private void BevelRect(Graphics g, Rectangle r, Pen light, Pen dark)
		{
			g.DrawLines(light, new Point[]{new Point(r.Left, r.Bottom), new Point(r.Left, r.Top), new Point(r.Right, r.Top)});
			g.DrawLines(dark, new Point[]{new Point(r.Right, r.Top), new Point(r.Right, r.Bottom), new Point(r.Left, r.Bottom)});
		}

		private Pen GetLightPen()
		{
			// When lowered, this "light" pen is dark gray and GetDarkPen returns white, so
			// top-left edges look shaded; raised swaps the two colors.
			return (this.BevelStyle == BevelStyle.bsRaised) ? Pens.White : Pens.DarkGray;
		}

		private Pen GetDarkPen()
		{
			return (this.BevelStyle == BevelStyle.bsLowered) ? Pens.White : Pens.DarkGray;
		}

		[DefaultValue(BevelStyle.bsLowered), Description("Bevel Style"), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		public BevelStyle BevelStyle
		{
			get
			{
				return this.bevelStyle;
			}
			set
			{
				this.bevelStyle = value;
				// Invalidate queues a repaint so the new look shows without waiting for another
				// paint trigger.
				this.Invalidate();
			}
		}

		[DefaultValue(BevelShape.bsBox), Description("Bevel Shape"), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		public BevelShape BevelShape
		{
			get
			{
				return this.bevelShape;
			}
			set
			{
				this.bevelShape = value;
				this.Invalidate();
			}
		}
	}
}
