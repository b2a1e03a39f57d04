// Stand-in for HPTouchSmartCalendarNamedPipe, the library through which the calendar talks to the TouchSmart
// calendar service, a separate Windows program: it writes the messages to the service's named pipe, one a line.
// With no service listening, Connect times out and SendMessage throws.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace HPTouchSmartCalendarNamedPipe
{
    public static class Caller
    {
        private const string PipeName = "HPTouchSmartCalendarService";
        private const int ConnectTimeoutMilliseconds = 1000;

        public static void SendMessage(List<string> messages)
        {
            if (messages == null)
                throw new ArgumentNullException("messages");

            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.Out))
            {
                pipe.Connect(ConnectTimeoutMilliseconds);
                using (StreamWriter writer = new StreamWriter(pipe, new UTF8Encoding(false)))
                {
                    foreach (string message in messages)
                        writer.WriteLine(message);
                }
            }
        }
    }
}
