/*
 * Event arguments carrying one DataItem, the monitored room that a change refers to.
 */
using System;

namespace LiveVideoDownload.model.inc
{
    public class DataChangeFormEventArgs : EventArgs
    {
        public DataItem data;

        public DataChangeFormEventArgs(DataItem data)
        {
            this.data = data;
        }
    }
}
