/*
 * Holds one locale's string table and loads it lazily. The main WXL file is read first, then any
 * queued extension files, so extension strings are added on top of the main ones. GetString
 * triggers the load on first use if LoadTable has not run.
 */
using CommonUtils.OsDebugLog;
using System.Collections.Generic;

namespace WelvoTra_Common.Localization
{
    public class WxlLocale
    {
        /// <summary>
        /// Extension files wait here until LoadTable runs; each one is dequeued as it loads, so a
        /// second LoadTable reads only the main file again.
        /// </summary>
        private Queue<string> Extensions;
        public string LocaleId { get; private set; }

        public string FilePath { get; private set; }

        public bool IsLoaded { get; private set; }

        public WxlStringTable StringTable { get; private set; }

        public WxlLocale(string localeId, string wxlFile)
        {
            this.LocaleId = localeId;
            this.FilePath = wxlFile;
            this.IsLoaded = false;
            this.StringTable = new WxlStringTable(localeId);
            this.Extensions = new Queue<string>();
        }

        public void InitErrorMessageMap()
        {
        }

        /// <summary>
        /// Loads the WXL file for this locale.  Will throw exceptions on failure.
        /// </summary>
        public void LoadTable()
        {
            this.StringTable.LoadXmlFile(this.FilePath);

            // Extensions load after the main file, so by the table's AddString rule an extension
            // entry replaces a same-id entry unless the main file marked that id not overridable.
            while (this.Extensions.Count > 0)
            {
                string extensionFile = this.Extensions.Dequeue();
                this.StringTable.LoadXmlFile(extensionFile);
            }

            // LoadXmlFile logs read and parse errors instead of rethrowing them, so a missing or
            // broken file still leaves the locale marked loaded.
            this.IsLoaded = true;
        }

        public string GetString(string sId)
        {
            if (!this.IsLoaded)
            {
                this.LoadTable();
            }

            return this.StringTable.GetString(sId);
        }

        /// <summary>
        /// Puts the WXL file in the Extended Queue for later processing (when LoadTable is executed)
        /// </summary>
        public void Extend(string wxlFileExtended)
        {
            this.Extensions.Enqueue(wxlFileExtended);
        }
    }
}
