/*
 * Erases the device's stored records before running a caller-supplied operation, gated by the
 * static `_forceRecErase` flag and the service-mode argument. The two Exec methods open their own
 * action dialog, and the two IncAction methods run inside the caller's action group and return the
 * worker's result. In service mode with the flag set, the user confirms with a Yes/No box: Yes
 * erases and then runs the callback, and No returns an "Abort Record-Erase" error. Otherwise the
 * worker runs with `onlyExecFunc` true, so it skips the erase and only runs the callback. The
 * private full and quick workers differ only in which protocol erase they await.
 */
using DRAVANOR.GUI;
using DRAVANOR.SerialIf;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public static class RecordDeleteHelpers
    {
        /// <summary>
        /// Process-wide switch shared by every caller; it starts true. While true, any service-mode
        /// call must erase records, after the user confirms, before the callback runs.
        /// </summary>
        private static bool _forceRecErase = true;

        /// <summary>
        /// Hosts the whole sequence in a new action dialog titled `title`; the callback receives
        /// that dialog's action group.
        /// </summary>
        public static async Task<Result<IString>> ExecRecordFullEraseAsync(ApplicationProtocol ApplProto, bool IsOpen, bool IsService, IString title, Func<IActionGroup, Task> execute)
        {
            if (ApplProto is not null)
            {
                if (IsService && _forceRecErase)
                {
                    MessageBoxResult result = MessageBox.Show(WindowHandler.Instance.ActiveWindow, "Records must be erased to execute this Operation. Erase all Records?", "Delete Records", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                    if (result == MessageBoxResult.Yes)
                    {
                        // `onlyExecFunc` is false here, so the worker performs the full erase
                        // before the callback.
                        _ = await ActionDialogViewModel.ShowDialogAsync(title, async action =>
                           await _fullEraseIncAction(ApplProto, IsOpen, IsService, action, execute, false));

                        // The dialog's own result is discarded, so this returns Ok once the dialog
                        // finishes even if the erase reported an error inside it.
                        return Result<IString>.Ok;
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        return Result<IString>.FromError("Abort Record-Erase".ToFixedString());
                    }
                }
            }

            // Reached when erasing is not forced, or when the call is not in service mode; also
            // reached with a null `ApplProto` outside service mode, where the worker can only run
            // the callback.
            if (!_forceRecErase || !IsService)
            {
                _ = await ActionDialogViewModel.ShowDialogAsync(title, async action =>
                       await _fullEraseIncAction(ApplProto, IsOpen, IsService, action, execute, true));

                return Result<IString>.Ok;
            }

            // Only reached in service mode with the flag set and a null `ApplProto`, because no
            // erase can be issued then.
            return Result<IString>.FromError("Failed Record-Erase".ToFixedString());
        }
        /// <summary>
        /// Same decision flow as the full-erase variant, but the worker awaits
        /// `RecordQuickEraseAsync` on the protocol.
        /// </summary>
        public static async Task<Result<IString>> ExecRecordQuickEraseAsync(ApplicationProtocol ApplProto, bool IsOpen, bool IsService, IString title, Func<IActionGroup, Task> execute)
        {
            if (ApplProto is not null)
            {
                if (IsService && _forceRecErase)
                {
                    MessageBoxResult result = MessageBox.Show(WindowHandler.Instance.ActiveWindow, "Records must be erased to execute this Operation. Erase all Records?", "Delete Records", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                    if (result == MessageBoxResult.Yes)
                    {
                        _ = await ActionDialogViewModel.ShowDialogAsync(title, async action =>
                           await _quickEraseIncAction(ApplProto, IsOpen, IsService, action, execute, false));
                        return Result<IString>.Ok;
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        return Result<IString>.FromError("Abort Record-Erase".ToFixedString());
                    }
                }
            }

            if (!_forceRecErase || !IsService)
            {
                _ = await ActionDialogViewModel.ShowDialogAsync(title, async action =>
                       await _quickEraseIncAction(ApplProto, IsOpen, IsService, action, execute, true));

                return Result<IString>.Ok;
            }

            return Result<IString>.FromError("Failed Record-Erase".ToFixedString());
        }

        /// <summary>
        /// Runs in an existing action group instead of opening a dialog, and returns the worker's
        /// result, so an erase failure reaches the caller as an error.
        /// </summary>
        public static async Task<Result<IString>> RecordFullEraseIncActionAsync(ApplicationProtocol ApplProto, bool IsOpen, bool IsService, IActionGroup actionGroup, Func<IActionGroup, Task> execute)
        {
            if (ApplProto is not null)
            {
                if (IsService && _forceRecErase)
                {
                    MessageBoxResult result = MessageBox.Show(WindowHandler.Instance.ActiveWindow, "Records must be erased to execute this Operation. Erase all Records?", "Delete Records", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                    if (result == MessageBoxResult.Yes)
                    {
                        return await _fullEraseIncAction(ApplProto, IsOpen, IsService, actionGroup, execute, false);
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        return Result<IString>.FromError("Abort Record-Erase".ToFixedString());
                    }
                }
            }

            // Same fallback as the dialog variants: run the callback without erasing, or fail when
            // service mode requires an erase but no protocol is available.
            return !_forceRecErase || !IsService ? await _fullEraseIncAction(ApplProto, IsOpen, IsService, actionGroup, execute, true) : Result<IString>.FromError("Failed Record-Erase".ToFixedString());
        }

        /// <summary>
        /// Quick-erase counterpart of `RecordFullEraseIncActionAsync`, with the same prompt and
        /// return rules.
        /// </summary>
        public static async Task<Result<IString>> RecordQuickEraseIncActionAsync(ApplicationProtocol ApplProto, bool IsOpen, bool IsService, IActionGroup actionGroup, Func<IActionGroup, Task> execute)
        {
            if (ApplProto is not null)
            {
                if (IsService && _forceRecErase)
                {
                    MessageBoxResult result = MessageBox.Show(WindowHandler.Instance.ActiveWindow, "Records must be erased to execute this Operation. Erase all Records?", "Delete Records", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes);
                    if (result == MessageBoxResult.Yes)
                    {
                        return await _quickEraseIncAction(ApplProto, IsOpen, IsService, actionGroup, execute, false);
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        return Result<IString>.FromError("Abort Record-Erase".ToFixedString());
                    }
                }
            }

            return !_forceRecErase || !IsService ? await _quickEraseIncAction(ApplProto, IsOpen, IsService, actionGroup, execute, true) : Result<IString>.FromError("Failed Record-Erase".ToFixedString());
        }

        public static void EnableRecordEraseFlag()
        {
            _forceRecErase = true;
        }

        public static void DisableRecordEraseFlag()
        {
            _forceRecErase = false;
        }

        /// <summary>
        /// Flips the shared flag, which changes the behaviour of every later call from any caller.
        /// </summary>
        public static void ToggleRecordEraseFlagState()
        {
            if (_forceRecErase)
            {
                _forceRecErase = false;
            }
            else
            {
                _forceRecErase = true;
            }
        }

        public static bool GetRecordEraseFlagState()
        {
            return _forceRecErase;
        }

        /// <summary>
        /// Worker that erases and then runs the callback. The callback runs only when `IsOpen` is
        /// true. The erase runs only with a protocol, service mode and `onlyExecFunc` false. An
        /// erase error marks the action as failed and returns before the callback runs.
        /// </summary>
        private static async Task<Result<IString>> _fullEraseIncAction(ApplicationProtocol ApplProto, bool IsOpen, bool IsService, IActionGroup actionGroup, Func<IActionGroup, Task> execute, bool onlyExecFunc)
        {
            bool execFunc = true;
            if (!IsOpen)
            {
                execFunc = false;
            }

            if (ApplProto is not null)
            {
                if (IsService && !onlyExecFunc)
                {
                    // The action is disposed when the block exits, including on the early error
                    // return.
                    using (IAction delAction = actionGroup.AddAction("Deleting Records".ToFixedString()))
                    {
                        Result<SerialIfError> delResult = await ApplProto.RecordFullEraseAsync();
                        if (delResult.IsError)
                        {
                            delAction.SetError(Errors.GetErrorMessage(delResult));
                            return Result<IString>.FromError(Errors.GetErrorMessage(delResult));
                        }
                        delAction.Complete();
                    }
                }
            }

            // A null `execute` is allowed; the method then only erases and returns Ok.
            if (execFunc && execute is not null)
            {
                await execute(actionGroup);
            }

            return Result<IString>.Ok;
        }

        /// <summary>
        /// Identical to `_fullEraseIncAction` except that it awaits the protocol's quick erase.
        /// </summary>
        private static async Task<Result<IString>> _quickEraseIncAction(ApplicationProtocol ApplProto, bool IsOpen, bool IsService, IActionGroup actionGroup, Func<IActionGroup, Task> execute, bool onlyExecFunc)
        {
            bool execFunc = true;
            if (!IsOpen)
            {
                execFunc = false;
            }

            if (ApplProto is not null)
            {
                if (IsService && !onlyExecFunc)
                {
                    using (IAction delAction = actionGroup.AddAction("Deleting Records".ToFixedString()))
                    {
                        Result<SerialIfError> delResult = await ApplProto.RecordQuickEraseAsync();
                        if (delResult.IsError)
                        {
                            delAction.SetError(Errors.GetErrorMessage(delResult));
                            return Result<IString>.FromError(Errors.GetErrorMessage(delResult));
                        }
                        delAction.Complete();
                    }
                }
            }

            if (execFunc && execute is not null)
            {
                await execute(actionGroup);
            }

            return Result<IString>.Ok;
        }
    }
}
