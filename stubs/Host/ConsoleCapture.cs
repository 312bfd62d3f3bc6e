// Stands in for the phone platform: the device log. The device stand-ins write what the phone
// would show or log (opened pages, AppCenter lines) to the console; the host keeps those lines
// with its own messages, so the tests can read them too.
using System;
using System.IO;
using System.Text;

namespace meltetix.Host
{
    /// <summary>
    /// A console writer that hands each complete line to the phone's messages and, with
    /// Phone.Echo, passes it on to the real console.
    /// </summary>
    class ConsoleCapture : TextWriter
    {
        readonly TextWriter _inner;
        readonly StringBuilder _line = new StringBuilder();

        public ConsoleCapture(TextWriter inner)
        {
            _inner = inner;
        }

        public override Encoding Encoding => _inner.Encoding;

        public override void Write(char value)
        {
            lock (_line)
            {
                if (value == '\n')
                {
                    var text = _line.ToString().TrimEnd('\r');
                    _line.Clear();
                    Phone.Record(text);
                    if (Phone.Echo)
                        _inner.WriteLine(text);
                }
                else
                {
                    _line.Append(value);
                }
            }
        }

        public override void Write(string value)
        {
            if (value == null)
                return;
            lock (_line)
            {
                foreach (var c in value)
                    Write(c);
                // Each text written is one entry of the log, ended or not.
                if (_line.Length > 0)
                    Write('\n');
            }
        }

        public override void WriteLine(string value)
        {
            lock (_line)
            {
                foreach (var c in value ?? "")
                    Write(c);
                Write('\n');
            }
        }

        public override void Flush()
        {
            _inner.Flush();
        }
    }
}
