// Stand-in part: the firmware of an emulated MobileSens device behind the FTDI D2XX stand-in (the device at the far
// end of the USB serial adapter). Written from the wire: it uses nothing of the project. This file is its SerialIf
// link layer: the raw 'V' handshake, frames with CRC-32, the request-ID rule with error replies, streams and the
// RTS/CTS lines. Command groups are handlers in a registry (system group 0x00 in EmulatedDevice.System.cs).
using System.Buffers.Binary;

namespace DRAVANOR.SerialIf.FTDI.D2XX.Emulation
{
    /// <summary>
    /// An emulated MobileSens device with its FTDI adapter. Frame (little-endian): u8 Cmd, u8 SubCmd, u16 Param,
    /// u8 RequestID, u8 Flags, u16 payload size N, N payload bytes, zero padding to a multiple of 4, u32 CRC-32 over
    /// all bytes before it. Error reply: Cmd 0xFF, bytes 1..3 = 24-bit error code.
    /// </summary>
    public sealed partial class EmulatedDevice
    {
        /// <summary>A partial frame is dropped when no byte follows within this time.</summary>
        private const int InterByteTimeoutMs = 100;

        private readonly object sync = new();
        private readonly LinkedList<byte[]> output = new();
        private int outputBytes;
        private readonly List<byte> input = new();
        private long lastInputTick;
        private readonly Dictionary<(byte? Mode, byte Group), GroupHandler> groups = new();
        private bool powered;
        private bool streaming;
        private bool streamStop;
        private int streamGeneration;

        public EmulatedDevice(string serialNumber, string description = "MobileSens")
        {
            SerialNumber = serialNumber;
            Description = description;
            RegisterGroup(SysGroup, HandleSystem);
            InstallGroups();
        }

        /// <summary>Extension point: a later file registers the application and updater command groups here.</summary>
        partial void InstallGroups();

        #region FTDI adapter (EEPROM data and USB identity)

        public string SerialNumber { get; set; }
        public string Description { get; set; }
        public string Manufacturer { get; set; } = "MobileSens";
        public string ManufacturerId { get; set; } = "MS";
        public ushort VendorId { get; set; } = 0x0403;
        public ushort ProductId { get; set; } = 0x6015;
        public FTDI.FT_DEVICE ChipType { get; set; } = FTDI.FT_DEVICE.FT_DEVICE_X_SERIES;
        /// <summary>USB location, given by the bus on attach.</summary>
        public uint LocId { get; internal set; }

        #endregion

        /// <summary>The device's memory; a test sets what the device shall answer here.</summary>
        public DeviceState State { get; } = new();

        /// <summary>Line DTR from the host (true = asserted, link up).</summary>
        public bool Dtr { get; private set; }

        /// <summary>
        /// CTS to the host is deasserted (device busy): set while a stream runs, until the host drops RTS.
        /// The adapter shows it as modem status bit 0x10 (0x10 = ready).
        /// </summary>
        public bool CtsBusy { get; private set; }

        /// <summary>Adds (or replaces) the handler of a command group, for one mode or (mode null) for every mode.</summary>
        public void RegisterGroup(byte group, GroupHandler handler, byte? mode = null)
        {
            lock (sync)
            {
                groups[(mode, group)] = handler;
            }
        }

        public bool UnregisterGroup(byte group, byte? mode = null)
        {
            lock (sync)
            {
                return groups.Remove((mode, group));
            }
        }

        #region power (bus attach / detach)

        internal void PowerOn()
        {
            lock (sync)
            {
                powered = true;
                State.Restart();
                Dtr = false;
                CtsBusy = false;
            }
        }

        internal void PowerOff()
        {
            lock (sync)
            {
                powered = false;
                StopStream();
                CtsBusy = false;
                input.Clear();
                output.Clear();
                outputBytes = 0;
                Monitor.PulseAll(sync);
            }
        }

        #endregion

        #region lines and bytes as the adapter passes them on

        internal bool LineMatches(uint baudRate, byte dataBits, byte stopBits, byte parity)
            => baudRate == State.BaudRate && dataBits == State.DataBits && stopBits == State.StopBits && parity == State.Parity;

        internal void SetRts(bool asserted)
        {
            lock (sync)
            {
                if (!asserted)
                {
                    // The host asks to stop: a running stream ends, the device is ready again.
                    StopStream();
                    CtsBusy = false;
                    Monitor.PulseAll(sync);
                }
            }
        }

        internal void SetDtr(bool asserted)
        {
            lock (sync)
            {
                if (asserted && !Dtr)
                {
                    // Link start: drop any partial frame.
                    input.Clear();
                }
                Dtr = asserted;
            }
        }

