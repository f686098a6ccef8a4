/*
 * Builds a map of drawable hot spots for an LED view from string resources and draws them, along
 * with an arrows image. The constructor stores the theme manager and then loads resources.
 * Resource names carry an "a" prefix in advanced mode and a "b" prefix otherwise. Each hot spot
 * entry is an "X,Y,Alignment" string. In basic mode there is one entry per LED number. In advanced
 * mode the code walks the default zones and reads numbered entries per zone until one is missing.
 * Later calls draw a hot spot by key, mark active hot spots and write zone names onto hot spots
 * keyed by two-digit numbers.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using GarriVel.AlienLights.Data;

namespace GarriVel.AlienLights
{
    public class BaseLedsView_Zone : BaseLedsView
    {
        #region Members

        /// <summary>
        /// Null when the arrows resource is missing, since ResourceManager.GetObject returns null
        /// then; DrawArrows then reports false.
        /// </summary>
        private Bitmap _ArrowImage = null;
        private ThemeManager _ThemeManager = null;
        /// <summary>
        /// Keys are two-digit strings such as "01" and "12".
        /// </summary>
        private HotSpotsMap _hotSpotList = new HotSpotsMap();
        public HotSpotsMap HotSpotList
        {
            get { return _hotSpotList; }
        }


        #endregion

        #region Constructor

        public BaseLedsView_Zone(ResourceManager mngr, ThemeManager themeManager)
            : base(mngr)
        {
            _ThemeManager = themeManager;
            // Runs after _ThemeManager is assigned, because advanced-mode loading reads it.
            LoadResources(mngr);

        }

        private void LoadResources(ResourceManager mngr)
        {
            string imageName = "";
            string mode = "";

            if (ApplicationSettings.Mode == WorkingMode.Advanced) mode = "a"; else mode = "b";


            imageName = mode + "Arrows.png";
            _ArrowImage = (Bitmap)mngr.GetObject(imageName);

            // Empties the map before filling it.
            _hotSpotList.Clear();

            if (ApplicationSettings.Mode != WorkingMode.Advanced)
            {
                for (int ledIndex = 0; ledIndex < BaseLedsView.LedsQty; ledIndex++)
                {
                    // ledIndex 0 gives "01". An LED whose resource is missing is skipped, so
                    // basic-mode keys can have gaps.
                    string hsKey = string.Format("{0:00}", ledIndex + 1);
                    string origStringName = string.Format("{0}HotSpot{1}_Data", mode, hsKey);
                    string origStringValue = mngr.GetString(origStringName);
                    if (origStringValue != null)
                        InsertHotSpot("", hsKey, origStringValue);
                }

            }
            else
            {
                int hsIndex = 0;

                // If either is null, advanced mode ends up with no hot spots.
                if (_ThemeManager != null && _ThemeManager.CurrentVisualization != null)
                    foreach (SystemLeds.ZoneRow z in ThemeManager.GetDefaultZones())
                    {
                        // Zone_Id 3 becomes "03"; it is used only to build the resource name.
                        string key = string.Format("{0:00}", Convert.ToInt32(z.Zone_Id));
                        int ledCount = 0;
                        string currentKey = "";
                        string oriStringName = "";
                        string origStringValue = "";

                        do
                        {
                            // currentKey first holds the per-zone counter for the name, e.g.
                            // "aZone03_HotSpot01Data". When found, it is overwritten with the
                            // running hsIndex, so keys continue across zones. If zone A has two
                            // entries ("01", "02"), zone B's first entry becomes "03". The loop
                            // stops at the first missing number.
                            currentKey = string.Format("{0:00}", ++ledCount);
                            oriStringName = string.Format("{0}Zone{1}_HotSpot{2}Data", mode, key, currentKey);
                            origStringValue = mngr.GetString(oriStringName);
                            if (origStringValue != null)
                            {
                                currentKey = string.Format("{0:00}", ++hsIndex);
                                InsertHotSpot(z.ZoneName, currentKey, origStringValue);
                            }

                        } while (origStringValue != null);
                    }
            }
        }

        private void InsertHotSpot(string caption, string key, string data)
        {
            // Supplies the default bold Arial 10 font, a green active color and a light-gray
            // inactive color.
            InsertHotSpot(caption, key, data, new Font("Arial", 10, FontStyle.Bold), Color.FromArgb(0xCC, 0xFF, 0x42), Color.LightGray);
        }

        private void InsertHotSpot(string caption, string key, string data, Font font, Color activeColor, Color inactiveColor)
        {
            // "120,45,C" yields point (120,45) with Center alignment. Any other number of parts
            // drops the entry without a message.
            string[] values = data.Split(new char[] { ',' });
            if (values.Length != 3)                // All rows should contain 2 commas to separate X,Y and Alignment values
            { 
                return;
            }

            try
            {
                int x = Convert.ToInt32(values[0]);
                int y = Convert.ToInt32(values[1]);

                HotSpotAlignment ha = HotSpotAlignment.Left;
                // Anything other than "C" or "R", in either case, falls back to Left.
                if (values[2].ToUpper() == "C") ha = HotSpotAlignment.Center; else { if (values[2].ToUpper() == "R") ha = HotSpotAlignment.Right; }

                HotSpot hs = null;

                // Advanced mode creates HotSpotLed instances; basic mode creates plain HotSpot.
                if (ApplicationSettings.Mode == WorkingMode.Advanced)
                    hs = new HotSpotLed(new Point(x, y), caption, key, ha, font, activeColor, inactiveColor);
                else
                    hs = new HotSpot(new Point(x, y), caption, key, ha, font, activeColor, inactiveColor);
    
                _hotSpotList.InsertHotSpot(hs);
            }
            catch
            {
                // Reached when a coordinate is not numeric; a message is shown with the key, and
                // the hot spot is not added.
                string msg = LocalizationManager.GetString("LedZoneNameError", "The string resource for LED or Zone '{0}' has an incorrect format.");
                MsgBox.Show(string.Format(msg, key));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true when the hot spot was drawn.
        /// </summary>
        public bool DrawHotSpot(Graphics g, string key)
        {
            bool result = false;
            // An unknown key returns false silently; any other failure shows a message and also
            // returns false.
            try
            {
                _hotSpotList.DrawHotSpot(key, g);
                result = true;
             }
            catch (ItemNotFoundException)
            {
            }
            catch (Exception ex)
            {
                string str = LocalizationManager.GetString("DrawHotspotError", "There was an error drawing the hotspot '{0}'.\r\n{1}");
                MsgBox.Show(string.Format(str, key, ex.Message));
            }
            return result;
        }

        public bool DrawArrows(Graphics g)
        {
            bool OK = (_ArrowImage != null);
            // Draws the image at the origin at its native pixel size.
            if (OK) g.DrawImage(_ArrowImage, new Rectangle(0, 0, _ArrowImage.Width, _ArrowImage.Height), 0, 0, _ArrowImage.Width, _ArrowImage.Height, GraphicsUnit.Pixel);

            return OK;
        }

        public void SetActiveZone(string text)
        {
            _hotSpotList.SetActiveHotSpots(text);
        }

        public void SetZoneToHotSpot(string ledName, string zoneName)
        {
            try
            {
                // "3" becomes "03" to match the map keys. Non-numeric text throws FormatException,
                // which the general catch reports.
                string key = string.Format("{0:00}", Convert.ToInt32(ledName));
                _hotSpotList.SetHotSpotText(key, zoneName);
            }
            catch (ItemNotFoundException)
            {
            }
            catch (Exception ex)
            {
                string str = LocalizationManager.GetString("AccessLedError", "There was an error accessing the LED '{0}'.\r\n{1}");
                MsgBox.Show(string.Format(str, ledName, ex.Message));
            }
        }

        /// <summary>
        /// Keys run "01" up to Count in advanced mode, and up to LedsQty with gaps where basic-mode
        /// resources were skipped.
        /// </summary>
        public void ClearAssosiatedZones()
        {
            // Runs up to the larger of Count and LedsQty, so gap keys are covered too. A key
            // absent from the map is ignored, because SetZoneToHotSpot swallows
            // ItemNotFoundException.
            for (int i = 1; i <= Math.Max(_hotSpotList.Count, BaseLedsView.LedsQty); i++) SetZoneToHotSpot(i.ToString(), "");
        }
        #endregion
    }
}
