// Text helpers for the processing message of an updater status event.
using BranoNo.Services.OnLine;

namespace BranoNo.Tools
{
    public static class ItemsProcessedEventArgsExtensions
    {
        public static string ProcessingMessageTrimmed(this ItemsProcessedEventArgs args) => args.ProcessingMessage?.Trim();

        public static string SpacePlusProcessingMessageTrimmed(this ItemsProcessedEventArgs args) => " " + args.ProcessingMessageTrimmed();
    }
}
