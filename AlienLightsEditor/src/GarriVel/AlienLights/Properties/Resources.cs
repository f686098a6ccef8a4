namespace GarriVel.AlienLights.Properties
{
    /// <summary>
    /// Strongly typed access to the pictures of Properties\Resources.resx: menu icons, check boxes,
    /// radio buttons and the grey buttons.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Created on first use and kept for later calls; no lock guards it. The base name must
        /// equal the embedded resources name: the namespace followed by Properties.Resources.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("GarriVel.AlienLights.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Returns null when no resource has this name, and the cast throws InvalidCastException if
        /// the resource is not a Bitmap.
        /// </summary>
        private static System.Drawing.Bitmap GetBitmap(string name)
        {
            return (System.Drawing.Bitmap)ResourceManager.GetObject(name);
        }

        /// <summary>
        /// Each property name is passed as the resource key, so a resource renamed in the .resx
        /// must be renamed here too. Lookups are case-sensitive.
        /// </summary>
        internal static System.Drawing.Bitmap disk_blue { get { return GetBitmap("disk_blue"); } }
        internal static System.Drawing.Bitmap disks { get { return GetBitmap("disks"); } }
        internal static System.Drawing.Bitmap document_plain { get { return GetBitmap("document_plain"); } }
        internal static System.Drawing.Bitmap download { get { return GetBitmap("download"); } }
        internal static System.Drawing.Bitmap exit { get { return GetBitmap("exit"); } }
        internal static System.Drawing.Bitmap folder_closed { get { return GetBitmap("folder_closed"); } }
        internal static System.Drawing.Bitmap folder_out { get { return GetBitmap("folder_out"); } }
        internal static System.Drawing.Bitmap Gray_Button_Down { get { return GetBitmap("Gray_Button_Down"); } }
        internal static System.Drawing.Bitmap Gray_Button_MO { get { return GetBitmap("Gray_Button_MO"); } }
        internal static System.Drawing.Bitmap Gray_Button_Up { get { return GetBitmap("Gray_Button_Up"); } }
        internal static System.Drawing.Bitmap help2 { get { return GetBitmap("help2"); } }
        internal static System.Drawing.Bitmap Radio_Button_Small_Off { get { return GetBitmap("Radio_Button_Small_Off"); } }
        internal static System.Drawing.Bitmap Radio_Button_Small_On { get { return GetBitmap("Radio_Button_Small_On"); } }
        internal static System.Drawing.Bitmap sqrCheckbox_Off { get { return GetBitmap("sqrCheckbox_Off"); } }
        internal static System.Drawing.Bitmap sqrCheckbox_On { get { return GetBitmap("sqrCheckbox_On"); } }
    }
}
