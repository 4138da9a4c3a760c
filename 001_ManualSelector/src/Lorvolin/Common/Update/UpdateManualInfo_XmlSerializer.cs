using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Lorvolin.Common.DebugLog;
using ManualSelector.Update;

namespace Lorvolin.Common.Update
{
    /// <summary>
    /// The target list file : the files to update, and whether they update this program itself.
    /// </summary>
    [XmlRoot("TargetList")]
    public class UpdateManualInfo_XmlSerializer
    {
        public bool IsUpdatingMyself { get; set; }

        [XmlElement("UpdateManualInfo")]
        public List<UpdateManualInfo> ListUpdateManualInfo { get; set; }

        private CDebugLog cDebLog = new CDebugLog();

        public UpdateManualInfo_XmlSerializer()
        {
            IsUpdatingMyself = false;
            ListUpdateManualInfo = new List<UpdateManualInfo>();
        }

        /// <summary>
        /// Load the target list file.
        /// </summary>
        /// <returns>false : the file is missing or could not be read.</returns>
        public bool LoadTargetListFile(string path, ref List<UpdateManualInfo> listUpdateManualInfo, ref bool isUpdatingMyself)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UpdateManualInfo_XmlSerializer));
                using (FileStream stream = File.OpenRead(path))
                {
                    UpdateManualInfo_XmlSerializer targetList = (UpdateManualInfo_XmlSerializer)serializer.Deserialize(stream);
                    listUpdateManualInfo = targetList.ListUpdateManualInfo;
                    isUpdatingMyself = targetList.IsUpdatingMyself;
                }
            }
            catch (Exception e)
            {
                cDebLog.OutWithTag(this, 10, "Failed LoadTargetListFile() : path = {0}\n\tException = {1}", path, e.ToString());
                return false;
            }
            return true;
        }
    }
}
