namespace Plugin.Test.TestCases.Examples
{
    /// <summary>
    /// Sample object for the logger's {@LogObject} destructuring; public properties are what Serilog writes.
    /// </summary>
    public class LogObject<T1, T2>
    {
        public LogObject(T1 text, T2 nested)
        {
            Text = text;
            Nested = nested;
        }

        public T1 Text { get; }

        public T2 Nested { get; }
    }

    /// <summary>
    /// Nested part of <see cref="LogObject{T1,T2}"/>.
    /// </summary>
    public class LogNestedObject<T>
    {
        public LogNestedObject(T text)
        {
            Text = text;
        }

        public T Text { get; }
    }
}
