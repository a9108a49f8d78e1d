/*
 * A minimal owner-drawn label. OnPaint lets the base control paint, then draws Text centred in
 * bold 8-point Arial Narrow using the border colour, and outlines the control in that colour when
 * Border is set. Setting Text repaints at once.
 */
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace WELDEREN
{
	/// <summary>
	/// Beschreibung für fxTextBox.
	/// </summary>
	public class fxTextBox : Control
	{
		#region Eigenschaften

		private bool _border;
		private Color _bordercolor;
		private int _borderwidth;

		#endregion

		#region Konstruktor

		public fxTextBox()
		{
			_border=false;
			_bordercolor=Color.White;
			_borderwidth=1;
		}

		#endregion

		#region Eigenschaften

		//Border
		public bool Border{
			set{_border=value;}
			get{return _border;}
		}

		//Color
		public Color BorderColor{
			set{_bordercolor=value;}
			get{return _bordercolor;}
		}

		public override string Text
		{
			set
			{
				base.Text=value;
				// Refresh repaints synchronously, so the new text appears without waiting for the
				// message loop.
				this.Refresh();
			}
			get
			{
				return base.Text;
			}
		}

		#endregion

		#region Funktionen

		//OnPaint
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics gx=e.Graphics;
			
			Pen MyPen=new Pen(_bordercolor);

			// The text is drawn with the border colour, not with ForeColor.
			SolidBrush MyBrush=new SolidBrush(_bordercolor);

			base.OnPaint (e);
			
			float x,y;

			// Centres the measured text: a 100-wide control and 40-wide text give x = 30.
			x = (float)(ClientRectangle.X+(ClientRectangle.Width-gx.MeasureString(this.Text,new Font("Arial Narrow",8,FontStyle.Bold)).Width)/2);
			y = (float)(ClientRectangle.Y+(ClientRectangle.Height-gx.MeasureString(this.Text,new Font("Arial Narrow",8,FontStyle.Bold)).Height)/2);

			gx.DrawString(this.Text,new Font("Arial Narrow",8,FontStyle.Bold),MyBrush,x,y);

			// With a border width of 1 the outline spans 0..Width-1 and 0..Height-1, so its last
			// pixels stay inside the client area.
			if(_border==true) gx.DrawRectangle(MyPen,0,0,ClientRectangle.Width-_borderwidth*2+1,ClientRectangle.Height-_borderwidth*2+1);	
			
		}

		//OnPaintBackground
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground (e);
		}

		#endregion
	}
}
