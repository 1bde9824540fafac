using DRAVANOR.Device;
using DRAVANOR.MobileSens.SerialIf.Application;
using DRAVANOR.SerialIf;

namespace DRAVANOR.MobileSens.SerialIf
{
    /// <summary>
    /// The application command set of the service mode over a <see cref="SerialIfProtocol"/>. One command
    /// group byte per area, sub-commands numbered in the order of the methods; integers little-endian;
    /// bulk reads are SerialIf streams.
    /// </summary>
    public partial class ApplicationProtocol
    {
        #region Command codes

        /// <summary>Configuration: version, active block, stored and default block.</summary>
        public const byte GrpConfig = 0x01;
        public const byte SubConfigGetVersion = 0x00;
        public const byte SubConfigGet = 0x01;
        public const byte SubConfigSet = 0x02;
        public const byte SubConfigSave = 0x03;
        public const byte SubConfigLoad = 0x04;
        public const byte SubConfigSetDefault = 0x05;
        public const byte SubConfigDelete = 0x06;

        /// <summary>Record memory.</summary>
        public const byte GrpRecord = 0x02;
        public const byte SubRecordGetVersion = 0x00;
        public const byte SubRecordGetData = 0x01;
        public const byte SubRecordFullErase = 0x02;
        public const byte SubRecordQuickErase = 0x03;

        /// <summary>Statistics log, counters and their memories.</summary>
        public const byte GrpStatistic = 0x03;
        public const byte SubStatisticGetVersion = 0x00;
        public const byte SubStatisticGetData = 0x01;
        public const byte SubStatisticGetCounters = 0x02;
        public const byte SubStatisticGetInfo = 0x03;
        public const byte SubStatisticFreeSectors = 0x04;

        /// <summary>Long-term log.</summary>
        public const byte GrpLTL = 0x04;
        public const byte SubLTLGetData = 0x00;
        public const byte SubLTLGetInfo = 0x01;

        /// <summary>Device: hardware, battery, clock, LEDs, error log.</summary>
        public const byte GrpDevice = 0x05;
        public const byte SubDeviceGetHWInfos = 0x00;
        public const byte SubDeviceUBattRawGet = 0x01;
        public const byte SubDeviceDateTimeGet = 0x02;
        public const byte SubDeviceDateTimeSet = 0x03;
        public const byte SubDeviceLEDSet = 0x04;
        public const byte SubDeviceGetErrorInfo = 0x05;
        public const byte SubDeviceGetErrors = 0x06;
        public const byte SubDeviceGetAllErrors = 0x07;

        /// <summary>Device data blocks (factory, user); Param = <see cref="DeviceDataPart"/>.</summary>
        public const byte GrpDeviceData = 0x06;
        public const byte SubDeviceDataRead = 0x00;
        public const byte SubDeviceDataWrite = 0x01;

        /// <summary>Memories: internal data flash and external flash.</summary>
        public const byte GrpMemory = 0x07;
        public const byte SubMemoryDataFlashErase = 0x00;
        public const byte SubMemoryDataFlashWrite = 0x01;
        public const byte SubMemoryDataFlashRead = 0x02;
        public const byte SubMemoryFlashErase = 0x03;
        public const byte SubMemoryFlashWrite = 0x04;
        public const byte SubMemoryFlashRead = 0x05;

        /// <summary>Sensors: live stream, single sample set, accelerometer control.</summary>
        public const byte GrpSensor = 0x08;
        public const byte SubSensorStreamGetConfig = 0x00;
        public const byte SubSensorStreamData = 0x01;
        public const byte SubSensorReadData = 0x02;
        public const byte SubSensorAccEnable = 0x03;
        public const byte SubSensorAccGetCountIrq1 = 0x04;
        public const byte SubSensorAccGetCountIrq2 = 0x05;
        public const byte SubSensorAccResetCount = 0x06;
        public const byte SubSensorAccReset = 0x07;

        /// <summary>LED Param bits.</summary>
        public const ushort LEDParamEnable = 0x01;
        public const ushort LEDParamLed0 = 0x02;
        public const ushort LEDParamLed1 = 0x04;

        /// <summary>Timeout of commands that erase or write flash.</summary>
        public const uint LongTimeoutMS = 10000;

        #endregion

        /// <summary>The two device data blocks (value = Param).</summary>
        public enum DeviceDataPart : ushort
        {
            Factory = 0x00,
            User = 0x01,
        }

        /// <summary>The memory a free request works on (value = low byte of Param).</summary>
        public enum StatisticFreeTarget : byte
        {
            STATISTICS = 0x00,
            COUNTERS = 0x01,
        }

