/*
 * A WinForms user control that shows a device image in a picture box, paints each LED with the
 * color its zone has in the theme's current visualization, and turns mouse movement and clicks
 * over hot spots into MouseOverLed and HotSpotClick events. InitData must come first, then
 * RefreshData(), which loads a per-model resource manager from a resource assembly in the startup
 * folder and builds the _BaseLedsViewZone that the drawing and hot spot methods read. Each Draw
 * rebuilds the whole bitmap from the base image and swaps it into the picture box, disposing the
 * image it replaces. PlayPreview steps through each zone's action list on the calling thread,
 * drawing a frame every 500 ms through DrawPreview and the private Draw overload until DrawPreview
 * finds no zones left.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Threading;
using System.Reflection;
using System.Resources;
using System.IO;

namespace GarriVel.AlienLights
{
    /// <summary>
    /// Behaviour depends on ApplicationSettings.Mode: Advanced works with one hot spot per LED,
    /// Basic with one hot spot per zone.
    /// </summary>
    public class ZoneLedMapControl : System.Windows.Forms.UserControl
    {
        #region Windows Form Designer generated code

        private System.Windows.Forms.PictureBox pictureBoxZoneLedsMap;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region variables

        /// <summary>
        /// Set only by InitData. Whether it is Empty picks the resource model name, and its current
        /// visualization supplies each LED's zone and color.
        /// </summary>
        private ThemeManager _ThemeManager;
        /// <summary>
        /// Built by RefreshData() and null until that succeeds; RefreshData(string) and
        /// ActivateZone return early while it is null.
        /// </summary>
        private BaseLedsView_Zone _BaseLedsViewZone;
        /// <summary>
        /// Hot spot found under the mouse by the latest MouseMove, or null. ProcessMouseDown reads
        /// it, so a click reports whatever the last move found.
        /// </summary>
        private HotSpot _CurrentHotSpot = null;
        /// <summary>
        /// Zones still playing in the preview, each with its current action and index. Rebuilt by
        /// every PlayPreview and emptied by DrawPreview.
        /// </summary>
        private CurrentActionZoneList _CurrentActionZoneList = null;
        /// <summary>
        /// Starts unsignaled. Reset before each preview and Set by DrawPreview once no zones are
        /// left, which ends the wait loop in PlayPreview.
        /// </summary>
        private AutoResetEvent _WaitForPreviewEnd = new AutoResetEvent(false);

        #endregion

        #region Construtor and Destructor

        public ZoneLedMapControl()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
            // Positions the picture box for the designer size before any resize event has fired.
            CenterPicture();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Child components are released only on an explicit Dispose, not on the finalizer
            // path.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBoxZoneLedsMap = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // pictureBoxZoneLedsMap
            // 
            this.pictureBoxZoneLedsMap.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(43)), ((System.Byte)(43)), ((System.Byte)(43)));
            this.pictureBoxZoneLedsMap.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxZoneLedsMap.Name = "pictureBoxZoneLedsMap";
            this.pictureBoxZoneLedsMap.Size = new System.Drawing.Size(918, 356);
            this.pictureBoxZoneLedsMap.TabIndex = 6;
            this.pictureBoxZoneLedsMap.TabStop = false;
            this.pictureBoxZoneLedsMap.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxZoneLedsMap_MouseMove);
            this.pictureBoxZoneLedsMap.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxZoneLedsMap_MouseDown);
            // 
            // ZoneLedMapControl
            // 
            this.Controls.Add(this.pictureBoxZoneLedsMap);
            this.Name = "ZoneLedMapControl";
            this.Size = new System.Drawing.Size(918, 356);
            this.Resize += new System.EventHandler(this.ZoneLedMapControl_Resize);
            this.ResumeLayout(false);

        }
        #endregion

        #region public events

        /// <summary>
        /// The args carry the caption of the hot spot under the mouse, or an empty string when the
        /// mouse is over no hot spot.
        /// </summary>
        public delegate void MouseOverLedEventHandler(object sender, MouseOverHotSpotEventArgs e);

        /// <summary>
        /// Event fired when the mouse is over a led.
        /// </summary>
        [
        System.ComponentModel.Category("Mouse"),
        System.ComponentModel.Description("Event fired when the mouse is over a led.")
        ]
        public event MouseOverLedEventHandler MouseOverLed;

        /// <summary>
        /// The args carry the hot spot type (Led or Zone) and its name.
        /// </summary>
        public delegate void HotSpotClickHandler(HotSpotClickEventArgs args);

        /// <summary>
        /// Event fired when click on a led.
        /// </summary>
        [
        System.ComponentModel.Category("Mouse"),
        System.ComponentModel.Description("Event fired when click on a led.")
        ]
        public event HotSpotClickHandler HotSpotClick;

        #endregion

        #region Overrided/private methods

        /// <summary>
        /// Raises HotSpotClick for the hot spot under the mouse, if any. Advanced mode relies on
        /// every hot spot being a HotSpotLed for the cast below.
        /// </summary>
        private void ProcessMouseDown()
        {
            if(_CurrentHotSpot!=null)
            {
                if(ApplicationSettings.Mode == WorkingMode.Advanced)
                {
                    // In Advanced mode the hot spot list holds LED hot spots, and the click
                    // reports LedName. Basic mode reports Caption as a zone.
                    HotSpotLed hotSpot = (HotSpotLed)_CurrentHotSpot;
                    if(this.HotSpotClick!=null)
                    {
                        HotSpotClickEventArgs e = new HotSpotClickEventArgs(HotSpot.HotSpotType.Led, hotSpot.LedName);
                        this.HotSpotClick(e);
                    }
                }
                else
                {
                    if (this.HotSpotClick != null)
                    {
                        HotSpotClickEventArgs e = new HotSpotClickEventArgs(HotSpot.HotSpotType.Zone, _CurrentHotSpot.Caption);
                        this.HotSpotClick(e);
                    }
                }
            }
            // Redraws after every click, whether or not a hot spot was hit.
            Draw();
        }

        /// <summary>
        /// Before RefreshData() has built the view this returns quietly. Otherwise it sets the
        /// cursor and raises MouseOverLed on every move, even when the hot spot is unchanged.
        /// </summary>
        private void ProcessMouseMove(int x, int y)
        {
            if(_BaseLedsViewZone==null || _BaseLedsViewZone.HotSpotList==null)
                return;

            // The coordinates are relative to the picture box, because the handler is attached to
            // it rather than to the control.
            _CurrentHotSpot = _BaseLedsViewZone.HotSpotList.GetHotSpot(new Point(x, y));

            if(_CurrentHotSpot!=null)
            {
                this.Cursor = System.Windows.Forms.Cursors.Hand;
                this.OnMouseOverLed(_CurrentHotSpot.Caption);
            }
            else
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
                this.OnMouseOverLed("");
            }
        }

        /// <summary>
        /// Centers the picture box in the control and clamps negative offsets to zero. For a
        /// 1000x400 control and the 918x356 picture, x = 41 and y = 22; a control narrower than 918
        /// pins the picture to the left edge.
        /// </summary>
        private void CenterPicture()
        {
            int x = (this.Width - pictureBoxZoneLedsMap.Width) / 2;
            int y = (this.Height - pictureBoxZoneLedsMap.Height) / 2;

            pictureBoxZoneLedsMap.Location = new Point((x<0?0:x), (y<0?0:y));
        }

        /// <summary>
        /// GetCursor and SetCursor are used by PlayPreview to show the wait cursor while its loop
        /// holds the thread, and then to put back the cursor it saved.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "SetCursor")]
        private static extern IntPtr SetCursor(IntPtr hCursor);
        [System.Runtime.InteropServices.DllImportAttribute("user32.dll", EntryPoint = "GetCursor")]
        private static extern IntPtr GetCursor();

        #endregion

        #region public methods

        /// <summary>
        /// Must be called before RefreshData(), which dereferences _ThemeManager.
        /// </summary>
        public void InitData(ThemeManager themeManager)
        {
            _ThemeManager = themeManager;
        }

        public void RefreshData()
        {
            // The resource assembly must sit next to the executable. If it is missing, a message
            // is shown and the application is told to exit.
            string fileName = Application.StartupPath + @"\CyberelAlienFXResources.dll";
            if(!File.Exists(fileName))
            {
                string message = LocalizationManager.GetString("MissingFilesError", "There are important files missing in the application."
                    + "\r\n Please reinstall the Cyberel AlienFX software. The application will now close.");
                MsgBox.Show(message);
                Application.Exit();
            }
            else
            {
                try
                {
                    Assembly asm = Assembly.LoadFrom(fileName);
                    string resourceName = "";
                    // The base name is the assembly prefix plus a model: ApplicationSettings.Model
                    // when the theme manager is Empty, otherwise the theme's own model. A model M
                    // gives CyberelAlienFXResources.M.
                    if (_ThemeManager.Empty == true)                                                  
                        resourceName = "CyberelAlienFXResources." + ApplicationSettings.Model;
                    else
                        resourceName = "CyberelAlienFXResources." + _ThemeManager.ThemeModel;
                    ResourceManager resourceManager = new ResourceManager(resourceName, asm);
                    _BaseLedsViewZone = new BaseLedsView_Zone(resourceManager, _ThemeManager);
                    // Starts with no zone active.
                    _BaseLedsViewZone.SetActiveZone("");
                }
                catch
                {
                    // Any failure while loading leaves _BaseLedsViewZone as it was, which is null
                    // on the first call.
                    string message = LocalizationManager.GetString("LoadResourcesError", "There was an error loading resources for model '{0}'.");
                    MsgBox.Show(String.Format(message, _ThemeManager.ThemeModel));
                }

                // Draw runs even when loading failed.
                Draw();
            }
        }

        /// <summary>
        /// Reassigns the hot spots' zones from the current visualization, then activates the given
        /// zone. Does nothing until both InitData and RefreshData() have succeeded.
        /// </summary>
        public void RefreshData(string activeZone)
        {
            if(_ThemeManager==null || _BaseLedsViewZone==null)
                return;

            this.InitializeHotSpotsZone();
            ActivateZone(activeZone);
        }

        /// <summary>
        /// Only changes the highlighted zone and redraws; the hot spot zones are left as they are.
        /// </summary>
        public void ActivateZone(string activeZone)
        {
            if(_ThemeManager==null || _BaseLedsViewZone==null)
                return;

            _BaseLedsViewZone.SetActiveZone(activeZone);
            Draw();
        }

        public void Clear()
        {
            // No null guard here, so RefreshData() must have built the view first.
            _BaseLedsViewZone.SetActiveZone("");
            _BaseLedsViewZone.ClearAssosiatedZones();
            Draw();
        }

        private void SetZoneColor(Color color, string Name)
        {
            // Stores the color as an ARGB integer under the zone name in the current
            // visualization, then redraws from it.
            _ThemeManager.AddColorToZoneInCurrentVisualization(Name, color.ToArgb());
            Draw();
        }

        //Draw zones on device based on zones
        public void Draw()
        {
            // Draws nothing when there are no LEDs or no theme manager yet.
            if (BaseLedsView.LedsQty == 0)
                return;
            if (_ThemeManager == null)
                return;
            try
            {
                // Draws on a copy so BaseImage itself stays untouched between redraws.
                Bitmap bitmap = new Bitmap(_BaseLedsViewZone.BaseImage);
                Graphics graphics = Graphics.FromImage(bitmap);

                _BaseLedsViewZone.DrawBaseImage(graphics);

                for (int i = 0; i < BaseLedsView.LedsQty; i++)
                {
                    // LED numbers are 1-based and two digits: i = 0 gives "01", i = 9 gives "10".
                    string ledNumber = String.Format("{0:00}", i + 1);
                    string zoneName = "";
                    System.Drawing.Color color = Color.Empty;
                    System.Drawing.Color toColor = Color.Empty;
                    // The color comes from action 0 of the LED's zone, which is the static view
                    // shown outside a preview.
                    _ThemeManager.GetLedInfoForActionFromCurrentVisualization(ledNumber, out zoneName, 0, out color, out toColor);

                    _BaseLedsViewZone.DrawLedsImageWMaskApplied(graphics, ledNumber, color);

                    // In Advanced mode each LED's hot spot is drawn right after that LED, so it
                    // sits on top of the LED's color.
                    if (ApplicationSettings.Mode == WorkingMode.Advanced)
                        _BaseLedsViewZone.DrawHotSpot(graphics, ledNumber);
                }

                // In Basic mode the hot spots are numbered separately from the LEDs, up to
                // LedsQty with a gap where a hot spot is missing, so they get their own loop.
                if (ApplicationSettings.Mode == WorkingMode.Basic)
                {
                    for (int i = 0; i < BaseLedsView.LedsQty; i++)
                    {
                        string ledNumber = String.Format("{0:00}", i + 1);
                        _BaseLedsViewZone.DrawHotSpot(graphics, ledNumber);
                    }
                }

                // Arrows are drawn last, over the LEDs and hot spots.
                _BaseLedsViewZone.DrawArrows(graphics);
                graphics.Dispose();
                // The old image is disposed only after the new one is assigned, so the picture box
                // never holds a disposed image.
                Image previousImage = pictureBoxZoneLedsMap.Image;
                pictureBoxZoneLedsMap.Image = bitmap;
                if (previousImage != null)
                    previousImage.Dispose();
            }
            catch (Exception ex)
            {
                // On an error the picture box keeps its previous image and the exception text is
                // shown.
                string message = LocalizationManager.GetString("PaintZoneLedMapError", "There was an error painting the Zone LED Map.");
                MsgBox.Show(message + Environment.NewLine + ex.Message);
            }
        }
        
        /// <summary>
        /// Draws one preview frame. Colors are taken by zone name from zoneColorList instead of
        /// from the visualization, and an empty list returns without drawing, which leaves the
        /// previous frame on screen.
        /// </summary>
        private void Draw(ZoneColorList zoneColorList)
        {
            if (BaseLedsView.LedsQty == 0)
                return;
            if (zoneColorList.Count == 0)
                return;
            if (_ThemeManager == null || _ThemeManager.CurrentVisualization == null)
                return;

            try
            {
                Bitmap bitmap = new Bitmap(_BaseLedsViewZone.BaseImage);
                Graphics graphics = Graphics.FromImage(bitmap);

                _BaseLedsViewZone.DrawBaseImage(graphics);

                for (int i = 0; i < BaseLedsView.LedsQty; i++)
                {
                    string ledNumber = String.Format("{0:00}", i + 1);
                    string zoneName = "";
                    System.Drawing.Color color = Color.Empty;
                    _ThemeManager.CurrentVisualization.GetLedZoneInformation(ledNumber, out zoneName);

                    // An LED whose zone has no entry in this frame is drawn Transparent. For
                    // example, a zone whose action list is finished drops out of the list, and its
                    // LEDs go clear.
                    int index = zoneColorList.IndexOf(zoneName);

                    if (index == -1)
                        color = Color.Transparent;
                    else
                        color = zoneColorList[zoneName].ColorToApply;

                    _BaseLedsViewZone.DrawLedsImageWMaskApplied(graphics, ledNumber, color);

                    if (ApplicationSettings.Mode == WorkingMode.Advanced)
                        _BaseLedsViewZone.DrawHotSpot(graphics, ledNumber);
                }

                // Basic mode draws the zone hot spots after all LEDs, as Draw() does.
                if (ApplicationSettings.Mode == WorkingMode.Basic)
                {
                    for (int i = 0; i < BaseLedsView.LedsQty; i++)
                    {
                        string ledNumber = String.Format("{0:00}", i + 1);
                        _BaseLedsViewZone.DrawHotSpot(graphics, ledNumber);
                    }
                }

                _BaseLedsViewZone.DrawArrows(graphics);
                graphics.Dispose();
                Image previousImage = pictureBoxZoneLedsMap.Image;
                pictureBoxZoneLedsMap.Image = bitmap;
                if (previousImage != null)
                    previousImage.Dispose();
            }
            catch (Exception ex)
            {
                string message = LocalizationManager.GetString("PaintZoneLedMapError", "There was an error painting the Zone LED Map.");
                MsgBox.Show(message + Environment.NewLine + ex.Message);
            }
        }

        #endregion

        #region protected ZoneLedMapControl methods

        /// <summary>
        /// Event MouseOverLed.
        /// </summary>
        protected void OnMouseOverLed(string zoneName)
        {
            // Invokes the delegates
            if (this.MouseOverLed != null)
            {
                // The args are created only when there is at least one subscriber.
                MouseOverHotSpotEventArgs e = new MouseOverHotSpotEventArgs(zoneName);
                MouseOverLed(this, e);
            }
        }

        #endregion

        #region ImageLedMapControl events

        private void pictureBoxZoneLedsMap_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Any mouse button counts as a click.
            ProcessMouseDown();
        }

        private void pictureBoxZoneLedsMap_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Passes the picture box coordinates straight to hot spot lookup.
            ProcessMouseMove(e.X, e.Y);
        }

        private void ZoneLedMapControl_Resize(object sender, System.EventArgs e)
        {
            // Keeps the fixed-size picture centered as the control resizes.
            CenterPicture();
        }
        #endregion

        /// <summary>
        /// Mode = Advanced : assigns to each led hotspot the zone of its led
        /// Mode = Basic : assigns to each zone hotspot the zone at its position
        /// </summary>
        public void InitializeHotSpotsZone()
        {
            // Without a current visualization there are no zones to assign, so it returns.
            if (_ThemeManager == null || _ThemeManager.CurrentVisualization == null)
                return;

            try
            {
                // Advanced keys the hot spots by two-digit LED number ("01"). Basic keys them by
                // zone.Position + 1 without padding, so position 4 gives "5".
                if (ApplicationSettings.Mode == WorkingMode.Advanced)
                {
                    for (Int32 i = 0; i < BaseLedsView.LedsQty; i++)
                    {
                        string ledNumber = String.Format("{0:00}", i + 1);
                        string zoneName = "";
                        _ThemeManager.CurrentVisualization.GetLedZoneInformation(ledNumber, out zoneName);
                        _BaseLedsViewZone.SetZoneToHotSpot(ledNumber, zoneName);
                    }
                }
                else
                    foreach (Zone zone in _ThemeManager.CurrentVisualization.ZoneList)
                        _BaseLedsViewZone.SetZoneToHotSpot((zone.Position + 1).ToString(), zone.Name);
            }
            catch (Exception ex)
            {
                // An error is reported and the hot spots already assigned keep their zones.
                string message = LocalizationManager.GetString("ZoneLedMapError", "There was an error with the Zone LED Map.");
                MsgBox.Show(message + Environment.NewLine + ex.Message);
            }
        }

        //Zone - Advanced
        public void ActiveZoneChanged(string zoneName)
        {
            // Rebuilds the hot spot zones before activating, which ActivateZone alone would not
            // do.
            RefreshData(zoneName);
        }

        #region Preview Zone

        public void PlayPreview()
        {
            // An empty zone name previews every zone of the current visualization.
            PlayPreview("");
        }

        public void PlayPreview(string zoneName)
        {
            // Saves the current cursor handle so it can be restored after the preview.
            IntPtr cur = GetCursor();
            _CurrentActionZoneList = new CurrentActionZoneList();
            int index = 0;
            Action currentAction = null;
            if (zoneName != String.Empty)
            {
                // Previews only for the selected zone
                if (_ThemeManager.CurrentVisualization.ZoneList[zoneName] == null ||
                    _ThemeManager.CurrentVisualization.ZoneList[zoneName].ActionList == null)
                    return;
                // A zone with an empty action list adds nothing, so the preview returns below.
                if (_ThemeManager.CurrentVisualization.ZoneList[zoneName].ActionList.Count > 0)
                {
                    // Every zone starts at its first action, index 0.
                    currentAction = (Action)_ThemeManager.CurrentVisualization.ZoneList[zoneName].ActionList[index];
                    _CurrentActionZoneList.Add(new CurrentActionZone(zoneName, currentAction, index));
                }
            }
            else
            {
                // Previews all zones of the current visualization
                foreach (Zone zone in _ThemeManager.CurrentVisualization.ZoneList)
                {
                    // Zones with no action list are skipped.
                    if (zone.ActionList == null)
                        continue;
                    if (zone.ActionList.Count > 0)
                    {
                        currentAction = (Action)zone.ActionList[index];
                        _CurrentActionZoneList.Add(new CurrentActionZone(zone.Name, currentAction, index));
                    }
                }
            }
            // With nothing to preview it returns before changing the cursor or redrawing.
            if (_CurrentActionZoneList.Count == 0)
                return;
            // Begin Preview
            SetCursor(System.Windows.Forms.Cursors.WaitCursor.Handle);
            // Clears any leftover signal so the loop cannot end before the first frame.
            _WaitForPreviewEnd.Reset();
            // The frames are drawn on this thread, 500 ms apart, until DrawPreview finds no zones
            // left and sets the event.
            do
            {
                // The first frame is drawn at once, and WaitOne(500) returns false on timeout to
                // draw the next. DrawPreview sets the event on this same thread, so the following
                // WaitOne returns true at once. The preview therefore ends on the tick after the
                // last zone is removed.
                DrawPreview();
            } while (!_WaitForPreviewEnd.WaitOne(500));
            // Restores the static view from the visualization after the preview.
            Draw();
            // Puts back the cursor saved before the preview.
            SetCursor(cur);
        }

        /// <summary>
        /// Builds one frame's zone colors, advances each zone's action, and removes zones that have
        /// finished. Sets the end event instead when no zones are left.
        /// </summary>
        private void DrawPreview()
        {
            if (_CurrentActionZoneList.Count == 0)
            {
                _WaitForPreviewEnd.Set();
                return;
            }
            // Finished zones are collected here and removed after drawing, so the list is not
            // changed while it is enumerated.
            ArrayList finishedZones = new ArrayList();
            ZoneColorList zoneColorList = new ZoneColorList();
            foreach (CurrentActionZone currentActionZone in _CurrentActionZoneList)
            {
                Action action = currentActionZone.CurrentAction;
                if (action == null)
                {
                    finishedZones.Add(currentActionZone);
                    continue;
                }
                // A zone whose ProcessNextTime is false adds no color this frame, so its LEDs draw
                // Transparent.
                if (currentActionZone.ProcessNextTime)
                {
                    // get color in current time
                    int counterCurrentFrame = action.PreviewFrames - currentActionZone.CountPreview;
                    zoneColorList.Add(new ZoneColor(currentActionZone.ZoneName, currentActionZone.CurrentAction.GetColorInCurrentTime(counterCurrentFrame)));
                    currentActionZone.CountPreview--;
                    // When an action's count reaches 0, the zone either finishes (if that was its
                    // last action) or moves on to the next action by index.
                    if (currentActionZone.CountPreview == 0)
                    {
                        // Loop
                        if (_ThemeManager.CurrentVisualization.ZoneList[currentActionZone.ZoneName].ActionList.Count == currentActionZone.Index + 1)
                        {
                            // Back to the first action
                            finishedZones.Add(currentActionZone);
                        }
                        else
                        {
                            // get next action
                            currentActionZone.Index++;
                            // The next action is looked up again from the visualization by zone
                            // name and the new index.
                            Action newCurrentAction = (Action)_ThemeManager.CurrentVisualization.ZoneList[currentActionZone.ZoneName].ActionList[currentActionZone.Index];
                            currentActionZone.CurrentAction = newCurrentAction;
                        }
                    }
                }
            }
            // Refresh paints immediately, because the calling loop keeps the thread busy and a
            // normal repaint would not happen between frames.
            Draw(zoneColorList);
            pictureBoxZoneLedsMap.Refresh();
            // Removal comes after drawing, so a zone's final frame is still shown.
            foreach (CurrentActionZone currentActionZone in finishedZones)
            {
                _CurrentActionZoneList.Remove(currentActionZone);
            }
        }

        #endregion
    }

}
