using System.Collections.Generic;
using Brirario.Logging;

namespace Brirario.Tests.Framework
{
    // A log output that keeps what reaches it, named in test logging configs.
    public class MemoryOutput : LogOutput
    {
        public static readonly List<string> Lines = new List<string>();

        public override void OutputMessage(LogData data)
        {
            Lines.Add(data.FormattedMessage);
        }
    }
}
