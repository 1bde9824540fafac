/*
 * Extends the live graph tab so that each stream handler it creates gets this tab's acceleration
 * plot sensor config, which is edited through a view model tied to the plot. When the settings
 * watcher reports a change, the change goes to the plot, to the current stream handler if there is
 * one, and to the cursor control. The plot is then redrawn under its sync root lock.
 */
using System.IO;
using System.Threading;
using DRAVANOR.MobileSens.SerialIf.GUI.V1_0_0;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.settings;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public class ConfigureLiveGraphTabViewModel
        : LiveGraphTabViewModel
    {
        public AccPlotSensorConfig AccPlotSensCfg { get; }

        public AccPlotSensorConfigViewModel AccPlotSensCfgVM { get; }

        public ConfigureLiveGraphTabViewModel
            ( IMobileSensViewModelProvider  deviceVMProvider
            , SemaphoreSlim                 streamSem
            )
            : base (deviceVMProvider, streamSem)
        {
            AccPlotSensCfg = new AccPlotSensorConfig();
            // The base constructor has already run by this point, so PlotVM exists and can be
            // passed here.
            AccPlotSensCfgVM = new AccPlotSensorConfigViewModel(PlotVM, AccPlotSensCfg);

            SettingsWatcher.SettingsUpdated += SettingsWatcher_SettingsUpdated;
        }

        private void SettingsWatcher_SettingsUpdated()
        {
            PlotVM.SettingsUpdated();
            // There is no handler until a stream starts or a file is loaded.
            CurStreamHandler?.SettingsUpdated();
            PlotCursorControlVM.SettingsUpdated();

            lock (PlotVM.SyncRoot)
            {
                PlotVM.Invalidate();
            }
        }

        /// <inheritdoc/>
        protected override DRAVANOR.Result<IString> CurStreamCreate(Stream configStream)
        {
            // Each new handler is given the same config instance that this tab holds.
            CurStreamHandler = new StreamPlotHandler(LPlotVM)
            {
                AccPlotSensorCfg = AccPlotSensCfg,
            };
            return CurStreamHandler.Create(configStream);
        }
    }
}
