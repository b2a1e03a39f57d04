/*
 * Turns the per-date event lists of an EventPerDateEx into WPF visuals for printing.
 * GetPrintVisual builds one white Canvas per page, with a header, up to two event columns, a notes
 * box and a footer, and keeps adding pages until every date has been consumed. Each column is
 * filled by GetEventForPage, which walks the dates from a saved position and asks the
 * onGetEventHeight handler for each event's height to decide what still fits. That position lives
 * in fields, so one date's events can split across columns and pages, and calls must run in order
 * on a single instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using BelreRio.Objects;



namespace BelreRioCalendar.Objects
{
    public class PrintEventPerDate
    {
        /// <summary>
        /// Only stores the source lists and the printable size; no layout or position change
        /// happens until GetPrintVisual runs.
        /// </summary>
        public PrintEventPerDate(EventPerDateEx _eventPerDateEx, Size PrintableArea)
        {
            this.eventPerDateEx = _eventPerDateEx;
            this.sizePrintableArea = PrintableArea;
        }


        private EventPerDateEx eventPerDateEx;
        /// <summary>
        /// Index in EventList of the next date to print. GetEventForPage advances it and resets it
        /// only when called with Index 0.
        /// </summary>
        private int PrintIndex;
        /// <summary>
        /// Position in the current date's lstEvents where the next column resumes; nonzero only
        /// right after a date was split.
        /// </summary>
        private int PrintIndexOffSet;
        /// <summary>
        /// Number of events already placed from the current date, summed across columns, so a
        /// second split still gives the offset from the date's first event.
        /// </summary>
        private int CurrentLimit;

        /// <summary>
        /// The date index seen by the previous fill; when it equals PrintIndex, that date is being
        /// resumed and CurrentLimit keeps counting.
        /// </summary>
        private int PrevPrintIndex;
        public Size sizePrintableArea;

        //Canvas
        private int intCanvasMargin = 0;
        private int intCanvasLeftMargin = 0;
        private int intListBoxMargin = 0;

        private double doubleCanvasWidth;
        private double doubleCanvasHeight;

        //Subsequent Page Properties

        private int intSubsequentPageMargin = 100;
        private int intSubsequentPageAddFactor = 15;

        /// <summary>
        /// Subtracted from the printable height for the column list boxes (100), for the fill
        /// budget passed to GetEventForPage (130) and for the notes box (140).
        /// </summary>
        private int intLstBoxHeightFactor = 100;

        //Footer
        private int intFooterLeftMargin = 670;

        //View Factors
        private double doubletCanvasWidthFactor = 20;

        private double doubleCanvasHeightFactor = 80;

        /// <summary>
        /// USeD IN WEEKVIEW PRINTING
        /// </summary>
        /// <returns></returns>
        public List<Visual> GetPrintVisual()
        {
            List<Visual> lstVisuals = new List<Visual>();

            ListBox lstBxHeaders = null;
            ListBox lstBxEvents1 = null;
            ListBox lstBxEvents2 = null;
            ListBox lstBxNotes = null;
            ListBox lstBxFooter = null;

            StackPanel _stackPanel = null;

            Canvas _upLevelCanvas = null;

            // Styles and templates are looked up once per call, before the page loop, and the same
            // instances are shared by every page.
            Style PrintHeaderstyle = Application.Current.FindResource("PrintHeaderKey") as Style;
            Style PrintEventsstyle1 = Application.Current.FindResource("PrintEventsKeyForCol1") as Style;
            Style PrintEventsstyle2 = Application.Current.FindResource("PrintEventsKeyForCol2") as Style;
            Style PrintNotesstyle = Application.Current.FindResource("PrintNotesKey") as Style;
            Style PrintFooterstyle = Application.Current.FindResource("PrintFooterKey") as Style;
            DataTemplate template = Application.Current.FindResource("EventDataTemplateForSingleDayEvent") as DataTemplate;
            DataTemplate eventDataTemplateForWeekView = Application.Current.FindResource("eventDataTemplateForWeekView") as DataTemplate;

            try
            {
                if (eventPerDateEx != null && eventPerDateEx.EventList != null)
                {
                    // Each pass builds one page, and the loop ends once GetEventForPage has moved
                    // PrintIndex past the last date. Each fill that starts on a date places at
                    // least one event, and empty dates are skipped, so every pass makes progress.
                    while (PrintIndex < eventPerDateEx.EventList.Count)
                    {

                        _upLevelCanvas = new Canvas();
                        lstBxHeaders = new ListBox();
                        lstBxHeaders.Style = PrintHeaderstyle;
                        lstBxHeaders.Margin = new Thickness(32, 48, 0, 0);
                        _upLevelCanvas.Children.Add(lstBxHeaders);
                        _upLevelCanvas.Background = Brushes.White;

                        //Empty Events ListBox
                        lstBxEvents1 = new ListBox();
                        lstBxEvents1.Height = sizePrintableArea.Height - intLstBoxHeightFactor;
                        // Column width is a third of the width left after a 100-unit margin, plus
                        // 15. For a width of 800 this is 700 / 3 + 15 ≈ 248.3.
                        lstBxEvents1.Width = (sizePrintableArea.Width - intSubsequentPageMargin) / 3 + intSubsequentPageAddFactor;
                        lstBxEvents1.Background = Brushes.White;

                        lstBxEvents1.Margin = new Thickness(32, intListBoxMargin, 0, 0);

                        lstBxEvents1.Style = PrintEventsstyle1;


                        // A nonzero Index keeps PrintIndex from being reset. The fill budget
                        // becomes Height - 130 + 20, for example 890 for a height of 1000.
                        lstBxEvents1.ItemsSource = this.GetEventForPage(2, sizePrintableArea.Height - (intLstBoxHeightFactor + 30));

                        lstBxEvents2 = new ListBox();
                        lstBxEvents2.Height = sizePrintableArea.Height - intLstBoxHeightFactor;
                        lstBxEvents2.Width = (sizePrintableArea.Width - intSubsequentPageMargin) / 3 + intSubsequentPageAddFactor;
                        lstBxEvents2.Background = Brushes.White;

                        lstBxEvents2.Margin = new Thickness(10, intListBoxMargin, 0, 0);

                        lstBxEvents2.Style = PrintEventsstyle2;
                        // The same call again continues exactly where the first column stopped,
                        // possibly in the middle of a date, so the two columns read in order.
                        lstBxEvents2.ItemsSource = this.GetEventForPage(2, sizePrintableArea.Height - (intLstBoxHeightFactor + 30));

                        // The day view uses the single-day event template; any other loaded view
                        // gets the week-view template.
                        if (BelreRio.CommonControls.Common.CurrentLoadedView.ToLowerInvariant() == "dayview")
                        {
                            lstBxEvents1.ItemTemplate = template;
                            lstBxEvents2.ItemTemplate = template;
                        }
                        else
                        {
                            lstBxEvents1.ItemTemplate = eventDataTemplateForWeekView;
                            lstBxEvents2.ItemTemplate = eventDataTemplateForWeekView;
                        }

                        lstBxEvents1.HorizontalAlignment = HorizontalAlignment.Center;
                        lstBxEvents1.VerticalAlignment = VerticalAlignment.Top;

                        lstBxEvents2.HorizontalAlignment = HorizontalAlignment.Center;
                        lstBxEvents2.VerticalAlignment = VerticalAlignment.Top;

                        _stackPanel = new StackPanel();
                        _stackPanel.Background = Brushes.White;
                        _stackPanel.Orientation = Orientation.Horizontal;
                        _stackPanel.Children.Add(lstBxEvents1);

                        // The second column joins the page only if it received events. Otherwise
                        // its width is set to 0, so the notes box takes that space.
                        if (lstBxEvents2.Items.Count > 0)
                            _stackPanel.Children.Add(lstBxEvents2);
                        else
                            lstBxEvents2.Width = 0;

                        lstBxNotes = new ListBox();
                        lstBxNotes.Style = PrintNotesstyle;

                        lstBxNotes.HorizontalAlignment = HorizontalAlignment.Right;
                        lstBxNotes.VerticalAlignment = VerticalAlignment.Top;

                        // Notes get the width left after 60 units and both columns. With a width
                        // of 800 and two columns this is 800 - 60 - 496.7 ≈ 243.3; with only the
                        // first column it is about 491.7.
                        lstBxNotes.Width = sizePrintableArea.Width - 60 - (lstBxEvents1.Width + lstBxEvents2.Width);
                        lstBxNotes.Background = Brushes.White;
                        lstBxNotes.Margin = new Thickness(10, intListBoxMargin, 0, 0);
                        lstBxNotes.Height = sizePrintableArea.Height - (intLstBoxHeightFactor + 40);
                        _stackPanel.Children.Add(lstBxNotes);

                        _stackPanel.Margin = new Thickness(0, 108, 0, 0);
                        _stackPanel.Background = Brushes.White;
                        _upLevelCanvas.Children.Add(_stackPanel);

                        lstBxFooter = new ListBox();
                        lstBxFooter.Style = PrintFooterstyle;
                        lstBxFooter.Background = Brushes.White;

                        // The footer sits 727 units from the left and 40 above the printable
                        // height, for example at top 960 for a height of 1000.
                        lstBxFooter.Margin = new Thickness(intFooterLeftMargin + 57, sizePrintableArea.Height - (intLstBoxHeightFactor - 60), 0, 0);
                        _upLevelCanvas.Children.Add(lstBxFooter);

                        _upLevelCanvas.Margin = new Thickness(intCanvasLeftMargin, intCanvasMargin, 0, intCanvasMargin);

                        this.doubleCanvasWidth = sizePrintableArea.Width;
                        // The page canvas is 15 units taller than the printable height.
                        this.doubleCanvasHeight = sizePrintableArea.Height + 15; 

                        // Runs layout on the detached canvas at page size so its children have
                        // sizes before the visual is printed.
                        _upLevelCanvas.Arrange(new Rect(new Size(doubleCanvasWidth, doubleCanvasHeight)));
                        _upLevelCanvas.Measure(new Size(doubleCanvasWidth, doubleCanvasHeight));
                        _upLevelCanvas.UpdateLayout();

                        lstVisuals.Add(_upLevelCanvas);
                    }

                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, and the pages built so far are still returned.
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }

            return lstVisuals;
        }

        /// <summary>
        /// Used in WeekView PRINTING
        /// </summary>
        /// <param name="Index"></param>
        /// <returns></returns>
        public List<EventPerDates> GetEventForPage(int Index, double TotalSize)
        {

            List<EventPerDates> lstEventPerDates = new List<EventPerDates>();
            try
            {
                // Index 0 restarts from the first date and takes 130 from the budget; any other
                // Index keeps the saved position and adds 20 to the budget.
                if (Index == 0)
                {
                    TotalSize -= 130;
                    PrintIndex = 0;
                }
                else
                {
                    TotalSize += 20;
                }

                double dUsedHeight = 0;
                double dEventHeight = 0;

                EventPerDates eventPerDatesToAdd;
                EventPerDates eventPerDatesDates;
                EventPerDates eventPerDatesOld;

                bool _enough = false;

                if (eventPerDateEx != null && eventPerDateEx.EventList != null)
                {
                    // Every pass ends with PrintIndex++, so index and PrintIndex stay equal
                    // throughout the loop; dates with no events are simply passed over.
                    for (int index = PrintIndex; index < eventPerDateEx.EventList.Count; index++)
                    {
                        
                        eventPerDatesDates = eventPerDateEx.EventList[index];

                        if (eventPerDatesDates.lstEvents.Count > 0)
                        {

                            // The per-date count resets only when starting a date not resumed from
                            // the previous fill. When PrevPrintIndex equals PrintIndex, the date
                            // was split and CurrentLimit keeps its count.
                            if (index != PrintIndex || PrevPrintIndex != PrintIndex)
                                CurrentLimit = 0;
                            PrevPrintIndex = PrintIndex;

                            eventPerDatesOld = new EventPerDates();
                            eventPerDatesOld.EventDate = eventPerDatesDates.EventDate;
                            // Takes the events not yet printed: 10 events with offset 4 give the 6
                            // starting at position 4. The EventObject instances themselves are
                            // shared, not copied.
                            eventPerDatesOld.lstEvents = eventPerDatesDates.lstEvents.GetRange(PrintIndexOffSet, (eventPerDatesDates.lstEvents.Count - PrintIndexOffSet));


                            eventPerDatesToAdd = new EventPerDates();
                            eventPerDatesToAdd.EventDate = eventPerDatesDates.EventDate;
                            foreach (EventObject Event in eventPerDatesOld.lstEvents)
                            {
                                // With no handler attached the height stays 0, so every event fits
                                // and no date is ever split.
                                if (this.onGetEventHeight != null)
                                    dEventHeight = this.onGetEventHeight(Event);

                                // An event is added if it fits. The dUsedHeight == 0 test always
                                // admits the first event of a column, even when it alone exceeds
                                // the budget.
                                if ((dUsedHeight + dEventHeight) < TotalSize || dUsedHeight == 0)
                                {
                                    dUsedHeight += dEventHeight;
                                    dEventHeight = 0;

                                    eventPerDatesToAdd.lstEvents.Add(Event);
                                    CurrentLimit++;
                                    // Cleared after each placement, so a date that is fully used
                                    // leaves the next date starting at offset 0.
                                    PrintIndexOffSet = 0;
                                }
                                else
                                {
                                    // For example, if 4 of a date's 10 events fit, the offset
                                    // becomes 4; the next column starts at event 4, and if 3 more
                                    // fit there, CurrentLimit reaches 7 and the offset becomes 7.
                                    // If nothing from this date fit, the offset stays 0 and the
                                    // whole date starts the next column.
                                    if (CurrentLimit != 0)
                                    {
                                        PrintIndexOffSet = CurrentLimit;
                                        // The flag is written on the shared EventObject, so it
                                        // stays set on that event in EventList as well.
                                        eventPerDatesToAdd.lstEvents[eventPerDatesToAdd.lstEvents.Count - 1].IsLastEventInList = true;
                                    }
                                    else
                                        PrintIndexOffSet = 0;
                                    _enough = true;
                                    break;
                                }
                            }

                            if (eventPerDatesToAdd.lstEvents.Count > 0)
                                lstEventPerDates.Add(eventPerDatesToAdd);

                            if (_enough)
                                break;
                        }

                        // Reached only when the date was used up or had no events; after a break,
                        // PrintIndex stays on the split date.
                        PrintIndex++;
                    }

                }
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }

            return lstEventPerDates; 
        }

        /// <summary>
        /// Supplies each event's print height. With several handlers attached, the last handler's
        /// return value is used.
        /// </summary>
        public event GetExactEventHeightForPrint onGetEventHeight;

        /// <summary>
        /// Eventheight samples
        /// </summary>
        /// <param name="eventObject"></param>
        /// <returns></returns>
        public delegate double GetExactEventHeightForPrint(BelreRio.Objects.EventObject eventObject);
    }
}
