/*
 * A transparent, double-buffered panel that holds one color, fixed at construction, which the
 * palette reads back through ColorAssociated when the panel is clicked or searched.
 */
using System.Drawing;
using System.Windows.Forms;


namespace GarriVel.AlienLights
{
	/// <summary>
	/// Summary description for ColPanel.
	/// </summary>
	public class ColorPanel : System.Windows.Forms.Panel
	{
		#region properties
		public Color ColorAssociated
		{
			get { return _ColorAssociated; }
		}
		#endregion

		#region Members
		/// <summary>
		/// Stays Color.Empty when the panel is built with the parameterless constructor.
		/// </summary>
		private Color _ColorAssociated = Color.Empty;		
		#endregion

		#region Constructors
		public ColorPanel()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);//to avoid flickering
			this.BackColor = Color.Transparent;
		}

		public ColorPanel(Point location, int width, int height, Color colorAssociated):this()
		{
			Location			= location;
			Width				= width;
			Height				= height;
			
			_ColorAssociated	= colorAssociated;
		}
		#endregion
	}
}
