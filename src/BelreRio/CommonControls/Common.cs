/*
 * Holds process-wide state and helpers shared by the application's views. Many public static
 * fields act as flags and paths that any caller can read or change, and no method here resets
 * them. The event wrappers let one part of the program raise cancel, error, focus and scrolling
 * notifications that subscribers elsewhere handle. The remaining methods cover several jobs:
 * rendering a visual to a bitmap, optionally saved as a JPEG file; choosing a font resource for
 * the current UI culture; checking an email address against a pattern; and scaling an element's
 * rendering.
 */
using System;
using System.IO;
using System.Windows.Controls;
using LorvoVan.Common;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Globalization;
using BelreRio.DAL;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml;
using System.Printing;

namespace BelreRio.CommonControls
{
    public static class Common
    {
        public static string CurrentLoadedView = null;
        public static bool IfControlsLoaded = true;
        /// <summary>
        /// Only passes values to and from _isSettingSetForNotes, with no other logic.
        /// </summary>
        public static bool IsSettingSetForNotes
        {
            get { return _isSettingSetForNotes; }
            set { _isSettingSetForNotes = value; }
        }
        public static bool IsEmailControlOpen = false;
        public static bool IsMemoryFlushOn = true;
        public static bool IsHPTSDigitizerInUse = true;
        public static bool IsInteractiveLayout = false;
        private static DateTime _CurrentEditEventDate = DateTime.Now;
        private static bool _isSettingSetForNotes = false;
        public static DateTime CurrentNavDate = DateTime.Now;
        private static object _EventInEditMode = null;

        /// <summary>
        /// This static variable indicates whether the InteractiveView is loaded or not.
        /// </summary>
        public static bool IsInteractiveViewLoaded = false;
        public static bool IsPrinterSettingVisible = false;
        public static bool hasFileBrowserTreeViewScrolled = false;
        public static string FilePath = string.Empty;
        public static bool boolIsFileBrowserLoadedFirstTime = false;
        public static bool IsVideoFileLoaded = false;
        public static bool IsPhotoFileLoaded = false;
        public static bool IsBackgroundPhotoFileLoaded = false;
        public static bool IsAudioFileLoaded = false;
        public static string BackgroundFilePath = string.Empty;
        public static string PhotoFilePath = string.Empty;
        public static string VideoFilePath = string.Empty;
        public static string AudioFilePath = string.Empty;
        public static bool IsSelectionChange = false;
        public static bool IsNoteInEditMode = false;
        public static bool IsListInEditMode = false;
        public static bool IsListDoneEnable = false;
        public static bool IsVideoScreenOpened = false;
        public static bool IsAudioScreenOpened = false;
        public static bool IsOpenedFromSmartCenter = false;
        public static string FilePathofToLaunchFromSmartCenter = string.Empty;
        public static string FilePathofToDeleteFromSmartCenter = string.Empty;
        public static bool IsFileBrowserOpened = false;
        public static bool IsPrintControlOpened = false;
        public static string ApplicationIDForSmartCenter = "00000000-0000-0000-0000-000000000000";
        public static double HeightofListItemForSmartlet = 0;
        public static double WidthofListItemForSmartlet = 0;
        public static int MultiTouchID1 = 0;
        public static int MultiTouchID2 = 0;
        public static bool IsNoteSaved = false;
        public static bool IsMagnetChecked = false;
        public static bool IsRemovedFromSmartCenter = false;
        public static string MappedFilePath;
        public static bool IsInEditMode = false;
        public static string strImagePath;
        public static bool IsSmartLetFileDeletedFromApp = false;
        public static bool IsNewNoteOpenedFromSmartCenter = false;
        public static bool IsNewSmartLetFileNeeded = false;
        public static int NewSmartLetNoteID = 0;
        public static bool IsToDoLoistDeleted = false;
        public static Grid gridAudio;
        public static Grid gridVideo;
        public static bool IsNoCamAvailable = false;
        public static bool IsRemoveImageStroke=false;
        public static bool IsSmartletCapable = false;
        public static bool isFirstSync = false;
        public static bool HasAccountSettingsChanged = false;
        public static bool IsCacheNeedsToBeUpdateByService = false;
        public static XmlDocument xmlDocEvents;
        public static XmlDocument xmlDocEventsEmail;
        /// <summary>
        /// Starts as North American Letter until a caller assigns another paper size.
        /// </summary>
        public static PageMediaSizeName paperType = PageMediaSizeName.NorthAmericaLetter;

