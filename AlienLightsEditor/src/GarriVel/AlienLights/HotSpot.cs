using System.Drawing;
using System.Windows.Forms;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// A caption on the LED map that can be clicked. It is anchored at a point of the map: the
	/// alignment tells whether the point is the left edge, the centre or the right edge of the
	/// caption. It is drawn in the active colour while it belongs to the active zone.
	/// </summary>
	public class HotSpot
	{
		/// <summary>
		/// What a click on the hot spot selects: a LED (Advanced mode) or a zone (Basic mode).
		/// </summary>
		public enum HotSpotType
		{
			Led,
			Zone
		}

		/// <summary>
		/// Smallest clickable area, so that a hot spot without a caption can still be clicked.
		/// </summary>
		protected static readonly Size MinimumSize = new Size(24, 16);

		protected Point _Location;
		protected string _Caption;
		protected string _Key;
		protected HotSpotAlignment _Alignment;
		protected Font _Font;
		protected Color _ActiveColor;
		protected Color _InactiveColor;
		protected bool _Active = false;

		public HotSpot(Point location, string caption, string key, HotSpotAlignment alignment, Font font, Color activeColor, Color inactiveColor)
		{
			_Location = location;
			_Caption = caption;
			_Key = key;
			_Alignment = alignment;
			_Font = font;
			_ActiveColor = activeColor;
			_InactiveColor = inactiveColor;
		}

		/// <summary>
		/// The caption: the name of the zone the hot spot stands for.
		/// </summary>
		public string Caption
		{
			get { return _Caption; }
			set { _Caption = value; }
		}

		public string Key
		{
			get { return _Key; }
		}

		public bool Active
		{
			get { return _Active; }
			set { _Active = value; }
		}

		/// <summary>
		/// The area covered by the caption, placed by the alignment; never smaller than MinimumSize.
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				Size size = TextRenderer.MeasureText(_Caption, _Font);
				size = new Size(System.Math.Max(size.Width, MinimumSize.Width), System.Math.Max(size.Height, MinimumSize.Height));
				int x = _Location.X;
				if (_Alignment == HotSpotAlignment.Center)
					x -= size.Width / 2;
				else if (_Alignment == HotSpotAlignment.Right)
					x -= size.Width;
				return new Rectangle(new Point(x, _Location.Y), size);
			}
		}

		public bool Contains(Point point)
		{
			return Bounds.Contains(point);
		}

		public void Draw(Graphics g)
		{
			Rectangle bounds = Bounds;
			StringFormat format = new StringFormat();
			format.LineAlignment = StringAlignment.Center;
			if (_Alignment == HotSpotAlignment.Center)
				format.Alignment = StringAlignment.Center;
			else if (_Alignment == HotSpotAlignment.Right)
				format.Alignment = StringAlignment.Far;
			using (Brush brush = new SolidBrush(_Active ? _ActiveColor : _InactiveColor))
				g.DrawString(_Caption, _Font, brush, bounds, format);
		}
	}
}
