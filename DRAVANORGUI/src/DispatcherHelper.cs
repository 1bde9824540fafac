using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace DRAVANOR.GUI;

/// <summary>
/// Can be used to allow threads to execute on the Main thread.
/// Use Setup(Dispatcher.CurrentDispatcher) to setup the DispatcherHelper.
/// </summary>
public static class DispatcherHelper
{
    static Dispatcher _gui_dispatcher = null;
    /// <summary>
    /// Null until Setup has run, or again after UnSetup.
    /// </summary>
    static Thread _gui_thread => _gui_dispatcher?.Thread;

    /// <summary>
    /// Setup the DispatcherHelper to use the given dispatcher.
    /// </summary>
    /// <param name="gui_dispatcher"></param>
    public static void Setup(Dispatcher gui_dispatcher)
    {
        _gui_dispatcher = gui_dispatcher;
    }

    /// <summary>
    /// Undo Setup().
    /// </summary>
    public static void UnSetup()
    {
        _gui_dispatcher = null;
    }

    /// <summary>
    /// If called from a thread that isn't the main thread (the main thread executed Setup) , action is started on main thread. Otherwise action directly is run.
    /// </summary>
    /// <param name="action"></param>
    public static void CheckBeginInvokeOnUI(Action action)
    {
        if (_gui_dispatcher == null)
        {
            throw new Exception("DispatcherHelper not initialized");
        }
        // On the dispatcher's own thread the action runs synchronously, before this method
        // returns, instead of being queued.
        if (_gui_thread == Thread.CurrentThread) action();
        else
            _gui_dispatcher.BeginInvoke(action);
    }

    /// <summary>
    /// If called from a thread that isn't the main thread (the main thread executed Setup) , action is started on main thread. Otherwise action directly is run.
    /// </summary>
    /// <param name="func_async"></param>
    public static void CheckBeginInvokeOnUIAsync(Func<Task> func_async)
    {
        if (_gui_dispatcher == null)
        {
            throw new Exception("DispatcherHelper not initialized");
        }
        // The returned task is not awaited on either path, so exceptions from func_async are not
        // observed here.
        if (_gui_thread == Thread.CurrentThread) func_async();
        else
            _gui_dispatcher.BeginInvoke(func_async);
    }


    /// <summary>
    /// If called from a thread that isn't the main thread (the main thread executed Setup), action is started on main thread and the thread waits till the action is completed.
    /// Otherwise action directly is run.
    /// </summary>
    /// <param name="action"></param>
    public static void CheckInvokeOnUI(Action action)
    {
        if (_gui_dispatcher == null)
        {
            throw new Exception("DispatcherHelper not initialized");
        }
        if (_gui_thread == Thread.CurrentThread) action();
        else
            _gui_dispatcher.Invoke(action);
    }

    /// <summary>
    /// If called from a thread that isn't the main thread (the main thread executed Setup), action is started on main thread and the thread waits till the action is completed.
    /// Otherwise action directly is run.
    /// </summary>
    /// <param name="func_async"></param>
    public static void CheckInvokeOnUIAsync(Func<Task> func_async)
    {
        if (_gui_dispatcher == null)
        {
            throw new Exception("DispatcherHelper not initialized");
        }
        // Invoke waits only until func_async returns its task, not until that task completes.
        if (_gui_thread == Thread.CurrentThread) func_async();
        else
            _gui_dispatcher.Invoke(func_async);
    }

    /// <summary>
    /// Executes func on a STA thread and returns the result.
    /// </summary>
    /// <param name="func"></param>
    /// <returns></returns>
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public static T RunOnSTAThread<T>(Func<T> func)
    {
        T result = default;
        ExceptionDispatchInfo error = null;
        // The thread is joined right after, so syncEvent.Wait adds no further ordering.
        var syncEvent = new ManualResetEventSlim(false);
        var thread = new Thread(() =>
        {
            // If func throws, the exception is captured and rethrown on the calling thread.
            try { result = func(); }
            catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
            finally { syncEvent.Set(); }
        });
        // Apartment state must be set before Start; setting it afterwards throws.
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        syncEvent.Wait();  // <--- This causes your main thread to stall
        thread.Join();
        error?.Throw();
        // A null result is treated as failure, so a func that legitimately returns null, or a
        // reference type default, always throws.
        return result ?? throw new Exception("Failed to execute action on sta thread");
    }
}