        /// <summary>Bytes from the host (adapter TX).</summary>
        internal void Receive(ReadOnlySpan<byte> data)
        {
            lock (sync)
            {
                if (!powered || data.IsEmpty)
                {
                    return;
                }
                long now = Environment.TickCount64;
                if (input.Count > 0 && now - lastInputTick > InterByteTimeoutMs)
                {
                    input.Clear();
                }
                lastInputTick = now;

                // Raw version query: a lone 'V' outside a frame. Answer unframed, restart the request IDs.
                if (input.Count == 0 && data.Length == 1 && data[0] == (byte)'V')
                {
                    State.RequestId = 0;
                    Enqueue(State.ProtocolVersion.ToBytes());
                    return;
                }

                input.AddRange(data);
                ProcessInput();
            }
        }

        /// <summary>
        /// Bytes to the host (adapter RX): waits up to <paramref name="timeoutMs"/> until the buffer can be filled,
        /// then hands over whole frames only (a frame is split only when it does not fit into the buffer at all).
        /// </summary>
        internal int Transmit(Span<byte> buffer, int timeoutMs)
        {
            lock (sync)
            {
                long deadline = Environment.TickCount64 + timeoutMs;
                while (powered && outputBytes < buffer.Length)
                {
                    long remaining = deadline - Environment.TickCount64;
                    if (remaining <= 0)
                    {
                        break;
                    }
                    Monitor.Wait(sync, (int)remaining);
                }

                int count = 0;
                while (output.First != null)
                {
                    byte[] head = output.First.Value;
                    int free = buffer.Length - count;
                    int split = State.SplitNextFrameAt;
                    if (split > 0 && split < head.Length && split <= free)
                    {
                        State.SplitNextFrameAt = 0;
                        head.AsSpan(0, split).CopyTo(buffer[count..]);
                        output.First.Value = head[split..];
                        count += split;
                        break;
                    }
                    if (head.Length <= free)
                    {
                        head.CopyTo(buffer[count..]);
                        count += head.Length;
                        output.RemoveFirst();
                    }
                    else
                    {
                        if (count == 0 && free > 0)
                        {
                            head.AsSpan(0, free).CopyTo(buffer);
                            output.First.Value = head[free..];
                            count = free;
                        }
                        break;
                    }
                }
                outputBytes -= count;
                Monitor.PulseAll(sync);
                return count;
            }
        }

        /// <summary>Adapter purge of its receive buffer (bytes not yet read by the host).</summary>
        internal void PurgeTransmitted()
        {
            lock (sync)
            {
                output.Clear();
                outputBytes = 0;
                Monitor.PulseAll(sync);
            }
        }

        #endregion

        #region frames

        private void Enqueue(byte[] data)
        {
            output.AddLast(data);
            outputBytes += data.Length;
            Monitor.PulseAll(sync);
        }

        private static int Padding(int size) => (4 - size % 4) % 4;

        private void ProcessInput()
        {
            while (input.Count >= 8)
            {
                if (streaming)
                {
                    // Busy sending a stream: what arrives meanwhile is not read.
                    input.Clear();
                    return;
                }
                int size = input[6] | (input[7] << 8);
                if (size > State.MaxPayloadSize)
                {
                    byte id = input[4];
                    input.Clear();
                    SendError(DeviceErrors.InvalidMsg, id);
                    return;
                }
                int length = 12 + size + Padding(size);
                if (input.Count < length)
                {
                    return;
                }
                byte[] frame = input.GetRange(0, length).ToArray();
                input.RemoveRange(0, length);
                HandleFrame(frame, size);
            }
        }

        private void HandleFrame(byte[] frame, int size)
        {
            int crcOffset = frame.Length - 4;
            byte id = frame[4];
            if (BinaryPrimitives.ReadUInt32LittleEndian(frame.AsSpan(crcOffset)) != Crc32.Calculate(frame.AsSpan(0, crcOffset)))
            {
                SendError(DeviceErrors.CRCMismatch, id);
                return;
            }
            if (id != State.RequestId)
            {
                SendError(DeviceErrors.ReqIDMismatch, id, [State.RequestId]);
                return;
            }

            var request = new DeviceRequest(frame[0], frame[1], BinaryPrimitives.ReadUInt16LittleEndian(frame.AsSpan(2)),
                                            id, frame.AsSpan(8, size).ToArray());
            DeviceReply reply;
            try
            {
                reply = Dispatch(request);
            }
            catch (DeviceErrorException e)
            {
                reply = DeviceReply.Error(e.Code);
            }

            if (reply.ErrorCode is uint code)
            {
                // The host counts on: no new ID after InvalidMsg / CRC error / ReqID mismatch, else one more.
                if (code > DeviceErrors.ReqIDMismatch)
                {
                    State.RequestId++;
                }
                SendError(code, id, reply.Payload);
            }
            else if (reply.Frames != null)
            {
                State.RequestId++;
                StartStream(request, reply);
            }
            else
            {
                State.RequestId++;
                SendFrame(request.Group, request.Sub, reply.Param ?? request.Param, id, 0, reply.Payload);
            }
            reply.After?.Invoke();
        }

