namespace GarriVel.AlienLights
{
    /// <summary>
    /// A run of frames of one colour in a zone: the colour starts at a frame and lasts Duration
    /// frames. It is the form in which frames are stored in the theme's Command table.
    /// </summary>
    public class Command
    {
        private int frameId;
        private int zoneId;
        private int color;
        private int duration;

        public int Color
        {
            get { return color; }
        }

        public int Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public Command(int _frameId, int _zoneId, int _color, int _duration)
        {
            frameId = _frameId;
            zoneId = _zoneId;
            color = _color;
            duration = _duration;
        }

        /// <summary>
        /// Adds the command as a row of the theme's Command table.
        /// </summary>
        public void CopyToDataset(Data.ThemeDataset themeDataset)
        {
            Data.ThemeDataset.CommandRow row = (Data.ThemeDataset.CommandRow)themeDataset.Command.NewRow();
            row.Frame_Id = frameId;
            row.Zone_Id = zoneId;
            row.Color = color;
            row.Duration = duration;
            themeDataset.Command.Rows.Add(row);
        }
    }
}
