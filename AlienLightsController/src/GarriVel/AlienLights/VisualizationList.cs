using System.Collections;

namespace GarriVel.AlienLights
{
    /// <summary>
    /// The active visualizations, in the order they were enabled; later ones override earlier ones
    /// on the LEDs they share.
    /// </summary>
    public class VisualizationList : ArrayList
    {
        /// <summary>
        /// Removes the first item with the same type and application name. Every event looks its
        /// visualization up again, so the item to remove is another object than the one listed.
        /// </summary>
        public override void Remove(object obj)
        {
            VisualizationItem visualization = obj as VisualizationItem;
            if (visualization == null)
                return;

            for (int i = 0; i < Count; i++)
            {
                VisualizationItem visItem = (VisualizationItem)this[i];
                if (visItem.ApplicationName == visualization.ApplicationName && visItem.Type == visualization.Type)
                {
                    RemoveAt(i);
                    return;
                }
            }
        }
    }
}
