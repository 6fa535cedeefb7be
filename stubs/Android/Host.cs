// Stand-in of the Android host: the UI thread, the activity stack, bound services, open dialogs and popup menus.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;

namespace AndroidStandIn
{
    // The app's main thread: one queue of messages; its SynchronizationContext brings awaits back to it
    // and counts the async void methods still running.
    public sealed class UiThread : SynchronizationContext
    {
        static readonly UiThread context = new UiThread();
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread thread;
        static int pending, operations;

        internal static void Start()
        {
            if (thread != null) return;
            thread = new Thread(() =>
            {
                SetSynchronizationContext(context);
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { Device.Crash(e); }
                    finally { Interlocked.Decrement(ref pending); }
                }
            }) { IsBackground = true, Name = "main", CurrentCulture = Device.Culture, CurrentUICulture = Device.Culture };
            thread.Start();
        }

        public static bool OnThread => Thread.CurrentThread == thread;
        internal static bool Idle => Volatile.Read(ref pending) == 0;
        internal static bool Settled => Idle && Volatile.Read(ref operations) == 0;

        public static void Post(Action action)
        {
            Interlocked.Increment(ref pending);
            queue.Add(action);
        }
        public static void Run(Action action) { if (OnThread) action(); else Post(action); }
        public static T Invoke<T>(Func<T> f, int timeoutMs = 120000)
        {
            if (OnThread) return f();
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() => { try { tcs.SetResult(f()); } catch (Exception e) { tcs.SetException(e); } });
            if (!tcs.Task.Wait(timeoutMs)) throw new TimeoutException("the UI thread is busy");
            return tcs.Task.Result;
        }
        internal static void Drain(int capMs)
        {
            var end = System.Environment.TickCount64 + capMs;
            while (!Idle && System.Environment.TickCount64 < end) Thread.Sleep(5);
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);
        public override SynchronizationContext CreateCopy() => this;
    }

    // The task's back stack, with Android's lifecycle order. Every change runs as a message on the UI thread.
    internal static class Activities
    {
        internal static readonly List<Activity> Stack = new List<Activity>();
        internal static Activity Top => Stack.Count > 0 ? Stack[Stack.Count - 1] : null;

        internal static void Start(Activity from, Intent intent, int requestCode) => UiThread.Post(() => Launch(from, intent, requestCode));
        internal static void Finish(Activity a) { a.finishing = true; UiThread.Post(() => Remove(a)); }
        internal static void Recreate(Activity a) => UiThread.Post(() => DoRecreate(a));

        static bool Step(Activity a, string step, Bundle bundle = null, Intent intent = null)
        {
            try { a.Lifecycle(step, bundle, intent); return true; }
            catch (Exception e) { Device.Crash(e); return false; }
        }

        static void Resume(Activity a)
        {
            foreach (var r in a.pendingResults.ToArray())
            {
                a.pendingResults.Remove(r);
                try { r(); } catch (Exception e) { Device.Crash(e); }
            }
            if (!Step(a, "resume")) Drop(a);
        }

        // A crash in a lifecycle call ends that screen without further calls, and the one below comes back.
        static void Drop(Activity a)
        {
            bool wasTop = a == Top;
            Stack.Remove(a);
            a.destroyed = true;
            Dialogs.Drop(a);
            if (wasTop && Top is Activity below && !below.resumed) Resume(below);
        }

        static void Launch(Activity from, Intent intent, int requestCode)
        {
            if (Device.Exited) return;
            if (intent.Component == null) { Implicit(from, intent, requestCode); return; }
            var type = intent.Component;
            var attr = type.GetCustomAttribute<ActivityAttribute>();
            var mode = attr?.LaunchMode ?? LaunchMode.Multiple;
            var top = Top;
            Activity existing = null;
            // SingleTop reuses only the current top. The next rule reuses the newest unfinished
            // instance anywhere in this one stack and destroys everything above it. Every mode
            // stays in this single stack, whereas Android can give an activity a task of its own.
            if (mode == LaunchMode.SingleTop && top != null && top.GetType() == type && !top.finishing) existing = top;
            if (mode >= LaunchMode.SingleTask) existing = Stack.LastOrDefault(x => x.GetType() == type && !x.finishing);
            if (existing != null)
            {
                if (requestCode >= 0 && from != existing) { existing.resultTo = from; existing.requestCode = requestCode; }
                while (Top != existing) Destroy(Top);
                if (existing.resumed) Step(existing, "pause");
                Step(existing, "newintent", intent: intent);
                if (!existing.started) { Step(existing, "restart"); Step(existing, "start"); }
                Resume(existing);
                return;
            }
            var a = (Activity)Activator.CreateInstance(type);
            a.Intent = intent;
            a.Title = attr?.Label;
            if (requestCode >= 0) { a.resultTo = from; a.requestCode = requestCode; }
            if (top != null && top.resumed) Step(top, "pause");
            Stack.Add(a);
            if (!Step(a, "create")) { Drop(a); return; }
            if (a.finishing) return;
            if (!Step(a, "start")) { Drop(a); return; }
            Resume(a);
            // The old top is stopped only after the new one is resumed. It is left paused, not
            // stopped, when the new activity's theme names Dialog, as Android leaves an activity
            // visible under a dialog-themed one.
            if (top != null && top.started && Stack.Contains(a) && !(attr?.Theme ?? "").Contains("Dialog")) Step(top, "stop");
        }

        static void Destroy(Activity a)
        {
            if (a.resumed) Step(a, "pause");
            if (a.started) Step(a, "stop");
            Stack.Remove(a);
            Step(a, "destroy");
            Dialogs.Drop(a);
        }

        static void Remove(Activity a)
        {
            if (!Stack.Contains(a)) return;
            bool wasTop = a == Top;
            if (a.resumed) Step(a, "pause");
            Stack.Remove(a);
            var to = a.resultTo;
            if (to != null && Stack.Contains(to))
                to.pendingResults.Add(() => to.DeliverResult(a.requestCode, a.resultCode, a.resultData));
            if (wasTop && Top is Activity below && !below.finishing && !below.resumed)
            {
                if (!below.started) { Step(below, "restart"); Step(below, "start"); }
                Resume(below);
            }
            if (a.started) Step(a, "stop");
            Step(a, "destroy");
            Dialogs.Drop(a);
        }

        static void DoRecreate(Activity a)
        {
            int i = Stack.IndexOf(a);
            if (i < 0 || a.finishing) return;
            if (a.resumed) Step(a, "pause");
            if (a.started) Step(a, "stop");
            Step(a, "destroy");
            Dialogs.Drop(a);
            var n = (Activity)Activator.CreateInstance(a.GetType());
            n.Intent = a.Intent;
            n.Title = a.Title;
            n.resultTo = a.resultTo;
            n.requestCode = a.requestCode;
            foreach (var x in Stack) if (x.resultTo == a) x.resultTo = n;
            Stack[i] = n;
            // The new instance gets an empty Bundle, since no save-state step runs on the old one,
            // whereas Android passes on what onSaveInstanceState wrote.
            if (!Step(n, "create", new Bundle()) || n.finishing) { if (!n.finishing) Drop(n); return; }
            Step(n, "start");
            if (n == Top) Resume(n);
        }

        // Intents for other apps: the camera writes a blank JPEG where it was asked to (after `camera cancel` it is cancelled once); the rest is recorded.
        static void Implicit(Activity from, Intent intent, int requestCode)
        {
            if (intent.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                var uri = intent.extras.TryGetValue(Android.Provider.MediaStore.ExtraOutput, out var o) ? o as Android.Net.Uri : null;
                bool ok = uri?.LocalPath != null && !Device.CameraCancels;
                Device.CameraCancels = false;
                External(() =>
                {
                    if (ok) File.WriteAllBytes(uri.LocalPath, Device.BlankJpeg(640, 480));
                    if (requestCode >= 0 && from != null)
                        from.pendingResults.Add(() => from.DeliverResult(requestCode, ok ? Result.Ok : Result.Canceled, null));
                    return 0;
                });
                return;
            }
            Device.Event("intent", intent.ToString());
            if (requestCode >= 0 && from != null) from.DeliverResult(requestCode, Result.Canceled, null);
        }

        // Another app's screen (scanner, picker, camera) comes over the top activity and goes again.
        internal static Task<T> External<T>(Func<T> produce)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            UiThread.Post(() =>
            {
                var top = Top;
                if (top != null && top.resumed) Step(top, "pause");
                if (top != null && top.started) Step(top, "stop");
                UiThread.Post(() =>
                {
                    T result = default;
                    try { result = produce(); } catch (Exception e) { Device.Crash(e); }
                    if (top != null && top == Top && !top.finishing)
                    {
                        Step(top, "restart");
                        Step(top, "start");
                        Resume(top);
                    }
                    tcs.SetResult(result);
                });
            });
            return tcs.Task;
        }
    }

    internal static class Services
    {
        static readonly Dictionary<Type, Service> running = new Dictionary<Type, Service>();
        static int startId;

        static Service Get(Type type)
        {
            if (!running.TryGetValue(type, out var s))
            {
                running[type] = s = (Service)Activator.CreateInstance(type);
                s.OnCreate();
            }
            return s;
        }

        internal static ComponentName Start(Intent intent)
        {
            UiThread.Post(() => Get(intent.Component).OnStartCommand(intent, 0, ++startId));
            return new ComponentName(ResTable.PackageName, intent.Component.FullName);
        }

        internal static bool Bind(Intent intent, IServiceConnection conn)
        {
            UiThread.Post(() => conn.OnServiceConnected(new ComponentName(ResTable.PackageName, intent.Component.FullName), Get(intent.Component).OnBind(intent)));
            return true;
        }
    }

    internal static class Dialogs
    {
        static readonly List<Dialog> open = new List<Dialog>();
        internal static void Show(Dialog d) { lock (open) { d.owner ??= Activities.Top; open.Remove(d); open.Add(d); } }
        internal static void Close(Dialog d) { lock (open) open.Remove(d); }
        internal static bool IsOpen(Dialog d) { lock (open) return open.Contains(d); }
        internal static void Drop(Activity a) { lock (open) open.RemoveAll(d => d.owner == a); }
        internal static void Clear() { lock (open) open.Clear(); }
        internal static Dialog Current { get { lock (open) return open.LastOrDefault(d => d.owner == Activities.Top); } }
    }

    internal static class Popups
    {
        static PopupMenu current;
        internal static void Show(PopupMenu p) { current?.Dismiss(); current = p; }
        internal static bool Close(PopupMenu p) { if (current != p) return false; current = null; return true; }
        internal static PopupMenu Current => current != null && current.owner == Activities.Top ? current : null;
    }

    // The object PopupMenu keeps in its private field mPopup, found by the app through Java reflection.
    internal sealed class MenuPopupHelper : Java.Lang.Object
    {
        /// <summary>
        /// Does nothing here, so icons are not forced to show as AndroidX's helper would make them.
        /// </summary>
        void setForceShowIcon(bool forceShow) { }
    }
}
