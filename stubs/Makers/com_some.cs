// Stand-in for the maker's com_some library: the background service the plug-in starts once from
// LoadSettings. Here it only reports through its log event that it runs.
using System.Drawing;
using PluginInterface;

namespace com_some
{
    public class com_somei
    {
        public event TOnWriteLog onWriteLog;

        public void start_all()
        {
            onWriteLog?.Invoke("com_some: service started", FormPlugin.HomeMessageType.Info, Color.Black);
        }
    }
}
