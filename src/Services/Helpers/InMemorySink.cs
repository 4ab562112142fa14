/*
 * A Serilog sink that renders each log event with a message-template format and keeps the
 * resulting text in a thread-safe in-memory queue for later reading.
 */
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;
using System.Collections.Concurrent;

namespace ZalreTia.Services.Helpers
{
    internal class InMemorySink : ILogEventSink
    {
        private readonly ITextFormatter _textFormatter;

        public ConcurrentQueue<string> Events { get; private set; } = new();

        public InMemorySink(string logFormat)
        {
            _textFormatter = new MessageTemplateTextFormatter(logFormat, null);
        }

        public void Emit(LogEvent logEvent)
        {
            if (logEvent == null)
                throw new ArgumentNullException(nameof(logEvent));

            var renderSpace = new StringWriter();
            _textFormatter.Format(logEvent, renderSpace);
            Events.Enqueue(renderSpace.ToString());
        }

        public void ClearEvents()
        {
            // Swaps in a new empty queue instead of draining, so a reader holding the old Events
            // reference keeps the old entries.
            Events = new ConcurrentQueue<string>(new List<string>());
        }
    }
}
