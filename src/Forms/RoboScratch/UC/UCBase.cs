/*
 * Provides the common frame for RoboScratch blocks: a horizontal stack whose first child is a
 * draggable title label, to which subclasses append their own pickers through _slMain. Drag
 * callbacks from the label are turned into coordinates relative to the parent view. The block is
 * then clamped inside that parent, laid out at the new spot and recorded in _Bounds, and the drag
 * events are raised again with the block as sender. The edge and column properties read _Bounds,
 * not the live layout bounds.
 */
using ARC.Forms.RoboScratch.Utility;
using System;
using Xamarin.Forms;

namespace ARC.Forms.RoboScratch.UC
{
    public abstract class UCBase : Frame
    {
        public static readonly int _COLUMN_WIDTH = 100;
        /// <summary>
        /// How a block relates to sleeping: Action, Move and Sleep pass IsASleep, PlaySound passes
        /// RequiresASleep, and the camera block passes DoesntMatter.
        /// </summary>
        public enum SleepControlTypeEnum
        {
            DoesntMatter, 
            RequiresASleep,
            IsASleep
        }

        //Events
        public delegate void OnDragEndHandler(object sender);
        public event OnDragEndHandler OnDragEnd;
        public delegate void OnDraggingHandler(object sender);
        public event OnDraggingHandler OnDragging;
        public delegate void OnDragStartHandler(object sender);
        public event OnDragStartHandler OnDragStart;

        public string Name = string.Empty;
        public string HelpTxt = "No help provided for this control";
        protected StackLayout _slMain;
        private double _dragStartX;
        private double _dragStartY;
        /// <summary>
        /// Written in this class only by dl_OnDragging, after clamping.
        /// </summary>
        public Rectangle _Bounds;
        public SleepControlTypeEnum _SleepControlType;
        public FormRoboScratch.ControlTypeEnum _TYPE;

        public UCBase(string title, SleepControlTypeEnum sleepControlType)
        {
            _SleepControlType = sleepControlType;

            this.HasShadow = true;
            this.BorderColor = Color.Black;
            this.Padding = new Thickness(0);

            _slMain = new StackLayout();
            _slMain.Padding = new Thickness(0);
            _slMain.Orientation = StackOrientation.Horizontal;

            var dl = new UCDragableLabel(title, title, Color.Black, Color.Green, Color.White);
            dl.HorizontalOptions = LayoutOptions.FillAndExpand;
            dl.OnDragStart += new UCDragableLabel.OnDragStartHandler(dl_OnDragStart);
            dl.OnDragging += new UCDragableLabel.OnDraggingHandler(dl_OnDragging);
            dl.OnDragEnd += new UCDragableLabel.OnDragEndHandler(dl_OnDragEnd);
            _slMain.Children.Add(dl);

            this.Content = _slMain;
        }

        public abstract Item GetConfiguration();

        public int Top { get { return (int)_Bounds.Top; } }
        public int Left { get { return (int)_Bounds.Left; } }
        public int Right { get { return (int)_Bounds.Right; } }

        public int Bottom { get { return (int)_Bounds.Bottom; } }

        /// <summary>
        /// Column index from the left edge: with a width of 100, a left of 250 gives column 2.
        /// </summary>
        public int Column { get { return (int)(_Bounds.Left / _COLUMN_WIDTH); } }

        public abstract void SetConfiguration(Item item);

        private void dl_OnDragStart(UCDragableLabel sender, double newX, double newY)
        {
            double x = newX - ((VisualElement)this.Parent).Bounds.X;
            double y = newY - ((VisualElement)this.Parent).Bounds.Y;

            // Stores where inside the block the touch landed, so later drag points keep that
            // offset rather than moving the block's corner to the touch point.
            _dragStartX = x - _Bounds.X;
            _dragStartY = y - _Bounds.Y;

            if (OnDragStart != null)
            {
                OnDragStart(this);
            }
        }

        private void dl_OnDragging(UCDragableLabel sender, double newX, double newY)
        {
            double x = newX - ((VisualElement)this.Parent).Bounds.X;
            double y = newY - ((VisualElement)this.Parent).Bounds.Y;
            Rectangle bounds = this.Bounds;

            bounds.Left = x - _dragStartX;
            bounds.Top = y - _dragStartY;

            // Clamps to the parent. Left and top stop at 0. Overflow on the right sets the left
            // edge to the parent width minus the block's stored width, and overflow past the
            // bottom sets Y to the parent's bottom minus the block's stored height.
            if (bounds.X < 0)
            {
                bounds.X = 0;
            }
            if (bounds.Y < 0)
            {
                bounds.Y = 0;
            }
            if (bounds.Right > ((VisualElement)this.Parent).Bounds.Width)
            {
                bounds.Left = ((VisualElement)this.Parent).Bounds.Width - _Bounds.Width;
            }
            if (bounds.Bottom > ((VisualElement)this.Parent).Bounds.Bottom)
            {
                bounds.Y = ((VisualElement)this.Parent).Bounds.Bottom - _Bounds.Height;
            }
            _Bounds = bounds;

            this.Layout(bounds);

            if (OnDragging != null)
            {
                OnDragging(this);
            }
        }

        private void dl_OnDragEnd(UCDragableLabel sender, double newX, double newY)
        {
            if (OnDragEnd != null)
            {
                OnDragEnd(this);
            }
        }

        public virtual string GetScriptCommand()
        {
            // A subclass that does not override this throws when asked for script text.
            throw new Exception("Missing GetScriptCommand()");
        }
    }
}
