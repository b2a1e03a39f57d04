/*
 * Sends a list of WPF visuals to a chosen Windows print queue through System.Printing and the XPS
 * writers. The constructor resolves the queue, reads its tickets and computes PrintableArea, and
 * records in printStatus whether setup worked. PrintView then checks the queue's status flags. For
 * an XPS queue it writes the visuals into an .xps file under the user's Documents folder;
 * otherwise it streams them to the printer. PrintView disposes the print server and queue and
 * clears the visual list when it finishes, so each instance serves one print.
 * GetInstalledPrinterList supplies names the constructor accepts.
 */
using System;
using System.Collections.Generic;
using System.Printing;
using System.Windows;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.IO.Packaging;
using System.Windows.Media;
using System.IO;
using BelreRio.Objects;
using LorvoVan.Common;

namespace BelreRio.Classes
{
    public class EventPrinting
    {
        /// <summary>
        /// Set true at the start of the constructor and false by any setup failure or failed status
        /// check. PrintView prints only while it is true.
        /// </summary>
        public bool printStatus = false;

        private LocalPrintServer locPrinter;
        /// <summary>
        /// Page size in PageMediaSize units (1/96 inch), with width and height swapped when the
        /// user's ticket is not portrait.
        /// </summary>
        public Size PrintableArea;
        private PrintQueue quePrinter;
        private PrintCapabilities pc;
        private PrintTicket tktPrinter;

