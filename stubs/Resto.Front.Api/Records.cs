// Stands in for what the front terminal shows on its screen and printers: the records the in-memory
// terminal (Terminal.cs) keeps of messages, printed documents, log lines and kitchen-screen changes.
using System;
using Resto.Front.Api.Data.Kitchen;

namespace Resto.Front.Api.Stand
{
    public sealed class ShownMessage
    {
        public ShownMessage(string kind, string text, string pluginName) { Kind = kind; Text = text; PluginName = pluginName; }
        /// "notification", "warning" or "error"
        public string Kind { get; }
        public string Text { get; }
        public string PluginName { get; }
        public override string ToString() => $"[{Kind}] {PluginName}: {Text}";
    }

    public sealed class PrintedDocument
    {
        public PrintedDocument(string kind, Guid? orderId, string text) { Kind = kind; OrderId = orderId; Text = text; }
        /// "document", "bill" or "kitchen"
        public string Kind { get; }
        public Guid? OrderId { get; }
        public string Text { get; }
        public override string ToString() => $"[print {Kind}]\n{Text}";
    }

    public sealed class LogLine
    {
        public LogLine(string level, string message, Exception exception) { Level = level; Message = message; Exception = exception; }
        /// "Info", "Warn" or "Error"
        public string Level { get; }
        public string Message { get; }
        public Exception Exception { get; }
        public override string ToString() => Exception == null ? $"[log {Level}] {Message}" : $"[log {Level}] {Message} ({Exception.GetType().Name}: {Exception.Message})";
    }

    public sealed class KitchenStatusChange
    {
        public KitchenStatusChange(Guid orderId, Guid itemId, string productName, KitchenOrderItemProcessingStatus status) { OrderId = orderId; ItemId = itemId; ProductName = productName; Status = status; }
        /// the base order's id
        public Guid OrderId { get; }
        public Guid ItemId { get; }
        public string ProductName { get; }
        public KitchenOrderItemProcessingStatus Status { get; }
        public override string ToString() => $"[kitchen] {ProductName}: {Status}";
    }
}
