/*
 * Per-item step state: not started, running, or ended as quit, failed or succeeded.
 */
using System.Xml.Serialization;
using System.Windows.Forms;
using Lorvolin.Common.DebugLog;

namespace ManualSelector.Update
{
    public enum MANUUPDATE_RESULT
    {
        NotOperated,
        Operating,
        Quit,
        Failed,
        Success,
    };
}
