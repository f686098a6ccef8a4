/*
 * Models one zone's light animation as a timeline of coloured frames, and converts it to and from
 * run-length command rows in a ThemeDataset. LoadFromDataset expands each command into Duration
 * frames and fills gaps with black. CopyToDataset does the reverse: it skips black frames and
 * merges runs of one colour through Frame.AddToCommandList. Black marks an undefined frame, which
 * UndefineFrame sets, Remove trims from the end of the list and TweenColors fills with a blend.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

namespace GarriVel.AlienLights
{
    public class Frame
    {
        private int frameid = 0;
        /// <summary>
        /// Colour stored as a packed ARGB integer, compared against Color.ToArgb values throughout.
        /// </summary>
        private int color = 0;

        public int FrameId
        {
            get { return frameid; }
            set { frameid = value; }
        }
        public int Color
        {
            get { return color; }
            set { color = value; }
        }

        public bool IsBlack
        {
            get { return color == System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Black).ToArgb(); }                                    
        }

        public bool IsLightGray
        {
            get { return color == System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.LightGray).ToArgb(); }
        }

        /// <summary>
        /// Treats both black and light gray as having no colour assigned.
        /// </summary>
        public bool IsNotDefined
        {
            get { return this.IsBlack || this.IsLightGray; }
        }

        public Frame()
        {
        }

        public Frame(int _id, int _color)
        {
            frameid = _id;
            color = _color;
        }

        /// <summary>
        /// Appends to commandList or lengthens its last Command; previousFrame is only read when
        /// the list already holds a command, so on the first added frame it may be null.
        /// </summary>
        public void AddToCommandList(ArrayList commandList, int zoneId, Frame previousFrame)
        {
            if (commandList.Count > 0)
            {
                Command lastCommand = (Command)commandList[commandList.Count - 1];
                // Consecutive frames of the same colour merge into one command by lengthening its
                // duration. Black frames are skipped before this call, so a frame after a black
                // one starts a new command and the gap stays in the frame ids.
                if (lastCommand.Color == this.color && !previousFrame.IsBlack)
                    lastCommand.Duration++;
                else
                    commandList.Add(new Command(this.frameid, zoneId, this.color, 1));
            }
            else
                commandList.Add(new Command(this.frameid, zoneId, this.color, 1));
                
        }
        
    }
    public class Frames
    {
        private ArrayList frameList = new ArrayList();

        public Frame this[int index]
        {
            get { return (Frame)frameList[index]; }
            set { frameList[index] = value; }
        }

        public int Count
        {
            get { return frameList.Count; }
        }

        public bool IsEmpty
        {
            get { return (frameList.Count == 0); }
        }

        public Frames()
        {
            
        }

        public void Add(Frame frame)
        {
            frameList.Add(frame);
        }

        /// <summary>
        /// After the removal, any black frames left at the end of the list are trimmed, so the
        /// timeline never ends in undefined frames.
        /// </summary>
        public void Remove(Frame frame)
        {
            frameList.Remove(frame);
            if (frameList.Count > 0)
                WipeBlackTail();
        }

        public void Clear()
        {
            frameList.Clear();
        }

        /// <summary>
        /// Expects a non-empty list, which Remove checks first; pops black frames from the end
        /// until a non-black one is last or the list is empty.
        /// </summary>
        private void WipeBlackTail()
        {
            
            
            Frame frame = (Frame)frameList[frameList.Count - 1];
            bool result = frame.IsBlack;

            while(result)
            {
                frameList.Remove(frame);
                if (frameList.Count > 0)
                {
                    frame = (Frame)frameList[frameList.Count - 1];
                    result = frame.IsBlack;
                }
                else
                    result = false;
            }
            
            

        }

        /// <summary>
        /// frameIndex is one-based: frame ids built by LoadFromDataset start at 1 at list index 0.
        /// </summary>
        public void UndefineFrame(int frameIndex)
        {
            Frame frame = (Frame)frameList[frameIndex - 1];
            frame.Color = Color.FromKnownColor(KnownColor.Black).ToArgb();
        }

        /// <summary>
        /// Appends endIndex - startIndex frames with ids startIndex to endIndex - 1; nothing is
        /// added when endIndex &lt;= startIndex.
        /// </summary>
        public void AddToStructure(int startIndex, int endIndex,int frameColor)
        {
            for (int i = startIndex; i < endIndex; i++)
            {
                Add(new Frame(i, frameColor));
            }
        }

        /// <summary>
        /// Walks backward from the frame just before frameIndex, counting black frames until the
        /// first non-black one, whose colour becomes firstColor. For colours [red, black, black,
        /// green] and frameIndex 3, indexes 2 and 1 are counted and index 0 stops the walk:
        /// cellsCount 2, firstColor red. If no non-black frame is found, firstColor stays black;
        /// with one frame or none, both outputs stay 0.
        /// </summary>
        public void CountCellsToTween(int frameIndex, out int cellsCount, ref int firstColor)
        {
            cellsCount = 0;
            firstColor = 0;

            if (frameList.Count > 1)
            {

                int black = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Black).ToArgb();
                firstColor = black;

                while (frameIndex > 0)
                {
                    Frame frame = (Frame)frameList[--frameIndex];
                    if (frame.Color == black)
                        cellsCount += 1;
                    else
                    {
                        firstColor = frame.Color;
                        break;
                    }
                        
                }
            }
        }

        /// <summary>
        /// Rows are filtered to the zone and sorted by Frame_Id so the frames can be rebuilt in
        /// order, starting from frame 1.
        /// </summary>
        public void LoadFromDataset(Data.ThemeDataset themeDataset, int zoneId)
        {
            string sFilter = "Zone_Id = " + zoneId.ToString();
            string sSort = "Frame_Id ASC";

            int endFrameCounter;

            Data.ThemeDataset.CommandRow[] dtbCommands = (Data.ThemeDataset.CommandRow[])themeDataset.Command.Select(sFilter, sSort);

            int startFrameCounter = 1;

            // For commands (1, duration 2, red) and (5, duration 1, green): frames 1-2 become red
            // and the counter moves to 3; the gap before 5 gets black frames 3-4, then green frame
            // 5, leaving the counter at 6.
            foreach (Data.ThemeDataset.CommandRow dtrCommand in dtbCommands)
            {
                if (dtrCommand.Frame_Id == startFrameCounter)
                {
                    endFrameCounter = dtrCommand.Frame_Id + dtrCommand.Duration;
                    AddToStructure(startFrameCounter, endFrameCounter, dtrCommand.Color);
                    startFrameCounter = endFrameCounter;
                }
                else
                {
                    // A row whose Frame_Id is below the counter overlaps frames already built and
                    // adds nothing.
                    if (startFrameCounter < dtrCommand.Frame_Id)
                    {
                        endFrameCounter = dtrCommand.Frame_Id;
                        AddToStructure(startFrameCounter, endFrameCounter, System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Black).ToArgb());
                        startFrameCounter = dtrCommand.Frame_Id;
                        endFrameCounter = startFrameCounter + dtrCommand.Duration;
                        
                        AddToStructure(startFrameCounter, endFrameCounter, dtrCommand.Color);
                        startFrameCounter = endFrameCounter;
                    }
                }
            }
        }

        /// <summary>
        /// Recolours the black run just before lastFrameIndex with the colours Tweener returns for
        /// the previous defined colour, lastColor and the run length.
        /// </summary>
        public void TweenColors(int lastFrameIndex, int lastColor)
        {
            int cellsCount;
            int firstColor = -16777216;
            CountCellsToTween(lastFrameIndex, out cellsCount, ref firstColor);
            if (cellsCount > 0)
            {
                int[] colors = Tweener.CreateTweener(Color.FromArgb(firstColor), Color.FromArgb(lastColor), cellsCount);
                // With lastFrameIndex 3 and cellsCount 2, writing starts at index 1, so indexes 1
                // and 2 are the black cells counted above.
                int tweenIndex = lastFrameIndex - cellsCount;
                for (int i = 0; i < colors.Length; i++)
                {
                    (frameList[tweenIndex] as Frame).Color = colors[i];
                    tweenIndex++;
                }
            }
        }

        public bool CopyToDataset(Data.ThemeDataset themeDataset, int zoneId)
        {
            try
            {
                ArrayList commandsList = new ArrayList();
                Frame previousFrame = null;

                // previousFrame advances past black frames too, so AddToCommandList can see that a
                // gap came before the current frame and start a new command.
                foreach (Frame frame in frameList)
                {
                    if (frame.Color != Color.FromKnownColor(KnownColor.Black).ToArgb())
                        frame.AddToCommandList(commandsList, zoneId, previousFrame);
                    previousFrame = frame;
                }

                // Commands are written only after the whole list is built; a failure partway
                // through leaves rows written before it in the dataset, since nothing is undone
                // here.
                foreach (Command command in commandsList)
                    command.CopyToDataset(themeDataset);

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is reported to the user and turned into a false result instead of
                // being rethrown.
                MsgBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns a type with MoveNext and Current, which lets foreach iterate the frames without
        /// IEnumerable.
        /// </summary>
        public FrameEnumerator GetEnumerator()
        {
            return new FrameEnumerator(this);
        }

        public class FrameEnumerator
        {
            private int indexPosition;
            private Frames framesCollection;
            

            public FrameEnumerator(Frames f)
            {
                framesCollection = f;
                // Starts one before the first item, so the first MoveNext moves to index 0.
                indexPosition = -1;
                
            }

            public bool MoveNext()
            {
                indexPosition++;
                // Reads the live list on each step, so frames removed during iteration change the
                // count it checks against.
                return indexPosition < framesCollection.frameList.Count;
                
            }

            public Frame Current
            {
                get
                {
                    return (Frame)(framesCollection.frameList[indexPosition]);
                }
            }
        } //  class
    } // class Frames
} //namespace