        /// <summary>How much a free request frees (value = high byte of Param): CAUTIOUS frees every full
        /// sector and keeps the one being written.</summary>
        public enum StatisticFreeMode : byte
        {
            CAUTIOUS = 0x00,
        }

        public ApplicationProtocol(SerialIfProtocol serialIf)
        {
            SerialIf = serialIf;
        }

        public SerialIfProtocol SerialIf { get; }

        private Task<Result<SerialIfError>> Command(byte group, byte sub, ushort param = 0, byte[]? payload = null, uint timeoutMS = 0)
        {
            Message msg = Msg(group, sub, param, payload);
            return timeoutMS == 0 ? SerialIf.RequestResultAsync(msg) : SerialIf.RequestResultAsync(msg, timeoutMS);
        }

        private Task<Result<T, SerialIfError>> Request<T>(byte group, byte sub, Func<Message, T> convert, ushort param = 0, byte[]? payload = null)
        {
            Message msg = Msg(group, sub, param, payload);
            return SerialIf.RequestAsync(msg, convert);
        }

        private static Message Msg(byte group, byte sub, ushort param = 0, byte[]? payload = null)
            => payload is null ? new Message(group, sub, param) : new Message(group, sub, param, payload.AsSpan());

        private static byte[] AddressPayload(uint address, uint size)
        {
            byte[] payload = new byte[8];
            BitConverter.TryWriteBytes(payload.AsSpan(0), address);
            BitConverter.TryWriteBytes(payload.AsSpan(4), size);
            return payload;
        }

        /// <summary>
        /// Writes <paramref name="data"/> in requests of u32 address + at most MaxPayloadSize - 4 bytes, each
        /// reported to <paramref name="action"/>.
        /// </summary>
        internal static async Task<Result<SerialIfError>> WriteChunkedAsync(SerialIfProtocol serialIf, byte group, byte sub,
            uint address, byte[] data, uint timeoutMS, IProgressAction? action)
        {
            int chunk = (int)serialIf.MaxPayloadSize - sizeof(uint);
            for (int offset = 0; offset < data.Length; offset += chunk)
            {
                int size = Math.Min(chunk, data.Length - offset);
                byte[] payload = new byte[sizeof(uint) + size];
                BitConverter.TryWriteBytes(payload.AsSpan(0), address + (uint)offset);
                data.AsSpan(offset, size).CopyTo(payload.AsSpan(sizeof(uint)));
                var res = await serialIf.RequestResultAsync(Msg(group, sub, 0, payload), timeoutMS);
                if (res.IsError)
                {
                    return res;
                }
                action?.Report((uint)size);
            }
            return Result<SerialIfError>.Ok;
        }

        #region Config

        /// <summary>Header of the configuration layout of the firmware (8 bytes).</summary>
        public Task<Result<Header, SerialIfError>> GetConfigVersionAsync()
            => Request(GrpConfig, SubConfigGetVersion, m => Header.FromBytes(m.Payload));

        /// <summary>The active configuration block as answered (116 or 144 bytes).</summary>
        public Task<Result<Message, SerialIfError>> ConfigGetDataAsync()
            => Request(GrpConfig, SubConfigGet, m => m);

        /// <summary>Sets the active configuration to the block <paramref name="data"/>.</summary>
        public Task<Result<SerialIfError>> ConfigSetDataAsync(byte[] data)
            => Command(GrpConfig, SubConfigSet, 0, data);

        /// <summary>Stores the active configuration.</summary>
        public Task<Result<SerialIfError>> ConfigSaveAsync()
            => Command(GrpConfig, SubConfigSave, timeoutMS: LongTimeoutMS);

        /// <summary>Makes the stored configuration the active one; answers the block.</summary>
        public Task<Result<Message, SerialIfError>> ConfigLoadDataAsync()
            => Request(GrpConfig, SubConfigLoad, m => m);

        /// <summary>Makes the default configuration the active one; answers the block.</summary>
        public Task<Result<Message, SerialIfError>> ConfigSetDefaultDataAsync()
            => Request(GrpConfig, SubConfigSetDefault, m => m);

        /// <summary>Deletes the stored configuration.</summary>
        public Task<Result<SerialIfError>> ConfigDeleteAsync()
            => Command(GrpConfig, SubConfigDelete, timeoutMS: LongTimeoutMS);

        #endregion

        #region Records

        public Task<Result<Header, SerialIfError>> GetRecordVersionAsync()
            => Request(GrpRecord, SubRecordGetVersion, m => Header.FromBytes(m.Payload));