        public EventPrinting(string printerSelected)
        {
            printStatus = true;
            try
            {
                if (locPrinter == null)
                {
                    locPrinter = new LocalPrintServer();
                }

                // A null or empty name selects the default queue. Otherwise the name is matched
                // case-insensitively against each queue's FullName.
                if (string.IsNullOrEmpty(printerSelected))
                {
                    quePrinter = locPrinter.DefaultPrintQueue;
                }
                else
                {
                    PrintQueueCollection printers = locPrinter.GetPrintQueues();
                    // If no queue matches, quePrinter stays null. Refresh below then throws, and
                    // the general handler logs it and clears printStatus.
                    foreach (PrintQueue printer in printers)
                    {
                        if (printer.FullName.ToLowerInvariant() == printerSelected.ToLowerInvariant())
                        {
                            quePrinter = printer;
                            break;
                        }
                    }
                    printers.Dispose();
                }

                // Refresh makes the tickets and capabilities read next reflect the queue's current
                // state.
                quePrinter.Refresh();
                pc = quePrinter.GetPrintCapabilities();
                tktPrinter = quePrinter.UserPrintTicket;

                // Orientation comes from the user's ticket but the media size from the default
                // ticket. A landscape user ticket turns, for example, 816 x 1056 into 1056 x 816.
                if (tktPrinter.PageOrientation == PageOrientation.Portrait)
                { PrintableArea = new Size(quePrinter.DefaultPrintTicket.PageMediaSize.Width.Value, quePrinter.DefaultPrintTicket.PageMediaSize.Height.Value); }
                else
                { PrintableArea = new Size(quePrinter.DefaultPrintTicket.PageMediaSize.Height.Value, quePrinter.DefaultPrintTicket.PageMediaSize.Width.Value); }
            }
            catch (PrintServerException)
            {
                // Print server errors are not logged, unlike the general case below. Both handlers
                // release whatever was already created.
                printStatus = false;
                if (locPrinter != null)
                {
                    locPrinter.Dispose();
                }
                if (quePrinter != null)
                {
                    quePrinter.Dispose();
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
                printStatus = false;
                if (locPrinter != null)
                {
                    locPrinter.Dispose();
                }
                if (quePrinter != null)
                {
                    quePrinter.Dispose();
                }
            }
        }

        public string PrintView(List<Visual> Visuals, string View)
        {
            XpsDocumentWriter xpsdw;
            PrintTicket ptVisual;
            string xpsFilePath = string.Empty;

            try
            {
                // The status flags are read after a fresh Refresh. Every check runs, so a printer
                // with several problems reports each one through HandleError before printing is
                // skipped.
                quePrinter.Refresh();
                quePrinter.CurrentJobSettings.Description = View;

                if (quePrinter.IsNotAvailable || quePrinter.IsOffline || quePrinter.IsServerUnknown || quePrinter.IsOutOfMemory)
                {
                    CommonControls.Common.HandleError(new Exception(Application.Current.FindResource("ERR_PrinterNotAvailable").ToString()), this);
                    printStatus = false;
                }

                if (!quePrinter.HasToner)
                {
                    CommonControls.Common.HandleError(new Exception(Application.Current.FindResource("ERR_PrinterTonnerProblem").ToString()), this);
                    printStatus = false;
                }

                if (quePrinter.IsOutOfPaper || quePrinter.HasPaperProblem || quePrinter.IsManualFeedRequired || quePrinter.IsPaperJammed || quePrinter.PagePunt)
                {
                    CommonControls.Common.HandleError(new Exception(Application.Current.FindResource("ERR_PrinterPaperProblem").ToString()), this);
                    printStatus = false;
                }

                if (quePrinter.IsDoorOpened || quePrinter.IsInError || quePrinter.IsOutputBinFull || quePrinter.NeedUserIntervention)
                {
                    CommonControls.Common.HandleError(new Exception(Application.Current.FindResource("ERR_PrinterProblem").ToString()), this);
                    printStatus = false;
                }

                if (printStatus)
                {
                    // The user's ticket is set to borderless, portrait and the paper size held in
                    // CommonControls.Common.paperType.
                    ptVisual = quePrinter.UserPrintTicket;
                    ptVisual.PageBorderless = PageBorderless.Borderless;
                    ptVisual.PageMediaSize = new PageMediaSize(CommonControls.Common.paperType);
                    ptVisual.PageOrientation = PageOrientation.Portrait;

                    // Any scaling factor left on the user's ticket is removed.
                    if (ptVisual.PageScalingFactor != null)
                    {
                        ptVisual.PageScalingFactor = null;
                    }
                    xpsdw = PrintQueue.CreateXpsDocumentWriter(quePrinter);

                    // This collator is used by the direct-print branch below.
                    VisualsToXpsDocument visualsToXpsDocument = (VisualsToXpsDocument)xpsdw.CreateVisualsCollator();
                    
                    // An XPS device, or a queue whose description contains "xps", gets a file
                    // instead of a print job, and the caller receives the file's path.
                    if (quePrinter.IsXpsDevice || quePrinter.Description.ToLowerInvariant().Contains("xps"))
                    {
                        string MyDocuments = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                        if (!Directory.Exists(MyDocuments))
                        {
                            Directory.CreateDirectory(MyDocuments);
                        }

                        #region file naming

                        string folderpath = MyDocuments + @"\TouchSmartXPSFiles";

                        if (!Directory.Exists(folderpath))
                        {
                            Directory.CreateDirectory(folderpath);
                        }

                        // The file is named by the time to the second. FileMode.Create replaces an
                        // earlier file made within the same second.
                        xpsFilePath = folderpath + @"\" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".xps";

                        #endregion

                        Package package = Package.Open(xpsFilePath, FileMode.Create);
                        XpsDocument doc = new XpsDocument(package);
                        try
                        {
                            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
                            VisualsToXpsDocument v2p = writer.CreateVisualsCollator() as VisualsToXpsDocument;

                            foreach (var item in Visuals)
                            {
                                v2p.Write(item);
                            }

                            v2p.EndBatchWrite();
                        }
                        finally
                        {
                            // The document is closed before its package, and both are closed even
                            // when writing a visual throws.
                            doc.Close();
                            package.Close();
                        }

                        xpsFilePath = xpsFilePath.Replace(@"\","/");
                        xpsFilePath = "file:///" + xpsFilePath;
                    }
                    else
                    {
                        // Each visual becomes one page of the batch. The first failure cancels the
                        // whole job and stops the loop, so later visuals are not sent.
                        foreach (var item in Visuals)
                        {
                            try
                            {
                                visualsToXpsDocument.Write(item);
                            }
                            catch (AccessViolationException ex)
                            {
                                visualsToXpsDocument.Cancel();
                                CommonControls.Common.HandleError(new Exception(Application.Current.FindResource("ERR_PrinterNotAvailable").ToString()), this);
                                ExceptionLogger.AppendToLog(ex);
                                break;
                            }
                            catch (Exception ex)
                            {
                                visualsToXpsDocument.Cancel();
                                // Cancellation, and an IOException on an XPS device, get their own
                                // user message. Every other exception is only logged.
                                if (ex is PrintingCanceledException)
                                {
                                    CommonControls.Common.HandleError(new Exception(Application.Current.FindResource("ERR_PrintingCancelled").ToString()), this);
                                    break;
                                }
                                else if (ex is System.IO.IOException && quePrinter.IsXpsDevice)
                                {
                                    CommonControls.Common.HandleError(new Exception(Application.Current.FindResource("ERR_PrinterFileInUse").ToString()), this);
                                }
                                ExceptionLogger.AppendToLog(ex);
                                break;
                            }
                        }
                        visualsToXpsDocument.EndBatchWrite();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
            finally
            {
                // Runs on every path: the caller's list is emptied and both print objects are
                // disposed. A second PrintView on the same instance therefore cannot use the
                // queue.
                Visuals.Clear();
                locPrinter.Dispose();
                quePrinter.Dispose();
            }
            
            return xpsFilePath;
        }

        /// <summary>
        /// Returns the queue names sorted, with the default queue's name appended again at the end.
        /// The last entry is therefore the default, which also appears in its sorted position. Any
        /// failure returns the names gathered so far, possibly none.
        /// </summary>
        public static List<string> GetInstalledPrinterList()
        {
            List<string> printerList = new List<string>();
            LocalPrintServer localPrintServer = new LocalPrintServer();
            try
            {
                if (localPrintServer != null)
                {
                    PrintQueueCollection printQueueCollection = localPrintServer.GetPrintQueues();
                    foreach (PrintQueue printQueue in printQueueCollection)
                    {
                        printerList.Add(printQueue.FullName);
                    }
                    printQueueCollection.Dispose();
                    printerList.Sort();
                    printerList.Add(localPrintServer.DefaultPrintQueue.FullName);
                }
            }
            catch (Exception)
            {
            }
            return printerList;
        }

    }
}
