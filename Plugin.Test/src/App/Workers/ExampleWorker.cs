/*
 * Periodic worker named ExampleWorker. It writes an information line to the static Serilog logger
 * each time the base class calls Elapsed.
 */
using System;
using Awesome.Worker.Base;
using Serilog;

namespace Plugin.Test.App.Workers
{
    public class ExampleWorker : BaseWorker
    {
        public ExampleWorker(TimeSpan interval, bool isRun = true) : base("ExampleWorker", interval, isRun)
        {
        }

        public override void Elapsed()
        {
            Log.Information("Worker is worked!");
        }
    }
}
