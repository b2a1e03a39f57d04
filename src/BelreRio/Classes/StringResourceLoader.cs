/*
 * Picks a localized string resource dictionary from the current UI culture and merges it into the
 * running WPF application's resources. It first tries the culture name with hyphens removed, as a
 * site-of-origin file under res. If opening that file throws, it tries the culture's two-letter
 * language name, then the fixed default. A stream that opens is parsed as XAML into a
 * ResourceDictionary and appended to Application.Current.Resources.MergedDictionaries, so the call
 * needs a running Application.
 */
using System;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Windows.Controls;
using System.Windows.Shell;
using System.Windows;
using System.Windows.Threading;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace BelreRio.Classes
{
    /// <summary>
    /// Holds no instance state; all work happens in the static methods.
    /// </summary>
    public class StringResourceLoader
    {
        /// <summary>
        /// Suffix for the last fallback file, giving strings_ENUS.xaml.
        /// </summary>
        private static readonly string DEFAULT_LANGUAGE = "ENUS";
        private static readonly string DEFAULT_LANGUAGE_COUNTRY = "EN-US";

        public StringResourceLoader()
        {
        }

        public static void LoadResourceDictionaries()
        {
            Application CurrentApplication = Application.Current;
            string lang = DEFAULT_LANGUAGE;
            string langCountry = DEFAULT_LANGUAGE_COUNTRY;
            // Replaces the initial default: for an en-US UI culture this returns enUS, so the
            // first file tried is strings_enUS.xaml.
            langCountry = GetLangCountryInfo(out lang);
            try
            {

                StringBuilder sbURIString = new StringBuilder();
                sbURIString.AppendFormat("pack://siteoforigin:,,,/res/strings_{0}.xaml", langCountry);
                bool resourceDictionaryFound = false;
                ResourceDictionary resDictionary;
                StreamResourceInfo streamInfo = null;
                XamlReader xamlReader = new XamlReader();
                Uri path;
                try
                {
                    path = new Uri(sbURIString.ToString(), UriKind.RelativeOrAbsolute);
                    // A throw while resolving or opening this URI drops into the catch below,
                    // which moves on to the next candidate file.
                    streamInfo = Application.GetRemoteStream(path);
                    resourceDictionaryFound = true;
                }
                catch (Exception ex)
                {
                    resourceDictionaryFound = false;
                    sbURIString = new StringBuilder();
                    CultureInfo culture = CultureInfo.CurrentUICulture;
                    string lngName = culture.TwoLetterISOLanguageName;
                    // For en-US this is en, giving strings_en.xaml; an empty two-letter name uses
                    // the default suffix instead.
                    if (lngName != string.Empty)
                    {
                        sbURIString.AppendFormat("pack://siteoforigin:,,,/res/strings_{0}.xaml", lngName);
                    }
                    else
                    {
                        sbURIString.AppendFormat("pack://siteoforigin:,,,/res/strings_{0}.xaml", DEFAULT_LANGUAGE);
                    }
                    try
                    {
                        path = new Uri(sbURIString.ToString(), UriKind.RelativeOrAbsolute);
                        streamInfo = Application.GetRemoteStream(path);
                        resourceDictionaryFound = true;
                    }
                    catch (Exception e)
                    {
                        resourceDictionaryFound = false;
                        sbURIString = new StringBuilder();
                        try
                        {
                            // The third attempt uses the default suffix whatever the culture is.
                            sbURIString.AppendFormat("pack://siteoforigin:,,,/res/strings_{0}.xaml", DEFAULT_LANGUAGE);
                            path = new Uri(sbURIString.ToString(), UriKind.RelativeOrAbsolute);
                            streamInfo = Application.GetRemoteStream(path);
                            resourceDictionaryFound = true;
                        }
                        catch (Exception exc)
                        {
                            // Only this third failure is logged; the exceptions from the first two
                            // attempts are discarded.
                            LorvoVan.Common.ExceptionLogger.AppendToLog(exc);
                            resourceDictionaryFound = false;
                        }
                    }
                }


                // The flag only records that no exception was thrown, so streamInfo may still be
                // null and is checked below.
                if (resourceDictionaryFound)
                {
                    try
                    {
                        if (null != streamInfo)
                        {
                            // The stream is disposed once the dictionary has been parsed and
                            // merged.
                            using (streamInfo.Stream)
                            {
                                resDictionary = (ResourceDictionary)xamlReader.LoadAsync(streamInfo.Stream);
                                // Appended last, so for duplicate keys this dictionary wins over
                                // earlier merged dictionaries.
                                CurrentApplication.Resources.MergedDictionaries.Add(resDictionary);
                            }
                        }
                    }
                    catch (Exception loadException)
                    {
                        // Parse or cast failures are shown to the user, not logged, and the
                        // application continues without these strings.
                        MessageBox.Show(loadException.Message);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the current UI culture name with hyphens removed and writes the same value to
        /// lang; if reading the culture throws, both become DEFAULT_LANGUAGE.
        /// </summary>
        private static string GetLangCountryInfo(out string lang)
        {
            try
            {
                CultureInfo ci = System.Globalization.CultureInfo.CurrentUICulture;
                lang = ci.Name.ToString();
                if (lang.Contains("-"))
                {
                    // Replace removes every hyphen, so zh-Hant-TW becomes zhHantTW.
                    lang = lang.Replace("-", "");
                }
                return lang;
            }
            catch
            {
                lang = DEFAULT_LANGUAGE;
                return lang;
            }
        }


    }
}
