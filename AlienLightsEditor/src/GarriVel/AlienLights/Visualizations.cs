using System.Collections;

namespace GarriVel.AlienLights
{
	/// <summary>
	/// The visualizations of a theme, looked up by name. Adding or removing one marks the theme as
	/// modified.
	/// </summary>
	public class Visualizations : IEnumerable
	{
		/// <summary>
		/// The kinds of visualization; the names of the system ones are their names in the theme
		/// and in the tree of the Advanced mode.
		/// </summary>
		public enum VisualizationType
		{
			Default = 0,
			New_Email = 1,
			StandBy = 2,
			Application = 3
		}

		private ArrayList visualizationList = new ArrayList();

		/// <summary>
		/// The visualization with the name, or null.
		/// </summary>
		public Visualization this[string name]
		{
			get
			{
				foreach (Visualization visualization in visualizationList)
					if (visualization.Name == name)
						return visualization;
				return null;
			}
		}

		public int Count
		{
			get { return visualizationList.Count; }
		}

		public void Add(Visualization visualization)
		{
			visualizationList.Add(visualization);
			ThemeManager.GetInstance().IsModified = true;
		}

		public void Remove(Visualization visualization)
		{
			if (visualization == null)
				return;
			visualizationList.Remove(visualization);
			ThemeManager.GetInstance().IsModified = true;
		}

		/// <summary>
		/// The names of the application visualizations, in the order they were added.
		/// </summary>
		public ArrayList ApplicationNames()
		{
			ArrayList names = new ArrayList();
			foreach (Visualization visualization in visualizationList)
				if (visualization.Type == (int)VisualizationType.Application)
					names.Add(visualization.Name);
			return names;
		}

		public IEnumerator GetEnumerator()
		{
			return visualizationList.GetEnumerator();
		}
	}
}
