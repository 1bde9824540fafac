/*
 * Base for log view models that can save a raw copy of an incoming stream and turn the stream into
 * statistic logs; subclasses supply the parser and a log type.
 */
using DRAVANOR.Device;
using DRAVANOR.GUI;
using System;
using System.IO;
using System.Threading.Tasks;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public abstract class LogControlViewModel : LogHandleViewModel
    {
        public abstract string LogType { get;}

        public async Task CreateRawDumpAsync(Stream stream)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "MobileSensControl");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // The name has minute resolution and File.Create overwrites, so of two dumps in the
            // same minute only the second is kept.
            path = Path.Combine(path, $"{DateTime.Now:yyyy_M_d__HH_mm}_raw_dump.bin");
            using (var fs = File.Create(path))
            {
                await stream.CopyToAsync(fs);
            }
            // Rewinds so the same stream can be parsed afterwards; the copy starts at the current
            // position, and the stream must be seekable.
            stream.Position = 0;
        }

        public void LoadStatistics(Stream stream)
        {
            var res = ParseLog(stream);
            if (res.IsOk)
            {
                LogListVM = new(DRAVANOR.GUI.LogViewModelFactory.CreateViewModels(res.Value));
            }
            else
            {
                MessageService.Current.Send(MessageType.Error, $"Failed to load log[{res.Error}]".ToFixedString());
            }
        }
        public abstract Result<StatisticLog[], IString> ParseLog(Stream stream);
    }
}