        /// <summary>
        /// Events
        /// </summary>
        public delegate void CancelEvent();
        /// <summary>
        /// Used to discard the changes
        /// </summary>
        public static event CancelEvent OnCancelEvent;

        public delegate void EnableDisableScrolling(bool flag);
        /// <summary>
        /// Used to enable and disable scrolling
        /// </summary>
        public static event EnableDisableScrolling onEnableDisableScrolling;

        public delegate void raiseError(Exception ex, object sender);
        /// <summary>
        /// Used to handle the error
        /// </summary>
        public static event raiseError RaiseError;

        public delegate void handleOkOnError(object sender);
        /// <summary>
        /// Used to handle the error after clicking ok
        /// </summary>
        public static event handleOkOnError HandleOkOnError;

        public delegate void setFocus(bool SetFocus);
        /// <summary>
        /// Used to set or release the focus
        /// </summary>
        public static event setFocus OnSetFocus;

        /// <summary>
        /// This is public, so assigning it directly skips the scrolling notification that
        /// IsEventResizingActive raises.
        /// </summary>
        public static bool _isEventResizingActive = false;

        /// <summary>
        /// Setting true asks subscribers to disable scrolling, and false asks them to enable it
        /// again. The notification fires on every set, even when the value does not change.
        /// </summary>
        public static bool IsEventResizingActive
        {
            get { return _isEventResizingActive; }
            set 
            { 
                _isEventResizingActive = value; 
                if(value)
                {
                    // A C# event with no subscribers is null, so each raise is guarded to avoid a
                    // NullReferenceException.
                    if(onEnableDisableScrolling != null)
                        onEnableDisableScrolling(false);
                }
                else
                {
                    if(onEnableDisableScrolling != null)
                        onEnableDisableScrolling(true);
                }
            }
        }

        /// <summary>
        /// Relays the flag to OnSetFocus subscribers, and does nothing if there are none.
        /// </summary>
        public static void SetFocus(bool SetFocus)
        {
            if (OnSetFocus != null)
                OnSetFocus(SetFocus);
        }      

        /// <summary>
        /// For Japanese and Korean, matched by two-letter code, and for zh-CN, zh-HK and zh-TW,
        /// matched by full name, only Arial, Futura and Segoe Script keep their own resource key.
        /// Every other name maps to CurrentCultureFontFamily. For example, "Verdana" resolves to
        /// CurrentCultureFontFamily under ja-JP but to the "Verdana" resource under en-US.
        /// FindResource throws if the key is missing, and FontName must not be null.
        /// </summary>
        public static FontFamily GetFontResource(string FontName)
        {
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ja" || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-cn" || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-hk" || CultureInfo.CurrentUICulture.Name.ToLower() == "zh-tw" || CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower() == "ko")
            {
                if (FontName.ToLower() == "arial" || FontName.ToLower() == "futura" || FontName.ToLower() == "segoe script")
                    return (FontFamily)System.Windows.Application.Current.FindResource(FontName);
                else
                    return (FontFamily)System.Windows.Application.Current.FindResource("CurrentCultureFontFamily");
            }
            else
                return (FontFamily)System.Windows.Application.Current.FindResource(FontName);
        }

        /// <summary>
        /// Calls the CancelEvent Delegate
        /// </summary>
        public static void RaiseCancelEvent()
        {
            // The event is raised only when it has subscribers, as in every raise helper here.
            if (OnCancelEvent != null)
                OnCancelEvent();
        }

        /// <summary>
        /// Calls the raiseError Delegate
        /// </summary>
        public static void HandleError(Exception ex, object sender)
        {
            if (RaiseError != null)
                RaiseError(ex, sender);
        }

        /// <summary>
        /// Calls the handleOkOnError Delegate
        /// </summary>
        public static void HandleOkForError(object sender)
        {
            if (HandleOkOnError != null)
                HandleOkOnError(sender);
        }

        /// <summary>
        /// Always renders into a fixed 260 by 260 pixel surface, so any part of the visual outside
        /// that area is left out.
        /// </summary>
        public static RenderTargetBitmap GetBitMapFromVisual(Visual Visual)
        {
            RenderTargetBitmap oTargetBitmap = new RenderTargetBitmap(260, 260, 0, 0, PixelFormats.Pbgra32);
            oTargetBitmap.Render(Visual);
            return oTargetBitmap;
        }

