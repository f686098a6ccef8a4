using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarriVel.AlienLights.CustomAutoScrollPanel
{
    /// <summary>
    /// Panel that scrolls its content with its own scroll bars, reports every vertical scroll
    /// through an event, and can be scrolled from code the same way, so that two panels can be
    /// kept level. Positions count in pixels from the top left of the content; a
    /// range's maximum follows the content size.
    /// </summary>
    public class ScrollablePanel : Panel
    {
        #region Members
        private bool _EnableAutoScrollHorizontal = true;
        private bool _EnableAutoScrollVertical = true;
        private bool _VisibleAutoScrollHorizontal = true;
        private bool _VisibleAutoScrollVertical = true;
        private int _AutoScrollHorizontalMinimum = 0;
        private int _AutoScrollVerticalMinimum = 0;
        #endregion

        #region Events
        [Category("Action"), Description("Event fired when the content scrolls vertically.")]
        public event ScrollEventHandler ScrollVertical;
        #endregion

        public ScrollablePanel()
        {
            this.Scroll += new ScrollEventHandler(ScrollablePanel_Scroll);
        }

        #region Properties
        /// <summary>
        /// Shows or hides both scroll bars.
        /// </summary>
        public bool ShowScrollBars
        {
            set
            {
                _VisibleAutoScrollHorizontal = _VisibleAutoScrollVertical = value;
                this.AutoScroll = value;
            }
        }

        public bool EnableAutoScrollHorizontal
        {
            get { return _EnableAutoScrollHorizontal; }
            set { _EnableAutoScrollHorizontal = value; }
        }

        public bool EnableAutoScrollVertical
        {
            get { return _EnableAutoScrollVertical; }
            set { _EnableAutoScrollVertical = value; }
        }

        public bool VisibleAutoScrollHorizontal
        {
            get { return _VisibleAutoScrollHorizontal; }
            set
            {
                _VisibleAutoScrollHorizontal = value;
                this.AutoScroll = _VisibleAutoScrollHorizontal || _VisibleAutoScrollVertical;
            }
        }

        public bool VisibleAutoScrollVertical
        {
            get { return _VisibleAutoScrollVertical; }
            set
            {
                _VisibleAutoScrollVertical = value;
                this.AutoScroll = _VisibleAutoScrollHorizontal || _VisibleAutoScrollVertical;
            }
        }

        public int AutoScrollHorizontalMinimum
        {
            get { return _AutoScrollHorizontalMinimum; }
            set { _AutoScrollHorizontalMinimum = value; }
        }

        /// <summary>
        /// The farthest horizontal position: the content width beyond the visible width, and
        /// never less than the minimum. A value set here is ignored.
        /// </summary>
        public int AutoScrollHorizontalMaximum
        {
            get { return Math.Max(_AutoScrollHorizontalMinimum, this.DisplayRectangle.Width - this.ClientSize.Width); }
            set { }
        }

        public int AutoScrollVerticalMinimum
        {
            get { return _AutoScrollVerticalMinimum; }
            set { _AutoScrollVerticalMinimum = value; }
        }

        /// <summary>
        /// The farthest vertical position: the content height beyond the visible height (that the
        /// vertical scroll bar gives: Mono counts the scroll bars in the client size).
        /// </summary>
        public int AutoScrollVerticalMaximum
        {
            get { return Math.Max(_AutoScrollVerticalMinimum, this.VerticalScroll.Visible ? this.VerticalScroll.Maximum - this.VerticalScroll.LargeChange + 1 : 0); }
            set { }
        }

        public int AutoScrollHPos
        {
            get { return -this.AutoScrollPosition.X; }
            set { this.AutoScrollPosition = new Point(Clamp(value, _AutoScrollHorizontalMinimum, AutoScrollHorizontalMaximum), AutoScrollVPos); }
        }

        public int AutoScrollVPos
        {
            get { return -this.AutoScrollPosition.Y; }
            set { this.AutoScrollPosition = new Point(AutoScrollHPos, Clamp(value, _AutoScrollVerticalMinimum, AutoScrollVerticalMaximum)); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Scrolls vertically as the event says (First: to the top, Last: to the bottom, any other
        /// type: to its NewValue) and raises ScrollVertical.
        /// </summary>
        public void performScrollVertical(ScrollEventArgs e)
        {
            if (!_EnableAutoScrollVertical)
                return;
            AutoScrollVPos = NewPosition(e, _AutoScrollVerticalMinimum, AutoScrollVerticalMaximum);
            if (ScrollVertical != null)
                ScrollVertical(this, new ScrollEventArgs(e.Type, AutoScrollVPos, ScrollOrientation.VerticalScroll));
        }

        /// <summary>
        /// Scrolls horizontally as the event says.
        /// </summary>
        public void performScrollHorizontal(ScrollEventArgs e)
        {
            if (!_EnableAutoScrollHorizontal)
                return;
            AutoScrollHPos = NewPosition(e, _AutoScrollHorizontalMinimum, AutoScrollHorizontalMaximum);
        }

        private static int NewPosition(ScrollEventArgs e, int minimum, int maximum)
        {
            if (e.Type == ScrollEventType.First)
                return minimum;
            if (e.Type == ScrollEventType.Last)
                return maximum;
            return e.NewValue;
        }

        private static int Clamp(int value, int minimum, int maximum)
        {
            return Math.Max(minimum, Math.Min(maximum, value));
        }
        #endregion

        #region Event handling
        /// <summary>
        /// Passes on the vertical scrolls made with the panel's own scroll bar (Mono's scroll bars
        /// report no orientation: with no horizontal bar shown, a scroll is vertical).
        /// </summary>
        private void ScrollablePanel_Scroll(object sender, ScrollEventArgs e)
        {
            if ((e.ScrollOrientation == ScrollOrientation.VerticalScroll || !HorizontalScroll.Visible) && ScrollVertical != null)
                ScrollVertical(this, e);
        }
        #endregion
    }
}
