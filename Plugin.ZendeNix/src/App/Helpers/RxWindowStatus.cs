/*
 * Shares one subject through which window state flags are pushed to every subscriber.
 */
using System.Reactive.Subjects;

namespace Plugin.ZendeNix.App.Helpers
{
    public static class RxWindowStatus
    {
        public static ISubject<bool> ChangeStateSubject = new Subject<bool>();

        public static void ChangeState(bool state)
        {
            ChangeStateSubject.OnNext(state);
        }
    }
}
