using System.Text;
using DRAVANOR.GUI;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    /// <summary>
    /// Prompts the user whether statistic and/or counter memory should be freed.
    /// </summary>
    public class StatFreeMemDialogViewModel : DlgViewModelAsync
    {
        /// <summary>
        /// Flags if statistic memory should be freed.
        /// </summary>
        public bool FreeStatistic { get; }

        /// <summary>
        /// Flags if counter memory should be freed.
        /// </summary>
        public bool FreeCounters { get; }

        /// <summary>
        /// Flags if alarm state memory should be freed.
        /// </summary>
        public bool FreeAlarmState { get; }

        /// <summary>
        /// Prompt text displayed in dialog window.
        /// </summary>
        public string Text
        {
            get
            {
                StringBuilder text = new();
                // The alarm state flag is not listed here, so the prompt only names counters and
                // statistics.
                text.AppendLine("Memory has reached a critical Threshold:");
                if (FreeCounters)
                {
                    text.AppendLine("\t- Counters");
                }
                if (FreeStatistic)
                {
                    text.AppendLine("\t- Statistics");
                }
                text.AppendLine("Free Memory?");
                return text.ToString();
            }
        }

        /// <summary>
        /// ViewModel of MobileSens device for which the memory should be freed.
        /// </summary>
        public MobileSensViewModel DeviceVM { get; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public StatFreeMemDialogViewModel(MobileSensViewModel deviceVM, bool freeCounters, bool freeStatistic, bool freeAlarmState)
        {
            DeviceVM = deviceVM;
            FreeCounters = freeCounters;
            FreeStatistic = freeStatistic;
            FreeAlarmState = freeAlarmState;
        }

        /// <inheritdoc cref="DlgViewModelAsync.OnOkAsync"/>
        protected override async System.Threading.Tasks.Task OnOkAsync()
        {
            // Without a device protocol, nothing is freed and the dialog just closes.
            ApplicationProtocol applProto = DeviceVM?.Model?.ApplProto;
            if (applProto != null)
            {
                await DRAVANOR.GUI.ActionDialogViewModel.ShowDialogAsync(
                    FixedStringHelpers.ToFixedString("Free Memory"),
                    async (group) =>
                    {
                        if (FreeStatistic)
                        {
                            using var statAction = group.AddAction(FixedStringHelpers.ToFixedString("Free Stat Mem"));

                            // Statistics are freed before counters. Each step is awaited, so the
                            // two requests never overlap.
                            await applProto.StatisticsFreeSectorsAsync(
                                ApplicationProtocol.StatisticFreeTarget.STATISTICS,
                                ApplicationProtocol.StatisticFreeMode.CAUTIOUS);
                        }
                        if (FreeCounters)
                        {
                            using var statAction = group.AddAction(FixedStringHelpers.ToFixedString("Free Counter Mem"));

                            await applProto.StatisticsFreeSectorsAsync(
                                ApplicationProtocol.StatisticFreeTarget.COUNTERS,
                                ApplicationProtocol.StatisticFreeMode.CAUTIOUS);
                        }
                    });
            }
            // The base closes the dialog after both steps have finished, whether or not a
            // protocol was available.
        }

        /// <summary>
        /// Prompts the dialog <see cref="StatFreeMemDialog"/>.
        /// </summary>
        /// <param name="deviceVM">MobileSens devices for which to show to prompt.</param>
        /// <param name="freeCounters">Flag if counters should be freed.</param>
        /// <param name="freeStatistic">Flag if statistics should be freed.</param>
        /// <param name="freeAlarmState">Flag if alarm states should be freed.</param>
        public static void ShowDialog(MobileSensViewModel deviceVM, bool freeCounters, bool freeStatistic, bool freeAlarmState)
        {
            ShowDialog(new(deviceVM, freeCounters, freeStatistic, freeAlarmState));
        }

        /// <summary>
        /// Prompts the dialog <see cref="StatFreeMemDialog"/>.
        /// </summary>
        /// <param name="vm">MobileSens view model for which to show to prompt.</param>
        public static void ShowDialog(StatFreeMemDialogViewModel vm)
        {
            // The dialog is modal and owned by the currently active window.
            new StatFreeMemDialog(vm, WindowHandler.Instance.ActiveWindow).ShowDialog();
        }
    }
}