        public static RenderTargetBitmap GetBitMapFromVisualForSmartlet(Visual Visual, double Width, double Height,string strPath)
        {
            // Convert.ToInt32 rounds half to even. A width of 259.5 becomes 260, and so does
            // 260.5.
            RenderTargetBitmap oTargetBitmap = new RenderTargetBitmap(Convert.ToInt32(Width), Convert.ToInt32(Height), 0, 0, PixelFormats.Pbgra32);
            oTargetBitmap.Render(Visual);

            BitmapEncoder oBitmapEncoder = new JpegBitmapEncoder();
            oBitmapEncoder.Frames.Add(BitmapFrame.Create(oTargetBitmap));

            // File.Create overwrites an existing file at strPath. Any failure to write is logged
            // and swallowed, so the rendered bitmap is still returned even when no file was saved.
            try
            {
                using (Stream oStrem = File.Create(strPath))
                {
                    oBitmapEncoder.Save(oStrem);
                }
            }
            catch (Exception ex)
            {
                ExceptionLogger.AppendToLog(ex);
            }
            return oTargetBitmap;
        }

        /// <summary>
        /// Width and Height set the pixel size directly and must be positive for
        /// RenderTargetBitmap.
        /// </summary>
        public static RenderTargetBitmap GetTargetBitmapBySize(Visual Visual, int Width, int Height)
        {
            RenderTargetBitmap oTargetBitmap = new RenderTargetBitmap(Width, Height, 0, 0, PixelFormats.Pbgra32);
            oTargetBitmap.Render(Visual);
            return oTargetBitmap;
        }

        /// <summary>
        /// Renders at a fixed 400 by 400 pixels and saves the result as a JPEG under the DAL images
        /// folder. The path of that file is returned for use as an attachment. Unlike
        /// GetBitMapFromVisualForSmartlet, file errors are not caught here and reach the caller.
        /// </summary>
        public static string GetBitMapForMailAttachment(Visual Visual)
        {
            RenderTargetBitmap oTargetBitmap = new RenderTargetBitmap(400, 400, 0, 0, PixelFormats.Pbgra32);
            oTargetBitmap.Render(Visual);

            BitmapEncoder oBitmapEncoder = new JpegBitmapEncoder();
            oBitmapEncoder.Frames.Add(BitmapFrame.Create(oTargetBitmap));

            // The file name is the current time as a UTC file-time tick count, so each call
            // normally writes to a new file.
            string strPath = BelreRio.DAL.Common.CommonDataFunctions.ImagesPath + "\\" + DateTime.Now.ToFileTimeUtc() + ".jpg";

            using (Stream oStrem = File.Create(strPath))
            {
                oBitmapEncoder.Save(oStrem);
            }
            return strPath;
        }

        /// <summary>
        /// This function validates the Email
        /// </summary>
        /// <param name="Email"></param>
        /// <returns></returns>
        public static bool ValidateEmail(string Email)
        {
            Regex rEmail = new Regex(@"^.[\S]*@[\S]([^\.].*)?\.[a-z]{2,}$");
            // Lowercasing first lets uppercase endings such as ".COM" meet the [a-z] class. The
            // call throws if Email is null.
            Match mEmail = rEmail.Match(Email.ToLowerInvariant());
            if (mEmail.Success)
                return true;
            return false;
        }

        /// <summary>
        /// A scale of zero would collapse the element, so either axis given as 0 is replaced with
        /// .28. With XScale 0 and YScale 0.5, the element is scaled by .28 horizontally and .5
        /// vertically. Errors are logged rather than thrown.
        /// </summary>
        public static void TransformInk(UIElement Visual, double XScale, double YScale)
        {
            try
            {
                if (XScale == 0)
                    XScale = .28;
                if (YScale == 0)
                    YScale = .28;
                // A translate at the origin is applied first and the scale second, and both are
                // placed in one group.
                TransformGroup tfGrp = new TransformGroup();

                TranslateTransform tfTranslate = new TranslateTransform();
                tfTranslate.X = 0;
                tfTranslate.Y = 0;
                tfGrp.Children.Add(tfTranslate);

                ScaleTransform tfScale = new ScaleTransform();
                tfScale.ScaleX = XScale;
                tfScale.ScaleY = YScale;
                tfGrp.Children.Add(tfScale);

                // This replaces whatever RenderTransform the element had before, rather than
                // combining with it.
                Visual.RenderTransform = tfGrp;
            }
            catch (Exception ex)
            {
                LorvoVan.Common.ExceptionLogger.AppendToLog(ex);
            }
        }
    }
}
