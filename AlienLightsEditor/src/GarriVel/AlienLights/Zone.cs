using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GarriVel.AlienLights.Data;
using System.Drawing;

namespace GarriVel.AlienLights {
    /// <summary>
    /// Holds one lighting zone with its leds, frames and actions, and writes itself into a theme
    /// data set. Frame positions given to its methods count from 1.
    /// </summary>
    public class Zone {
        private int id;
        private string name;
        private bool defined;
        private bool loop;
        private int position;
        private Leds leds = new Leds();
        private Frames frames = new Frames();
        private Actions actions = new Actions();
        /// <summary>
        /// Unique identifier for the zone
        /// </summary>
        public int Id {
            get { return this.id; }
            set { this.id = value; }
        }
        /// <summary>
        /// Name assigned to the zone
        /// </summary>
        public string Name {
            get { return this.name; }
            set { this.name = value; }
        }
        /// <summary>
        /// Defines whether the zone is a true association with leds
        /// </summary>
        public bool Defined {
            get { return this.defined; }
            set { this.defined = value; }
        }
        /// <summary>
        /// whether the zone will repeat for a looping backdrop
        /// </summary>
        public bool Loop {
            get { return this.loop; }
            set { this.loop = value; }
        }
        /// <summary>
        /// position on the tabs to show
        /// </summary>
        public int Position {
            get { return this.position; }
            set { this.position = value; }
        }
        /// <summary>
        /// Collection of leds for the zone
        /// </summary>
        public Leds LedList {
            get { return leds; }
        }
        /// <summary>
        /// Collection of frames for the zone
        /// </summary>
        public Frames FrameList {
            get { return frames; }
        }
        /// <summary>
        /// Collection of actions for the zone
        /// </summary>
        public Actions ActionList {
            get { return actions; }
        }
        /// <summary>
        /// Initializes a new instance of the Zone class
        /// </summary>
        /// <param name="_id">Unique id for the zone</param>
        /// <param name="_name">Name to assign to the zone</param>
        /// <param name="_defined">Whether the zone created will be for leds, or
        /// whether it is placeholder zone.</param>
        /// <param name="_loop">whether the zone repeats</param>
        /// <param name="_position">tab ordering</param>
        public Zone(int _id, string _name, bool _defined, bool _loop, int _position) {
            this.id = _id;
            this.name = _name;
            this.defined = _defined;
            this.loop = _loop;
            this.position = _position;
        }
        /// <summary>
        /// Initializes a new instance of the Zone class without a manually specified id
        /// </summary>
        /// <param name="_name">Name to assign to the zone</param>
        /// <param name="_defined">Whether the zone created will be for leds, or
        /// whether it is placeholder zone.</param>
        /// <param name="_loop">whether the zone repeats</param>
        /// <param name="_position">tab ordering</param>
        public Zone(string _name, bool _defined, bool _loop, int _position)
            : this(-1, _name, _defined, _loop, _position) {
        }

        /// <summary>
        /// Removes a frame from the specified frame index
        /// </summary>
        /// <param name="frameIndex">index to remove the frame</param>
        public void RemoveFrame(int frameIndex) {
            // Only the last frame is taken out of the list; an earlier index is passed to
            // UndefineFrame instead. An index above the frame count does nothing.
            if (frameIndex < frames.Count)
                frames.UndefineFrame(frameIndex);
            else if (frameIndex == frames.Count) {
                Frame frame = frames[frameIndex - 1];
                frames.Remove(frame);
            }
        }

        /// <summary>
        /// Removes an action
        /// </summary>
        /// <param name="_action">action to remove</param>
        /// <returns>Always returns false</returns>
        public bool RemoveAction(Action _action) {
            if (_action == null)
                return false;
            // Remove is skipped when there are no actions; the result is false on every path, a
            // null action included.
            if (actions.Count > 0) {
                actions.Remove(_action);
            }
            return false;
        }

        /// <summary>
        /// Removes the action at the specified index
        /// </summary>
        /// <param name="Index">index of the action to remove</param>
        /// <returns>Always returns true</returns>
        public bool RemoveAction(int Index) {
            // An index at or past the action count is ignored rather than treated as an error.
            if (Index < actions.Count) {
                actions.RemoveAt(Index);
            }
            return true;
        }

        /// <summary>
        /// Clears the list of frames
        /// </summary>
        public void RemoveAllFrames() {
            frames.Clear();
        }

        /// <summary>
        /// Sets the frame color for a particular frame index
        /// </summary>
        /// <param name="frameIndex">index to set the color frame for</param>
        /// <param name="frameColor">color to assign to the particular index</param>
        public void SetFrameColor(int frameIndex, int frameColor) {
            // An existing frame is reached with frameIndex - 1 because positions start at 1.
            if (frameIndex <= frames.Count)
                frames[frameIndex - 1].Color = frameColor;
            else {
                // For a position past the end, two calls are made. With 3 frames and frameIndex 6,
                // the first gets (4, 6, black) and the second gets (6, 7, frameColor).
                frames.AddToStructure(frames.Count + 1, frameIndex, Color.FromKnownColor(KnownColor.Black).ToArgb());

                frames.AddToStructure(frameIndex, frameIndex + 1, frameColor);
            }
        }

        /// <summary>
        /// Tweens the colors between or the last colors and the frame color specified
        /// </summary>
        /// <param name="frameIndex">frame index to affect colors below</param>
        /// <param name="frameColor">color to use for base and tween</param>
        public void TweenCellsColor(int frameIndex, int frameColor) {
            // The caller's 1-based position is turned into the 0-based index TweenColors takes, so
            // frame 3 becomes 2.
            frameIndex--;
            frames.TweenColors(frameIndex, frameColor);
        }

        /// <summary>
        /// Removes a zone led
        /// </summary>
        /// <param name="ledName">the led name to remove</param>
        public void RemoveLed(string ledName) {
            // An unknown name gives null here, so removing a led that is not in the zone does
            // nothing.
            Led led = LedList[ledName];
            if (led != null)
                leds.Remove(led);
        }

        /// <summary>
        /// Adds a new led to the list of leds
        /// </summary>
        /// <param name="led">the led to add</param>
        public void AddLed(Led led) {
            leds.Add(led);
        }

        /// <summary>
        /// The zone row is added before the leds and actions are copied, and those are linked to it
        /// by the row's Id, not by this zone's id field.
        /// </summary>
        public void CopyToDataset(ThemeDataset themeDataset, int visualizationId) {
            ThemeDataset.ZoneRow row = (ThemeDataset.ZoneRow)themeDataset.Zone.NewRow();
            row.Name = name;
            row.Visualization_Id = visualizationId;
            row.Position = position;
            row.Defined = defined;
            row.Loop = loop;
            themeDataset.Zone.Rows.Add(row);
            leds.CopyToDataset(themeDataset, row.Id);
            actions.CopyToDataset(themeDataset, row.Id);
        }

        /// <summary>
        /// Detects whether a led with the specified name
        /// is currently contained
        /// </summary>
        /// <param name="LedName">the led name to look for</param>
        /// <returns>whether found</returns>
        public bool IsLedContained(string LedName) {
            // IndexOf gives back a position, with -1 meaning the name was not found.
            return LedList.IndexOf(LedName) != -1;
        }
    }
}