        /// <summary>The record memory image (stream).</summary>
        public Task<Result<MemoryStream, SerialIfError>> GetRecordsDataAsync(ICountAction? action = null)
            => SerialIf.StreamGetAsync(Msg(GrpRecord, SubRecordGetData), action);

        public Task<Result<SerialIfError>> RecordFullEraseAsync()
            => Command(GrpRecord, SubRecordFullErase, timeoutMS: LongTimeoutMS);

        public Task<Result<SerialIfError>> RecordQuickEraseAsync()
            => Command(GrpRecord, SubRecordQuickErase, timeoutMS: LongTimeoutMS);

        #endregion

        #region Statistics

        /// <summary>Header of the statistics log layout.</summary>
        public Task<Result<Header, SerialIfError>> GetLogVersionAsync()
            => Request(GrpStatistic, SubStatisticGetVersion, m => Header.FromBytes(m.Payload));

        /// <summary>The statistics log image (stream).</summary>
        public Task<Result<MemoryStream, SerialIfError>> StatisticsGetDataAsync(ICountAction? action = null)
            => SerialIf.StreamGetAsync(Msg(GrpStatistic, SubStatisticGetData), action);

        /// <summary>The counters block (36 bytes).</summary>
        public Task<Result<Message, SerialIfError>> StatisticGetCountersDataAsync()
            => Request(GrpStatistic, SubStatisticGetCounters, m => m);

        /// <summary>Memory info (12 bytes) of the counter, statistics or alarm-state memory.</summary>
        public Task<Result<byte[], SerialIfError>> StatisticsGetInfoRawAsync(LogMemory memory)
            => Request(GrpStatistic, SubStatisticGetInfo, m => m.Payload.ToArray(), (ushort)memory);

        public Task<Result<SerialIfError>> StatisticsFreeSectorsAsync(StatisticFreeTarget target, StatisticFreeMode mode)
            => Command(GrpStatistic, SubStatisticFreeSectors, (ushort)((byte)target | (byte)mode << 8), timeoutMS: LongTimeoutMS);

        #endregion

        #region Long-term log

        /// <summary>The long-term log image (stream).</summary>
        public Task<Result<MemoryStream, SerialIfError>> LTLGetDataAsync(ICountAction? action = null)
            => SerialIf.StreamGetAsync(Msg(GrpLTL, SubLTLGetData), action);

        /// <summary>Memory info (12 bytes) of the long-term log.</summary>
        public Task<Result<byte[], SerialIfError>> LTLGetInfoRawAsync(LogMemory memory)
            => Request(GrpLTL, SubLTLGetInfo, m => m.Payload.ToArray(), (ushort)memory);

        #endregion

        #region Device

        public Task<Result<DeviceHWItem[], SerialIfError>> DeviceGetHWInfos()
            => Request(GrpDevice, SubDeviceGetHWInfos, DeviceHWItemHelpers.ParseFromBitflag);

        /// <summary>Raw battery voltage (V = raw / 1024).</summary>
        public Task<Result<ushort, SerialIfError>> DeviceUBattRawGetAsync()
            => Request(GrpDevice, SubDeviceUBattRawGet, m => BitConverter.ToUInt16(m.Payload));

        public Task<Result<Y2KTimestamp, SerialIfError>> DeviceDateTimeGetAsync()
            => Request(GrpDevice, SubDeviceDateTimeGet, m => new Y2KTimestamp(BitConverter.ToUInt32(m.Payload)));

        public Task<Result<SerialIfError>> DeviceDateTimeSetAsync(DateTime utc)
            => Command(GrpDevice, SubDeviceDateTimeSet, 0, BitConverter.GetBytes(Y2KTimeTools.ToY2KTimestamp(utc)));

        public Task<Result<SerialIfError>> DeviceLEDSetAsync(bool enable, bool led0, bool led1)
            => Command(GrpDevice, SubDeviceLEDSet,
                (ushort)((enable ? LEDParamEnable : 0) | (led0 ? LEDParamLed0 : 0) | (led1 ? LEDParamLed1 : 0)));

        public Task<Result<DeviceErrorInfo, SerialIfError>> GetDeviceErrorInfoAsync()
            => Request(GrpDevice, SubDeviceGetErrorInfo, m => DeviceErrorInfo.Parse(m.Payload));

        /// <summary>The errors of the current list.</summary>
        public Task<Result<DeviceError[], SerialIfError>> GetDeviceErrorsAsync()
            => Request(GrpDevice, SubDeviceGetErrors, m => DeviceError.ParseList(m.Payload));

