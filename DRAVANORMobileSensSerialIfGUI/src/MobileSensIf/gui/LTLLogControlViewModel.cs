/*
 * Specializes the log control for logs of type "LTL". Parsing delegates to LTLFactory, and each
 * time the base class calls Update, the selected log's model is pushed into one plot view model,
 * which rebuilds its plot.
 */
using DRAVANOR;
using DRAVANOR.Device;
using DRAVANOR.GUI;
using DRAVANOR.MobileSens.SerialIf.GUI;
using DRAVANOR.MobileSens.SerialIf.V1_0_0.LTL;
using DRAVANOR.Plot.GUI;
using DRAVANOR.Plot.GUI.gui;
using DRAVANOR.Plot.GUI.oxy;
using System.IO;

namespace MobileSensIf.gui
{
    public class LTLLogControlViewModel : LogControlViewModel
    {
        public override string LogType => "LTL";

        public override Result<StatisticLog[], IString> ParseLog(Stream stream)
        {
            return LTLFactory.ParseLTLLogs(stream);
        }
        
        public LogPlotViewModel LogPlot { get; }

        public LTLLogControlViewModel()
        {
            LogPlot = new LogPlotViewModel();
        }

        protected override void Update()
        {
            // With no list or no selection, the plot keeps whatever log it last showed.
            if (LogListVM?.SelectedLog == null) return;
            LogPlot.Log = LogListVM.SelectedLog.Model;
        }
    }
}
