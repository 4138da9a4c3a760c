using System;
using System.Xml.Serialization;
using System.Windows.Forms;

namespace ManualSelector.Update
{
    /// <summary>
    /// A file to update. DisplayName, DownloadPath, LocalPath and FileHush are read from the
    /// target list; the others are set while the update runs.
    /// </summary>
    public class UpdateManualInfo
    {
        public string DisplayName { get; set; }

        public string DownloadPath { get; set; }

        public string LocalPath { get; set; }

        /// <summary>
        /// SHA-256 of the file in lowercase hex.
        /// </summary>
        public string FileHush { get; set; }

        [XmlIgnore]
        public long FileSize { get; set; }

        [XmlIgnore]
        public string TempPath { get; set; }

        [XmlIgnore]
        public MANUUPDATE_RESULT HasDownloaded { get; set; }

        [XmlIgnore]
        public MANUUPDATE_RESULT HasMoved { get; set; }

        [XmlIgnore]
        public ListViewItem ListItem { get; set; }

        [XmlIgnore]
        public ListViewItem.ListViewSubItem ListsubStatesItem { get; set; }

        [XmlIgnore]
        public ListViewItem.ListViewSubItem ListsubProgressItem { get; set; }

        public UpdateManualInfo()
        {
            DisplayName = "";
            DownloadPath = "";
            LocalPath = "";
            FileHush = "";
            FileSize = 0;
            TempPath = "";
            HasDownloaded = MANUUPDATE_RESULT.NotOperated;
            HasMoved = MANUUPDATE_RESULT.NotOperated;
            ListItem = new ListViewItem();
            ListsubStatesItem = new ListViewItem.ListViewSubItem();
            ListsubProgressItem = new ListViewItem.ListViewSubItem();
        }
    }
}