        private DeviceReply Dispatch(DeviceRequest request)
        {
            byte group = request.Group;
            if (group != SysGroup)
            {
                if (State.ModeId == DeviceState.BootModeId)
                {
                    return DeviceReply.Error(DeviceErrors.InvalidMode);
                }
                if (!State.ModeOpen)
                {
                    return DeviceReply.Error(DeviceErrors.Closed);
                }
            }
            if (groups.TryGetValue((State.ModeId, group), out var handler) || groups.TryGetValue((null, group), out handler))
            {
                return handler(request);
            }
            return DeviceReply.Error(groups.Keys.Any(k => k.Group == group) ? DeviceErrors.InvalidMode : DeviceErrors.NotImplemented);
        }

        private void SendFrame(byte cmd, byte sub, ushort param, byte id, byte flags, ReadOnlySpan<byte> payload)
        {
            int size = payload.Length;
            int crcOffset = 8 + size + Padding(size);
            var frame = new byte[crcOffset + 4];
            frame[0] = cmd;
            frame[1] = sub;
            BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(2), param);
            frame[4] = id;
            frame[5] = flags;
            BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(6), (ushort)size);
            payload.CopyTo(frame.AsSpan(8));
            uint crc = Crc32.Calculate(frame.AsSpan(0, crcOffset));
            if (State.CorruptCrcCount > 0)
            {
                State.CorruptCrcCount--;
                crc ^= 0x5A5A5A5A;
            }
            BinaryPrimitives.WriteUInt32LittleEndian(frame.AsSpan(crcOffset), crc);
            Enqueue(frame);
        }

        private void SendError(uint code, byte id, ReadOnlySpan<byte> payload = default)
            => SendFrame(0xFF, (byte)code, (ushort)(code >> 8), id, 0, payload);

        #endregion

        #region streams

        private void StartStream(DeviceRequest request, DeviceReply reply)
        {
            streaming = true;
            streamStop = false;
            CtsBusy = true;
            int generation = ++streamGeneration;
            Task.Factory.StartNew(() => Pump(request, reply, generation), TaskCreationOptions.LongRunning);
        }

        private void StopStream()
        {
            streamStop = true;
            streaming = false;
            streamGeneration++;
        }

        private bool StreamStopped(int generation) => !powered || streamStop || generation != streamGeneration;

        /// <summary>Sends the stream's frames while the host lets it (RTS), a few frames ahead of the host's reads.</summary>
        private void Pump(DeviceRequest request, DeviceReply reply, int generation)
        {
            int highWater = 4 * (State.MaxPayloadSize + 12);
            uint? endError = reply.StreamEndError;
            using var frames = reply.Frames!.GetEnumerator();
            try
            {
                while (true)
                {
                    lock (sync)
                    {
                        while (outputBytes >= highWater && !StreamStopped(generation))
                        {
                            Monitor.Wait(sync, 100);
                        }
                        if (StreamStopped(generation))
                        {
                            return;
                        }
                    }
                    bool more;
                    try
                    {
                        more = frames.MoveNext();
                    }
                    catch (DeviceErrorException e)
                    {
                        endError = e.Code;
                        more = false;
                    }
                    lock (sync)
                    {
                        if (StreamStopped(generation))
                        {
                            return;
                        }
                        if (!more)
                        {
                            if (endError is uint code)
                            {
                                SendError(code, request.RequestId);
                            }
                            else
                            {
                                SendFrame(request.Group, request.Sub, request.Param, request.RequestId, 0, []);
                            }
                            return;
                        }
                        byte[] payload = frames.Current;
                        int offset = 0;
                        do
                        {
                            int chunk = Math.Min(State.MaxPayloadSize, payload.Length - offset);
                            SendFrame(request.Group, request.Sub, request.Param, request.RequestId, 1, payload.AsSpan(offset, chunk));
                            offset += chunk;
                        } while (offset < payload.Length);
                    }
                }
            }
            finally
            {
                lock (sync)
                {
                    if (generation == streamGeneration)
                    {
                        streaming = false;
                    }
                }
            }
        }

        #endregion
    }
}