        /// <summary>Every error of the log.</summary>
        public Task<Result<DeviceError[], SerialIfError>> GetAllDeviceErrorsAsync()
            => Request(GrpDevice, SubDeviceGetAllErrors, m => DeviceError.ParseList(m.Payload));

        #endregion

        #region Device data

        /// <summary>The first <paramref name="length"/> bytes of a stored device data block.</summary>
        public Task<Result<Memory<byte>, SerialIfError>> DeviceDataReadAsync(DeviceDataPart part, ushort length)
            => Request(GrpDeviceData, SubDeviceDataRead, m => m.PayloadMemory, (ushort)part, BitConverter.GetBytes(length));

        /// <summary>Stores a whole device data block (header and body).</summary>
        public Task<Result<SerialIfError>> DeviceDataWriteAsync(DeviceDataPart part, byte[] block)
            => Command(GrpDeviceData, SubDeviceDataWrite, (ushort)part, block, LongTimeoutMS);

        #endregion

        #region Memory

        /// <summary>Erases the device data area of the internal data flash (factory and user data).</summary>
        public Task<Result<SerialIfError>> MemoryDataFlashEraseAsync()
            => Command(GrpMemory, SubMemoryDataFlashErase, timeoutMS: LongTimeoutMS);

        public Task<Result<SerialIfError>> MemoryDataFlashEraseAsync(uint address, uint size)
            => Command(GrpMemory, SubMemoryDataFlashErase, 0, AddressPayload(address, size), LongTimeoutMS);

        public Task<Result<SerialIfError>> MemoryDataFlashWriteAsync(uint address, byte[] data, IProgressAction? action)
            => WriteChunkedAsync(SerialIf, GrpMemory, SubMemoryDataFlashWrite, address, data, LongTimeoutMS, action);

        public Task<Result<MemoryStream, SerialIfError>> MemoryDataFlashReadAsync(uint address, uint size, IProgressAction? action)
            => SerialIf.StreamGetAsync(Msg(GrpMemory, SubMemoryDataFlashRead, 0, AddressPayload(address, size)), action);

        public Task<Result<SerialIfError>> MemoryFlashEraseAsync(uint address, uint size)
            => Command(GrpMemory, SubMemoryFlashErase, 0, AddressPayload(address, size), LongTimeoutMS);

        public Task<Result<SerialIfError>> MemoryFlashWriteAsync(uint address, byte[] data, IProgressAction? action)
            => WriteChunkedAsync(SerialIf, GrpMemory, SubMemoryFlashWrite, address, data, LongTimeoutMS, action);

        public Task<Result<MemoryStream, SerialIfError>> MemoryFlashReadAsync(uint address, uint size, IProgressAction? action)
            => SerialIf.StreamGetAsync(Msg(GrpMemory, SubMemoryFlashRead, 0, AddressPayload(address, size)), action);

        #endregion

        #region Sensors

        /// <summary>The configuration of the live sensor stream ("SCfg" header, sensor descriptors).</summary>
        public Task<Result<MemoryStream, SerialIfError>> SensorStreamGetConfigAsync()
            => Request(GrpSensor, SubSensorStreamGetConfig, m => m.GetPayloadStream());

        /// <summary>The live sample frames, until <paramref name="token"/> is cancelled.</summary>
        public IAsyncEnumerable<Result<MemoryStream, SerialIfError>> SensorStreamDataAsync(CancellationToken token)
            => SerialIf.StreamPayloadBuffersAsync(Msg(GrpSensor, SubSensorStreamData), token);

        /// <summary>One sample set: per sensor in descriptor order its index byte and its sample.</summary>
        public Task<Result<Memory<byte>, SerialIfError>> SensorReadDataAsync()
            => Request(GrpSensor, SubSensorReadData, m => m.PayloadMemory);

        public Task<Result<SerialIfError>> SensorAccCtrl_Enable(bool enable)
            => Command(GrpSensor, SubSensorAccEnable, (ushort)(enable ? 1 : 0));

        public Task<Result<uint, SerialIfError>> SensorAccCtrl_GetCountIrq1()
            => Request(GrpSensor, SubSensorAccGetCountIrq1, m => BitConverter.ToUInt32(m.Payload));

        public Task<Result<uint, SerialIfError>> SensorAccCtrl_GetCountIrq2()
            => Request(GrpSensor, SubSensorAccGetCountIrq2, m => BitConverter.ToUInt32(m.Payload));

        public Task<Result<SerialIfError>> SensorAccCtrl_ResetCount()
            => Command(GrpSensor, SubSensorAccResetCount);

        public Task<Result<SerialIfError>> SensorAccCtrl_Reset()
            => Command(GrpSensor, SubSensorAccReset);

        #endregion
    }
}
