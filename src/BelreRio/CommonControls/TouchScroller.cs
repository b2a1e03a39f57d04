/*
 * Lays out its children as an endless horizontal carousel and scrolls it by mouse drag, with eased
 * motion while dragging and a flung glide after release. Each child carries two attached points: a
 * current location that arrange uses, and a target location it moves toward. MeasureOverride seeds
 * both in a ring around the selected index, which rests at the center offset. A per-frame
 * rendering handler drives all motion: while the button is down it shifts the selected child's
 * target by the cursor's horizontal change, and after release it spends a computed travel distance
 * a fraction at a time. The mouse handlers set up and clear the drag state that handler reads, and
 * choose the fling distance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BelreRio.CommonControls
{
    public class TouchScroller : System.Windows.Controls.Panel
    {
        public System.Windows.Window _window;
        // set to false if there are not sufficient items to fill 
        // the horizontal space
        private bool _allowScrolling;
        /// <summary>
        /// Signed sum of horizontal drag since the press. It is used only when there are too few
        /// children to scroll, to pin the selected child after half a child width of drag.
        /// </summary>
        private double _nonScrollingHorizontalDistanceTraveled;
        /// <summary>
        /// X at which the selected child rests. MeasureOverride derives it from the visible width,
        /// the child width and CenterOffset.
        /// </summary>
        private double _centerOffset;
        private double _visibleWidth;
        private Point? _previousLoc;
        private Point? _currentLoc;
        /// <summary>
        /// Largest distance the post-release animation may move in one frame; MeasureOverride sets
        /// it to two child widths.
        /// </summary>
        private double _terminalVelocity;
        /// <summary>
        /// Distance still to cover after release. Each frame subtracts a share of it from the
        /// selected child's X, so a positive value moves the carousel left.
        /// </summary>
        private double _distanceToTravel;
        private double _verticalDistanceTraveled;
        private double _verticalOffset;
        /// <summary>
        /// +1 when the cursor last moved left, -1 when it moved right; it gives the sign of the
        /// fling distance.
        /// </summary>
        private int _direction = 1;
        private int _selectedItem = 1;
        public int SelectedItem
        {
            get { return _selectedItem; }
            // Does not change the index directly. It queues a slide that covers the gap between
            // the two children's targets, and UpdateCenterElement then adopts whichever child ends
            // up at the center.
            set
            {
                if (_selectedItem != value)
                {
                    int i = value;

                    // Out-of-range values wrap around the ring: Count or more selects 0, and a
                    // negative value selects the last child.
                    if (value >= InternalChildren.Count)
                    {
                        i = 0;
                    }
                    else if (value < 0)
                    {
                        i = InternalChildren.Count - 1;
                    }

                    Point p =
                        (Point)InternalChildren[i].ReadLocalValue(ChildTargetLocationProperty);

                    double x1 = p.X;

                    double x2 =
                        ((Point)InternalChildren[_selectedItem].ReadLocalValue(ChildTargetLocationProperty)).X;

                    // Example: new target X 1100 and current target X 700 give 400, which moves
                    // the carousel left until the new child is centered.
                    _distanceToTravel = x1 - x2;
                    _animateAfterRelease = true;
                }
            }
        }

        /// <summary>
        /// Child under the press, taken from the event source. While dragging, its Y follows the
        /// vertical offset, and it is reset to Y 0 on release or leave.
        /// </summary>
        private UIElement _itemMouseIsOver;
        /// <summary>
        /// Previous minus current cursor X for the latest frame, so it is positive when moving
        /// left. Its size at release picks the fling length.
        /// </summary>
        private double _mouseMoveDiff;
        private bool _mouseMoved;

        /// <summary>
        /// Kept in a field so Unloaded detaches the same delegate instance that Loaded attached.
        /// </summary>
        private readonly EventHandler CompositionTarget_RenderingHandler;
        int itemScrolled;
        private bool _animateAfterRelease=false;
        private int _numRenderingTicks;
        private double _totalDistance;
        private double _maxDistance;
        private double _prePrevious;

        private int _minimumNumberOfItems;
        public int MinimumNumberOfItems
        {
          get { return _minimumNumberOfItems; }
          set { _minimumNumberOfItems = value; }
        }

        private bool _replaceWithEmpties;
        public bool ReplaceWithEmpties
        {
            get { return _replaceWithEmpties; }
            set { _replaceWithEmpties = value; }
        }

        private bool _mouseDown;
        public bool MouseIsDown
        {
            get { return _mouseDown; }
            set { _mouseDown = value; }
        }

        public TouchScroller()
        {
            // Both the preview and the bubbling button events go to the same handlers, so each may
            // run twice per click. The press resets are the same on both runs, and a second
            // mouse-up finds the drag flag already cleared.
            CompositionTarget_RenderingHandler = new EventHandler(CompositionTarget_Rendering);
            Loaded += TouchScroller_Loaded;
            Unloaded += TouchScroller_Unloaded;
            PreviewMouseDown += TouchScroller_MouseDown;
            PreviewMouseUp += TouchScroller_MouseUp;
            MouseDown += TouchScroller_MouseDown;
            MouseUp += TouchScroller_MouseUp;
            MouseLeave += TouchScroller_MouseLeave;
        }

        private void TouchScroller_Loaded(object sender, RoutedEventArgs e)
        {
            // A transparent brush, unlike a null background, makes the whole panel hit-testable,
            // so presses between children still start a drag.
            Background = Brushes.Transparent;
            // Per-frame animation runs only while the panel is loaded.
            CompositionTarget.Rendering += CompositionTarget_RenderingHandler;
        }

        private void TouchScroller_Unloaded(object sender, RoutedEventArgs e)
        {
            CompositionTarget.Rendering -= CompositionTarget_RenderingHandler;
        }


        /// <summary>
        /// Runs once per rendered frame. It updates drag targets from the cursor, or re-centers
        /// when no drag is active, then moves the children toward their targets.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_mouseDown)
            {
                _currentLoc = (Mouse.GetPosition(this));

                // Dragging only moves the selected child's target; every other child is placed
                // relative to that child in UpdateElementPositions.
                Point p = (Point)InternalChildren[SelectedItem].GetValue(ChildTargetLocationProperty);

                Point newP;

                // Equal X values leave the previous direction unchanged.
                if (_previousLoc.Value.X < _currentLoc.Value.X)
                {
                    _direction = -1;
                }
                else if (_previousLoc.Value.X > _currentLoc.Value.X)
                {
                    _direction = 1;
                }

                // The total is checked before this frame's movement is added, so a drag counts as
                // moved only once an earlier frame has shown motion.
                if (_totalDistance != 0)
                {
                    _mouseMoved = true;
                    IsScrolling = true;
                }

                _verticalDistanceTraveled += (_previousLoc.Value.Y - _currentLoc.Value.Y);
                if (Math.Abs(_verticalDistanceTraveled) > VerticalMotionThreshold &&
                    Math.Abs(_verticalDistanceTraveled) < 220 && RespondToVerticalMotion)
                {
                    _verticalOffset -= (_previousLoc.Value.Y - _currentLoc.Value.Y);
                }
                else
                {
                    _verticalOffset = 0;
                }
                _verticalOffset = 0;

                _mouseMoveDiff = _previousLoc.Value.X - _currentLoc.Value.X;
                _totalDistance += Math.Abs(_mouseMoveDiff);
                _nonScrollingHorizontalDistanceTraveled += _mouseMoveDiff;

                // The target's Y is always 0; only the pressed child's location gets a vertical
                // offset.
                newP = new Point(p.X - _mouseMoveDiff, 0);

                // With too few children to fill the width, the carousel does not scroll. The
                // target is pinned half a width beside center once the drag reaches half a width.
                // Zeroing the diff makes release take the small-movement snap-back path.
                if (!_allowScrolling)
                {
                    if (Math.Abs(_nonScrollingHorizontalDistanceTraveled) >=
                        ChildSize.Width * .5)
                    {
                        // Example: center 600, width 200, cursor moving left (direction 1) gives
                        // 600 - 100 = 500.
                        newP.X = _centerOffset + -(_direction * (ChildSize.Width * .5));
                    }
                    _mouseMoveDiff = 0;
                }

                // Writing the target here, rather than the location, lets UpdateElementPositions
                // ease the child toward the cursor instead of jumping.
                InternalChildren[SelectedItem].SetValue(ChildTargetLocationProperty, newP);
                _prePrevious = _previousLoc.Value.X;
                _previousLoc = _currentLoc;
                _numRenderingTicks++;

                if (_maxDistance < Math.Abs(_mouseMoveDiff))
                {
                    _maxDistance = Math.Abs(_mouseMoveDiff);
                }
            }
            else
            {
                // With no drag active, the child nearest the center is re-selected every frame.
                // This is how a fling or a SelectedItem change settles on a new index.
                UpdateCenterElement();
            }

            UpdateElementPositions();
        }


        /// <summary>
        /// Walks up the visual tree from the given element to the panel's direct child. If
        /// CenterUponSelection is on, it selects that child, which starts a slide to the center.
        /// Elements outside the panel are ignored.
        /// </summary>
        public void SetCurrentSelectedItem(UIElement element)
        {
            while (element != null && !InternalChildren.Contains(element))
            {
                element = VisualTreeHelper.GetParent(element) as UIElement;
            }
            if (element != null && CenterUponSelection)
            {
                SelectedItem = InternalChildren.IndexOf(element);
            }
        }

        private void TouchScroller_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _itemMouseIsOver = e.Source as UIElement;
            // An empty panel never enters drag mode, so the per-frame code never indexes a missing
            // child.
            _mouseDown = InternalChildren.Count > 0;
            _distanceToTravel = 0;
            _mouseMoveDiff = 0;
            _verticalDistanceTraveled = 0d;
            _totalDistance = 0;
            _nonScrollingHorizontalDistanceTraveled = 0;
            _verticalOffset = 0;
            // Both points start at the press position, so the first frame sees zero movement.
            _previousLoc = _currentLoc = e.MouseDevice.GetPosition(this);

            IsScrolling = false;
        }

        private void TouchScroller_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _verticalOffset = 0;

            // Puts the pressed child back on the baseline, keeping its X. This is skipped when it
            // has no local location, for example after RemoveItem cleared it.
            if (_itemMouseIsOver != null && _itemMouseIsOver.ReadLocalValue(ChildLocationProperty) != DependencyProperty.UnsetValue)
            {
                _itemMouseIsOver.SetValue(
                    ChildLocationProperty, 
                    new Point(((Point)_itemMouseIsOver.ReadLocalValue(ChildLocationProperty)).X, 0));
            }
                
            if (_mouseDown)
            {
                // A press with no movement counts as a click: it selects the pressed child instead
                // of flinging.
                if (!_mouseMoved)
                {
                    // if the mouse was pressed but never moved, just attempt change selection
                    _mouseDown = false;
                    SetCurrentSelectedItem(e.Source as UIElement);
                }
                else
                {
                    // Re-picks the child nearest center first, so the fling distance is measured
                    // from that child's current X.
                    UpdateCenterElement();
                    _animateAfterRelease = true;

                    Point pointOfSelectedItem =
                        (Point)InternalChildren[SelectedItem].GetValue(ChildLocationProperty);

                    // Small final movement: the distance equals the child's X minus the center, so
                    // the animation just snaps it back. Example: X 760, center 700 gives 60.
                    if (Math.Abs(_mouseMoveDiff) < 5)
                    {
                        _distanceToTravel = -(_centerOffset - pointOfSelectedItem.X);
                    }
                    else if (Math.Abs(_mouseMoveDiff) <= 85)
                    {
                        // Medium movement flings two widths if a child is narrower than 170,
                        // otherwise one width. Either way it is corrected by the child's offset
                        // from center. Example: width 100, direction 1, X 700 gives 200.
                        if (ChildSize.Width * .5 < 85)
                        {
                            _distanceToTravel =
                                (_direction * (ChildSize.Width * 2)) -
                                (_centerOffset - (pointOfSelectedItem.X));
                        }
                        else
                        {
                            _distanceToTravel =
                                _direction * ChildSize.Width - (_centerOffset - pointOfSelectedItem.X);
                            
                        }
                    }
                    else if (Math.Abs(_mouseMoveDiff) <= 165)
                    {
                        // Larger movement flings about half the ring. Convert.ToInt32 rounds
                        // halves to even, so 5 children give 2.5, which rounds to 2 widths.
                        _distanceToTravel =
                            Convert.ToInt32(_direction * (InternalChildren.Count * .5)) * ChildSize.Width -
                            (_centerOffset - pointOfSelectedItem.X);
                    }
                    else
                    {
                        // Fastest movement flings about one and a quarter turns. Example: 10
                        // children give 12.5, which rounds to 12 widths.
                        _distanceToTravel =
                            Convert.ToInt32(_direction * InternalChildren.Count * 1.25) * ChildSize.Width -
                            (_centerOffset - pointOfSelectedItem.X);

                    }
                }

                // Clears the per-drag state so the next press starts fresh and the per-frame
                // handler switches to release animation.
                _mouseDown = false;
                _previousLoc = null;
                _currentLoc = null;
                _mouseMoved = false;
                _numRenderingTicks = 0;
                _totalDistance = 0;
                _maxDistance = 0;
            }
        }

        /// <summary>
        /// Treats leaving the panel with the button down like a release after movement, using the
        /// same fling rules, but never as a click.
        /// </summary>
        private void TouchScroller_MouseLeave(object sender, MouseEventArgs e)
        {
            _verticalOffset = 0;
            
            if (_itemMouseIsOver != null && _itemMouseIsOver.ReadLocalValue(ChildLocationProperty) != DependencyProperty.UnsetValue)
            {
                _itemMouseIsOver.SetValue(
                    ChildLocationProperty, 
                    new Point(((Point)_itemMouseIsOver.ReadLocalValue(ChildLocationProperty)).X, 0));
            }
            if (_mouseDown)
            {
                UpdateCenterElement();
                _animateAfterRelease = true;
                Point pointOfSelectedItem =
                    (Point)InternalChildren[SelectedItem].GetValue(ChildLocationProperty);

                if (Math.Abs(_mouseMoveDiff) < 5)
                {
                    _distanceToTravel = -(_centerOffset - pointOfSelectedItem.X);
                }
                else if (Math.Abs(_mouseMoveDiff) <= 85)
                {
                    if (ChildSize.Width * .5 < 85)
                    {
                        _distanceToTravel =
                            (_direction * (ChildSize.Width * 2)) -
                            (_centerOffset - pointOfSelectedItem.X);
                    }
                    else
                    {
                        _distanceToTravel =
                            _direction * ChildSize.Width - (_centerOffset - pointOfSelectedItem.X);
                        
                    }
                }
                else if (Math.Abs(_mouseMoveDiff) <= 165)
                {
                    _distanceToTravel =
                        Convert.ToInt32(_direction * (InternalChildren.Count * .5)) * ChildSize.Width -
                        (_centerOffset - pointOfSelectedItem.X);
                }
                else
                {
                    _distanceToTravel =
                        Convert.ToInt32(_direction * InternalChildren.Count * 1.25) * ChildSize.Width -
                        (_centerOffset - pointOfSelectedItem.X);

                }

                _mouseDown = false;
                _previousLoc = null;
                _currentLoc = null;
                _mouseMoved = false;
                _numRenderingTicks = 0;
                _totalDistance = 0;
                _maxDistance = 0;
            }
        }

        /// <summary>
        /// Fixes the layout geometry and places every child in a ring around the selected one,
        /// setting both current and target locations. This puts the carousel at rest with the
        /// selected child centered.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The width is fixed at 1600, independent of availableSize.
            _visibleWidth = 1600;
            // Example: width 200 gives 800 - 100 = 700, then CenterOffset is subtracted.
            _centerOffset = _visibleWidth * .5 - ChildSize.Width * .5;
            _centerOffset -= CenterOffset;

            _terminalVelocity = ChildSize.Width * 2;

            if (InternalChildren.Count > 0)
            {
                // The selection falls back to 0 if children were removed since it was set.
                if (_selectedItem >= InternalChildren.Count)
                {
                    _selectedItem = 0;
                }

                // Example: 1600 / 200 + 1 = 9, so scrolling needs at least 9 children.
                int numberOfWholeItemsThatCanFit = (int)(_visibleWidth / ChildSize.Width) + 1;

                if (numberOfWholeItemsThatCanFit <= InternalChildren.Count)
                {
                    _allowScrolling = true;
                }
                else
                {
                    _allowScrolling = false;
                    _nonScrollingHorizontalDistanceTraveled = 0;

                    // With an even count there is no middle child, so the row shifts half a width
                    // to center the group as a whole.
                    if (InternalChildren.Count % 2 == 0)
                    {
                        _centerOffset -= (ChildSize.Width * .5);
                    }

                    // The wrap limit shrinks to cover only these children. Example: 4 children of
                    // width 200 and center 600 give 600 + 400 = 1000.
                    _visibleWidth = _centerOffset + (InternalChildren.Count * ChildSize.Width * .5);
                }

                Point loc = new Point(0, 0);
                Point wrapLoc = new Point(0, 0);

                loc.X = _centerOffset;
                InternalChildren[SelectedItem].SetValue(ChildLocationProperty, loc);
                InternalChildren[SelectedItem].SetValue(ChildTargetLocationProperty, loc);
                InternalChildren[SelectedItem].Measure(ChildSize);

                for (int i = 0; i < InternalChildren.Count; i++)
                {
                    if (i != SelectedItem)
                    {
                        int dist;

                        var child = InternalChildren[i];

                        // Ring distance to the right of the selected child. Example: with 5
                        // children and index 3 selected, child 4 is 1 step and child 1 is 5 - 3 +
                        // 1 = 3 steps.
                        if (i > SelectedItem)
                        {
                            dist = i - SelectedItem;
                        }
                        else
                        {
                            dist = InternalChildren.Count - SelectedItem + i;
                        }

                        double final = loc.X + (dist * ChildSize.Width);

                        // Children that would pass the limit wrap to the left. Example: 10
                        // children, center 700, distance 9 gives 2500 > 1600, so the child sits 1
                        // width left, at 500.
                        if (final > _visibleWidth)
                        {
                            int numOfItemsWrapped = InternalChildren.Count - dist;
                            double amount = ChildSize.Width * numOfItemsWrapped;
                            wrapLoc.X = loc.X - amount;
                            child.SetValue(ChildLocationProperty, wrapLoc);
                            child.SetValue(ChildTargetLocationProperty, wrapLoc);
                        }
                        else
                        {
                            wrapLoc.X = final;
                            child.SetValue(ChildLocationProperty, wrapLoc);
                            child.SetValue(ChildTargetLocationProperty, wrapLoc);
                        }

                        child.Measure(ChildSize);
                    }
                }
            }

            // Reports the fixed width and one child's height.
            return new Size(_visibleWidth, ChildSize.Height);
        }

        /// <summary>
        /// Places each child at its current location with ChildSize. Measure gives every child a
        /// local location whenever children exist.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(
                    new Rect((Point)child.ReadLocalValue(ChildLocationProperty), ChildSize));
            }
            return finalSize;
        }

        /// <summary>
        /// Finds the child whose location lies within half a width of the center and makes it the
        /// selection. It then recomputes ring targets for all children, leaving current locations
        /// for the animation to move. If no child qualifies, nothing changes.
        /// </summary>
        private void UpdateCenterElement()
        {
            for (int i = 0; i < InternalChildren.Count; i++)
            {
                Point loc = (Point)InternalChildren[i].GetValue(ChildLocationProperty);

                // Example: center 700, width 200 accepts X strictly between 600 and 800.
                if (Math.Abs(loc.X - _centerOffset) < ChildSize.Width * .5)
                {
                    _selectedItem = i;

                    InternalChildren[SelectedItem].SetValue(ChildTargetLocationProperty,
                        new Point(_centerOffset, 0));
                    Point wrapLoc = new Point(0, 0);

                    for (int ctr = 0; ctr < InternalChildren.Count; ctr++)
                    {
                        if (ctr != SelectedItem)
                        {
                            int dist;

                            var child = InternalChildren[ctr];

                            if (ctr > SelectedItem)
                            {
                                dist = ctr - SelectedItem;
                            }
                            else
                            {
                                dist = InternalChildren.Count - SelectedItem + ctr;
                            }

                            // Targets are measured from the center slot, not the selected child's
                            // current X, so children aim for their resting ring positions.
                            double final = _centerOffset + (dist * ChildSize.Width);

                            if (final > _visibleWidth)
                            {
                                int numOfItemsWrapped = InternalChildren.Count - dist;
                                double amount = ChildSize.Width * numOfItemsWrapped;
                                wrapLoc.X = _centerOffset - amount;
                                child.SetValue(ChildTargetLocationProperty, wrapLoc);
                            }
                            else
                            {
                                wrapLoc.X = final;
                                child.SetValue(ChildTargetLocationProperty, wrapLoc);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves children one frame toward their targets. While dragging it eases the selected
        /// child by FrictionBeforeRelease. After release it spends _distanceToTravel, capped per
        /// frame. Every other child is laid out at whole widths from the selected one, with
        /// wrapping.
        /// </summary>
        private void UpdateElementPositions()
        {
            #region While Mouse Button Is Down

            if (_mouseDown)
            {
                if (_itemMouseIsOver != null)
                {
                    Point mouseLoc = (Point)_itemMouseIsOver.GetValue(ChildLocationProperty);
                    if (mouseLoc.Y > _verticalOffset)
                    {
                        // Both branches set the pressed child's Y equal to the vertical offset.
                        mouseLoc.Y -= Math.Abs(mouseLoc.Y - _verticalOffset);
                    }
                    else
                    {
                        mouseLoc.Y += Math.Abs(mouseLoc.Y - _verticalOffset);
                    }

                    _itemMouseIsOver.SetValue(ChildLocationProperty, mouseLoc);
                }

                Point loc = (Point)InternalChildren[SelectedItem].GetValue(ChildLocationProperty);
                Point target = (Point)InternalChildren[SelectedItem].GetValue(ChildTargetLocationProperty);

                double dist = Math.Abs(loc.X - target.X);

                // Within one unit of the target, the selected child stays where it is and the
                // others are not relaid out this frame.
                if (dist > 1)
                {
                    if (loc.X > target.X)
                    {
                        // Example: location 700, target 600, friction 0.4 gives 660.
                        loc.X -= (dist * FrictionBeforeRelease);
                    }
                    else
                    {
                        loc.X += (dist * FrictionBeforeRelease);
                    }

                    InternalChildren[SelectedItem].SetValue(ChildLocationProperty, loc);

                    Point wrapLoc;

                    for (int i = 0; i < InternalChildren.Count; i++)
                    {
                        wrapLoc = new Point(0, 0);

                        if (i != SelectedItem)
                        {
                            int index;

                            var child = InternalChildren[i];
                            // Keeps each child's own Y, so a lifted child stays lifted while the
                            // row moves.
                            wrapLoc.Y = ((Point)child.ReadLocalValue(ChildLocationProperty)).Y;

                            if (i > SelectedItem)
                            {
                                index = i - SelectedItem;
                            }
                            else
                            {
                                index = InternalChildren.Count - SelectedItem + i;
                            }

                            double final = loc.X + (index * ChildSize.Width);

                            // The even-count, non-scrolling layout needs a limit half a width
                            // wider for the wrap test. It is widened here and restored after each
                            // child so the shared field is unchanged.
                            if (!_allowScrolling && InternalChildren.Count % 2 == 0)
                            {
                                _visibleWidth += ChildSize.Width * .5;
                            }


                            // A wrapped child also gets its target moved, so it does not animate
                            // back across the row.
                            if (final > _visibleWidth)
                            {
                                int numOfItemsWrapped = InternalChildren.Count - index;
                                double amount = ChildSize.Width * numOfItemsWrapped;
                                wrapLoc.X = loc.X - amount;
                                child.SetValue(ChildLocationProperty, wrapLoc);
                                child.SetValue(ChildTargetLocationProperty, wrapLoc);
                            }
                            else
                            {
                                wrapLoc.X = final;
                                child.SetValue(ChildLocationProperty, wrapLoc);
                            }

                            if (!_allowScrolling && InternalChildren.Count % 2 == 0)
                            {
                                _visibleWidth -= ChildSize.Width * .5;
                            }
                        }
                    }
                    return;
                }
            }
                
            #endregion
                
            #region After Mouse Is Released

            else if (_animateAfterRelease)
            {
                // Animation ends once less than one unit remains.
                if (Math.Abs(_distanceToTravel) > 1)
                {
                    double amountToMove = _distanceToTravel * FrictionAfterRelease;

                    // Example: distance 8000 at 0.075 gives 600, which is capped to 400 for a
                    // width of 200. The remainder then drops by 400.
                    if (Math.Abs(amountToMove) > _terminalVelocity)
                    {
                        amountToMove = Math.Sign(amountToMove) * _terminalVelocity;
                        _distanceToTravel -= amountToMove;
                    }
                    else
                    {
                        _distanceToTravel -= amountToMove;
                    }

                    Point pointOfSelectedItem =
                        (Point)InternalChildren[SelectedItem].GetValue(ChildLocationProperty);

                    // A lifted pressed child sinks halfway to the baseline each frame; any other
                    // selected child is set straight to Y 0.
                    if (_itemMouseIsOver == InternalChildren[SelectedItem] &&
                        Math.Abs(pointOfSelectedItem.Y) > .5)
                    {
                        pointOfSelectedItem.Y -= pointOfSelectedItem.Y * .5;
                    }
                    else
                    {
                        pointOfSelectedItem.Y = 0;
                    }

                    Point targetLoc =
                        (Point)InternalChildren[SelectedItem].GetValue(ChildTargetLocationProperty);

                    pointOfSelectedItem.X -= amountToMove;

                    // The selected child's location is written only when it is not already on its
                    // target.
                    if (pointOfSelectedItem.X != targetLoc.X)
                    {
                        InternalChildren[SelectedItem].SetValue(ChildLocationProperty,
                            pointOfSelectedItem);
                    }

                    Point wrapLoc;

                    for (int i = 0; i < InternalChildren.Count; i++)
                    {
                        wrapLoc = new Point(0, 0);

                        if (i != SelectedItem)
                        {
                            int index;

                            var child = InternalChildren[i];
                            var selectedItemLoc = (Point)InternalChildren[SelectedItem].GetValue(ChildLocationProperty);


                            if (_itemMouseIsOver == child && Math.Abs(pointOfSelectedItem.Y) > .5)
                            {
                                wrapLoc.Y = selectedItemLoc.Y - (selectedItemLoc.Y * .5);
                            }

                            Point targetLocation =
                                (Point)InternalChildren[SelectedItem].GetValue(ChildTargetLocationProperty);

                            // Other children are repositioned only while the selected child is off
                            // its target, so a settled row is not rewritten.
                            if (selectedItemLoc.X != targetLocation.X)
                            {
                                if (i > SelectedItem)
                                {
                                    index = i - SelectedItem;
                                }
                                else
                                {
                                    index = InternalChildren.Count - SelectedItem + i;
                                }

                                double final = pointOfSelectedItem.X + (index * ChildSize.Width);

                                if (!_allowScrolling && InternalChildren.Count % 2 == 0)
                                {
                                    _visibleWidth += ChildSize.Width * .5;
                                }

                                if (final > _visibleWidth)
                                {
                                    int numOfItemsWrapped = InternalChildren.Count - index;
                                    double amount = ChildSize.Width * numOfItemsWrapped;
                                    wrapLoc.X = pointOfSelectedItem.X - amount;
                                    child.SetValue(ChildLocationProperty, wrapLoc);
                                    child.SetValue(ChildTargetLocationProperty, wrapLoc);
                                }
                                else
                                {
                                    wrapLoc.X = final;
                                    child.SetValue(ChildLocationProperty, wrapLoc);
                                }

                                if (!_allowScrolling && InternalChildren.Count % 2 == 0)
                                {
                                    _visibleWidth -= ChildSize.Width * .5;
                                }
                            }
                        }
                    }
                    return;
                }
                else
                {
                    // Once the distance is used up, this path stops running until a new fling or
                    // SelectedItem change.
                    _animateAfterRelease = false;
                }
            }
                
            #endregion
        }

        /// <summary>
        /// Clears the child's attached points, removes it, keeps the selection index in range (an
        /// empty panel gives 0), then recomputes targets for the remaining children.
        /// </summary>
        public void RemoveItem(FrameworkElement ItemToRemove)
        {
            ItemToRemove.SetValue(ChildLocationProperty, DependencyProperty.UnsetValue);
            ItemToRemove.SetValue(ChildTargetLocationProperty, DependencyProperty.UnsetValue);

            InternalChildren.Remove(ItemToRemove);

            if (SelectedItem >= InternalChildren.Count)
            {
                _selectedItem--;
            }

            if (SelectedItem == -1)
            {
                _selectedItem = 0;
            }

            UpdateCenterElement();
        }

        /// <summary>
        /// Inserts at the index of the last child left of the center slot; if none is found, or
        /// that index is 0, it appends. Children with no local location are skipped.
        /// </summary>
        public void AddToVirtualLeft(FrameworkElement ItemToAdd)
        {
            int gointo = 0;
            double checkIfLeft = _centerOffset;

            for (int ctr = 0; ctr < InternalChildren.Count; ctr++)
            {
                if (InternalChildren[ctr].ReadLocalValue(ChildLocationProperty) == DependencyProperty.UnsetValue)
                {
                    continue;
                }
                double xposition = ((Point) InternalChildren[ctr].ReadLocalValue(ChildLocationProperty)).X;

                if (xposition < checkIfLeft)
                {
                    gointo = ctr;
                }
            }

            if (gointo==0)
            {
                InternalChildren.Add(ItemToAdd);
            }
            else
            {
                InternalChildren.Insert(gointo, ItemToAdd);
            }
        }
        /// <summary>
        /// Inserts at the index of the last child one full width or more right of the center slot;
        /// if none is found, or that index is 0, it appends.
        /// </summary>
        public void AddToVirtualRight(FrameworkElement ItemToAdd)
        {
            int gointo = 0;
            double checkIfRight = _centerOffset;

            for (int ctr = 0; ctr < InternalChildren.Count; ctr++)
            {
                if (InternalChildren[ctr].ReadLocalValue(ChildLocationProperty) == DependencyProperty.UnsetValue)
                {
                    continue;
                }
                double xposition = ((Point) InternalChildren[ctr].ReadLocalValue(ChildLocationProperty)).X;

                if (xposition >= (checkIfRight + ChildSize.Width))
                {
                    gointo = ctr;
                }
            }

            if (gointo==0)
            {
                InternalChildren.Add(ItemToAdd);
            }
            else
            {
                InternalChildren.Insert(gointo, ItemToAdd);
            }
        }

        /// <summary>
        /// AffectsParentArrange makes every location change re-arrange the panel, which is what
        /// makes the per-frame moves visible.
        /// </summary>
        private static readonly DependencyProperty ChildLocationProperty =
            DependencyProperty.RegisterAttached("ChildLocation",
                typeof(Point), typeof(TouchScroller),
                new FrameworkPropertyMetadata(new Point(), FrameworkPropertyMetadataOptions.AffectsParentArrange));

        public static void SetChildLocation(UIElement element, Point point)
        {
            element.SetValue(ChildLocationProperty, point);
        }

        public static Point GetChildLocation(UIElement element)
        {
            return (Point)element.GetValue(ChildLocationProperty);
        }

        /// <summary>
        /// Target changes do not affect layout; only the animation reads them.
        /// </summary>
        private static readonly DependencyProperty ChildTargetLocationProperty =
            DependencyProperty.RegisterAttached("ChildTargetLocation",
                typeof(Point), typeof(TouchScroller));

        public static void SetChildTargetLocation(UIElement element, Point point)
        {
            element.SetValue(ChildTargetLocationProperty, point);
        }

        public static Point GetChildTargetLocation(UIElement element)
        {
            return (Point)element.GetValue(ChildTargetLocationProperty);
        }

        /// <summary>
        /// Used as both the measure and the arrange size of every child, and as the step between
        /// neighbouring children.
        /// </summary>
        public static readonly DependencyProperty ChildSizeProperty =
            DependencyProperty.Register("ChildSize",
                typeof(Size), typeof(TouchScroller),
                new FrameworkPropertyMetadata(new Size(200, 200)));

        public Size ChildSize
        {
            get { return (Size)GetValue(ChildSizeProperty); }
            set { SetValue(ChildSizeProperty, value); }
        }
        
        /// <summary>
        /// Shifts the rest slot left by this many units from the middle of the fixed width.
        /// </summary>
        public static readonly DependencyProperty CenterOffsetProperty =
            DependencyProperty.Register("CenterOffset",
                typeof(int), typeof(TouchScroller),
                new FrameworkPropertyMetadata(0));

        public int CenterOffset
        {
            get { return (int)GetValue(CenterOffsetProperty); }
            set { SetValue(CenterOffsetProperty, value); }
        }

        /// <summary>
        /// Static, so it holds the last value set by any instance.
        /// </summary>
        public static bool Scrolling;
        public static readonly DependencyProperty IsScrollingProperty =
            DependencyProperty.Register("IsScrolling",
                typeof(bool), typeof(TouchScroller),
                new FrameworkPropertyMetadata(false));

        public bool IsScrolling
        {
            get { return (bool)GetValue(IsScrollingProperty); }
            set
            {
                SetValue(IsScrollingProperty, value);
                if (value)
                {
                    Scrolling = true;
                }
                else
                {
                    Scrolling = false;
                }
            }
        }
            
        /// <summary>
        /// Vertical drag, in units, required before the pressed child follows the cursor
        /// vertically.
        /// </summary>
        public static readonly DependencyProperty VerticalMotionThresholdProperty =
            DependencyProperty.Register("VerticalMotionThreshold",
                typeof(double), typeof(TouchScroller),
                new FrameworkPropertyMetadata(40d));

        public double VerticalMotionThreshold
        {
            get { return (double)GetValue(VerticalMotionThresholdProperty); }
            set { SetValue(VerticalMotionThresholdProperty, value); }
        }
        
        public static readonly DependencyProperty RespondToVerticalMotionProperty =
            DependencyProperty.Register("RespondToVerticalMotion",
                typeof(bool), typeof(TouchScroller),
                new FrameworkPropertyMetadata(true));

        public bool RespondToVerticalMotion
        {
            get { return (bool)GetValue(RespondToVerticalMotionProperty); }
            set { SetValue(RespondToVerticalMotionProperty, value); }
        }
        
        /// <summary>
        /// Fraction of the remaining fling distance moved per frame after release.
        /// </summary>
        public static readonly DependencyProperty FrictionAfterReleaseProperty =
            DependencyProperty.Register("FrictionAfterRelease",
                typeof(double), typeof(TouchScroller),
                new FrameworkPropertyMetadata(.075));

        public double FrictionAfterRelease
        {
            get { return (double)GetValue(FrictionAfterReleaseProperty); }
            set { SetValue(FrictionAfterReleaseProperty, value); }
        }
        
        /// <summary>
        /// Fraction of the gap to the target closed per frame while dragging.
        /// </summary>
        public static readonly DependencyProperty FrictionBeforeReleaseProperty =
            DependencyProperty.Register("FrictionBeforeRelease",
                typeof(double), typeof(TouchScroller),
                new FrameworkPropertyMetadata(.4));

        public double FrictionBeforeRelease
        {
            get { return (double)GetValue(FrictionBeforeReleaseProperty); }
            set { SetValue(FrictionBeforeReleaseProperty, value); }
        }

        public static readonly DependencyProperty MotionStopThresholdProperty =
            DependencyProperty.Register("MotionStopThreshold",
                typeof(double), typeof(TouchScroller),
                new FrameworkPropertyMetadata(1d));

        public double MotionStopThreshold
        {
            get { return (double)GetValue(MotionStopThresholdProperty); }
            set { SetValue(MotionStopThresholdProperty, value); }
        }

        /// <summary>
        /// When false, clicks and SetCurrentSelectedItem do not change the selection.
        /// </summary>
        public static readonly DependencyProperty CenterUponSelectionProperty =
            DependencyProperty.Register("CenterUponSelection",
                typeof(bool), typeof(TouchScroller),
                new FrameworkPropertyMetadata(true));

        public bool CenterUponSelection
        {
            get { return (bool) GetValue(CenterUponSelectionProperty); }
            set { SetValue(CenterUponSelectionProperty, value); }
        }
    }
}
