/*
 * Provides a text box with its own caption label, a label class with a custom designer, and the
 * enums used by the caption and bevel controls. The caption is a separate Label added to the text
 * box's parent. Every change of parent, location, size or caption property calls
 * UpdateLabelPosition to re-place that label beside the box.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Resources;
using System.Drawing;

namespace FenleNia
{
	[Designer("System.Windows.Forms.Design.TextBoxDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public class LabeledEdit : System.Windows.Forms.TextBox
	{
		private System.Windows.Forms.Label label_ = new System.Windows.Forms.Label();
		private LabelPosition labelPosition_ = LabelPosition.Above;
		private string labelText_ = "Label text";
		private int labelSpacing_ = 3;

		public LabeledEdit()
		{
		}

		private void UpdateLabelPosition()
		{
			if (label_ != null)
			{
				label_.Text = this.labelText_;
				// AutoSize is set before Width and Height are read, so the placement math below
				// uses the label's size for the current text.
				label_.AutoSize = true;
				if (this.labelPosition_ == LabelPosition.Right)
				{
					label_.Left = this.Right + this.labelSpacing_;
					// Centers the label vertically with integer division: a box 20 high and a
					// label 13 high give Top + 3.
					label_.Top	= this.Top + (this.Height - label_.Height) / 2;
				}
				else if (this.labelPosition_ == LabelPosition.Left)
				{
					// Puts the label's right edge labelSpacing_ pixels before the box; a 60-wide
					// label with spacing 3 spans Left - 63 to Left - 3.
					label_.Left = this.Left - label_.Width - this.labelSpacing_;
					label_.Top	= this.Top + (this.Height - label_.Height) / 2;
				}
				else if (this.labelPosition_ == LabelPosition.Above)
				{
					label_.Left = this.Left;
					// Above and Below align the left edges and leave labelSpacing_ pixels between
					// label and box.
					label_.Top = this.Top - label_.Height - this.labelSpacing_;
				}
				else if (this.labelPosition_ == LabelPosition.Below)
				{
					label_.Left = this.Left;
					label_.Top = this.Bottom + this.labelSpacing_;
				}
			}
		}

		protected override void OnParentChanged(System.EventArgs e)
		{
			base.OnParentChanged (e);
			// The label is a sibling in the parent's Controls, not a child of the text box, so it
			// can only be added once a parent exists; the position update runs either way.
			if (this.Parent != null)
				this.Parent.Controls.Add(this.label_);	
			this.UpdateLabelPosition();
		}

		protected override void OnLocationChanged(System.EventArgs e)
		{
			base.OnLocationChanged (e);
			this.UpdateLabelPosition();
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged (e);
			this.UpdateLabelPosition();
		}

		[DefaultValue(LabelPosition.Above), Description("Label position"), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		public LabelPosition LabelPosition
		{
			get
			{
				return this.labelPosition_;
			}
			set
			{
				this.labelPosition_ = value;
				this.UpdateLabelPosition();
			}
		}

		[DefaultValue("Label text"), Description("Label text")]
		public string LabelText
		{
			get
			{
				return this.labelText_;
			}
			set
			{
				this.labelText_ = value;
				this.UpdateLabelPosition();
			}
		}

		[DefaultValue(3), Description("Label spacing")]
		public int LabelSpacing
		{
			get
			{
				return this.labelSpacing_;
			}
			set
			{
				this.labelSpacing_ = value;
				this.UpdateLabelPosition();
			}
		}
	}

	// design time handling for unknown controls.
	// just to block the default double-click action which can throw runtime exception.
	public class UnknownCtrlDesigner : System.Windows.Forms.Design.ControlDesigner
	{
		public EventHandler DefaultAction;
		public override void DoDefaultAction()
		{      
			// Calls whatever handler is assigned to DefaultAction, with the control as sender and
			// no event args, instead of the base designer's action.
			this.DefaultAction(this.Control, null);
		}
	}
	
	// use a label as unknown control to display component.
	[Designer(typeof(UnknownCtrlDesigner))]
	public class UnknownCtrl : System.Windows.Forms.Label
	{
		/// <summary>
		/// Both properties only store values; setting them neither repaints nor changes the
		/// displayed Text.
		/// </summary>
		private string originalType;
		private bool isDelphiType;

		public UnknownCtrl()
		{
			this.AutoSize = false;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.TextAlign = ContentAlignment.MiddleCenter;
			this.ForeColor = Color.Red;
			this.BackColor = Color.DarkGray;
			this.isDelphiType = false;
		}

		public string OriginalType
		{
			get
			{
				return originalType;
			}
			set
			{
				originalType = value;
			}
		}

		public bool IsDelphiType
		{
			get
			{
				return isDelphiType;
			}
			set
			{
				isDelphiType = value;
			}
		}
	}

	// LabelPosition controls the position of the optional label. 
	public enum LabelPosition
	{
		Left,
		Right,
		Above,
		Below,
	}

	// Bevel borders.
	public enum BevelShape
	{ 
		bsBox, 
		bsFrame, 
		bsTopLine, 
		bsBottomLine, 
		bsLeftLine, 
		bsRightLine, 
		bsSpacer
	};

	// Appearance.
	public enum BevelStyle 
	{ 
		bsLowered, 
		bsRaised 
	};
}
