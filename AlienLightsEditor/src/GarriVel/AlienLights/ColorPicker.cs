using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// Continuous colour picker: a hue (across) and saturation (down) field, a brightness bar below
	/// it and a sample of the chosen colour. A click or drag in the field or on the bar chooses a
	/// colour and raises ApplySelectedColor; setting SelectedColor raises nothing.
	/// </summary>
	public class ColorPicker : UserControl
	{
		#region Constants
		private const int MARGIN = 10;
		private const int FIELD_SIZE = 155;
		private const int BAR_HEIGHT = 16;
		private const int SAMPLE_HEIGHT = 40;
		#endregion

		#region Events
		public delegate void ApplySelectedColorHandler(object sender, SelectedColorEventArgs e);

		[Category("Behavior"), Description("Event fired when the user select a color.")]
		public event ApplySelectedColorHandler ApplySelectedColor;
		#endregion

		#region Members
		private Color _SelectedColor = Color.White;
		private ColorHandler.HSV _HSV = new ColorHandler.HSV(0, 0, 255);
		private Bitmap _Field = null;
		private Rectangle _FieldRect = new Rectangle(MARGIN, MARGIN, FIELD_SIZE, FIELD_SIZE);
		private Rectangle _BarRect = new Rectangle(MARGIN, 2 * MARGIN + FIELD_SIZE, FIELD_SIZE, BAR_HEIGHT);
		private Rectangle _SampleRect = new Rectangle(MARGIN, 3 * MARGIN + FIELD_SIZE + BAR_HEIGHT, FIELD_SIZE, SAMPLE_HEIGHT);
		/// <summary>
		/// The area the mouse went down on (field or bar), followed while the button is held.
		/// </summary>
		private Rectangle _Dragging = Rectangle.Empty;
		#endregion

		public ColorPicker()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
			Size = new Size(175, 264);
		}

		#region Properties
		/// <summary>
		/// The chosen colour. Setting it moves the markers and raises no event.
		/// </summary>
		public Color SelectedColor
		{
			get { return _SelectedColor; }
			set
			{
				_SelectedColor = value;
				_HSV = ColorHandler.RGBtoHSV(new ColorHandler.RGB(value.R, value.G, value.B));
				Invalidate();
			}
		}
		#endregion

		#region Painting
		/// <summary>
		/// The hue and saturation field at full brightness, drawn once.
		/// </summary>
		private Bitmap Field
		{
			get
			{
				if (_Field == null)
				{
					_Field = new Bitmap(FIELD_SIZE, FIELD_SIZE);
					for (int x = 0; x < FIELD_SIZE; x++)
						for (int y = 0; y < FIELD_SIZE; y++)
							_Field.SetPixel(x, y, ColorHandler.HSVtoRGB(new ColorHandler.HSV(HueAt(x), SaturationAt(y), 255)).ToColor());
				}
				return _Field;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.DrawImage(Field, _FieldRect);
			g.DrawRectangle(Pens.Gray, _FieldRect);

			Color full = ColorHandler.HSVtoRGB(new ColorHandler.HSV(_HSV.Hue, _HSV.Saturation, 255)).ToColor();
			using (LinearGradientBrush brush = new LinearGradientBrush(_BarRect, Color.Black, full, LinearGradientMode.Horizontal))
				g.FillRectangle(brush, _BarRect);
			g.DrawRectangle(Pens.Gray, _BarRect);

			using (Brush brush = new SolidBrush(_SelectedColor))
				g.FillRectangle(brush, _SampleRect);
			g.DrawRectangle(Pens.Gray, _SampleRect);

			// Markers: a ring on the field, a bar on the brightness scale.
			int x = _FieldRect.X + _HSV.Hue * (FIELD_SIZE - 1) / 255;
			int y = _FieldRect.Y + (255 - _HSV.Saturation) * (FIELD_SIZE - 1) / 255;
			g.DrawEllipse(Pens.Black, x - 4, y - 4, 8, 8);
			g.DrawEllipse(Pens.White, x - 3, y - 3, 6, 6);
			x = _BarRect.X + _HSV.Value * (FIELD_SIZE - 1) / 255;
			g.FillRectangle(Brushes.White, x - 1, _BarRect.Y - 3, 3, BAR_HEIGHT + 6);
			g.DrawRectangle(Pens.Black, x - 2, _BarRect.Y - 4, 4, BAR_HEIGHT + 7);
		}
		#endregion

		#region Mouse
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
				return;
			if (_FieldRect.Contains(e.Location))
				_Dragging = _FieldRect;
			else if (_BarRect.Contains(e.Location))
				_Dragging = _BarRect;
			else
				return;
			PickAt(e.Location);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_Dragging != Rectangle.Empty && e.Button == MouseButtons.Left)
				PickAt(e.Location);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			_Dragging = Rectangle.Empty;
		}
		#endregion

		#region Private methods
		private static int HueAt(int x)
		{
			return x * 255 / (FIELD_SIZE - 1);
		}

		private static int SaturationAt(int y)
		{
			return 255 - y * 255 / (FIELD_SIZE - 1);
		}

		/// <summary>
		/// Chooses the colour under the point of the area being dragged, clamped to that area.
		/// </summary>
		private void PickAt(Point point)
		{
			int x = Math.Max(0, Math.Min(FIELD_SIZE - 1, point.X - _Dragging.X));
			if (_Dragging == _FieldRect)
			{
				int y = Math.Max(0, Math.Min(FIELD_SIZE - 1, point.Y - _Dragging.Y));
				_HSV.Hue = HueAt(x);
				_HSV.Saturation = SaturationAt(y);
			}
			else
				_HSV.Value = x * 255 / (FIELD_SIZE - 1);

			ColorHandler.RGB rgb = ColorHandler.HSVtoRGB(_HSV);
			_SelectedColor = rgb.ToColor();
			Invalidate();

			if (ApplySelectedColor != null)
				ApplySelectedColor(this, new SelectedColorEventArgs(rgb, _HSV));
		}
		#endregion
	}
}
