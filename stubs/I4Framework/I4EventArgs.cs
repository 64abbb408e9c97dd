// Stand-in for I4Framework.I4EventArgs (the shell library's event data): a status and its payload.
using System;
using static I4Framework.Define;

namespace I4Framework
{
    public partial class I4EventArgs : EventArgs
    {
        public Status Status { get; set; }
        public object Data { get; set; }

        public I4EventArgs(Status status, object data)
        {
            Status = status;
            Data = data;
        }
    }
}
