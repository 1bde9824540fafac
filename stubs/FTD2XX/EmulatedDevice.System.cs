// Stand-in part: the firmware of an emulated MobileSens device behind the FTDI D2XX stand-in.
// This file is its system command group 0x00: versions, modes, reset, unlocking, password, firmware infos.
using System.Security.Cryptography;

namespace DRAVANOR.SerialIf.FTDI.D2XX.Emulation
{
    public sealed partial class EmulatedDevice
    {
        public const byte SysGroup = 0x00;
        public const byte SysGetModeVersion = 0x00;
        public const byte SysGetApplVersion = 0x01;
        public const byte SysGetProtoVersion = 0x02;
        public const byte SysSetMode = 0x10;
        public const byte SysReset = 0x11;
        public const byte SysModeGetOpen = 0x20;
        public const byte SysModeOpen = 0x21;
        public const byte SysModeClose = 0x22;
        public const byte SysModeTrigger = 0x23;
        public const byte SysSetPasswd = 0x24;
        public const byte SysClrPasswd = 0x25;
        public const byte SysGetFirmwareInfo = 0x30;
        public const byte SysGetFirmwareInfos = 0x31;

        /// <summary>ModeGetOpen answers in Param: closed, open, or closed with a password set.</summary>
        public const ushort OpenStateClosed = 0x0000;
        public const ushort OpenStateOpen = 0x0001;
        public const ushort OpenStateAuthRequired = 0x0080;

        /// <summary>ModeOpen Param: no password, UTF-8 password, get challenge, challenge response.</summary>
        public const ushort OpenNoPassword = 0x0000;
        public const ushort OpenPassword = 0x0001;
        public const ushort OpenGetChallenge = 0x0002;
        public const ushort OpenChallengeResponse = 0x0003;

        private DeviceReply HandleSystem(DeviceRequest request)
        {
            var state = State;
            bool boot = state.ModeId == DeviceState.BootModeId;
            switch (request.Sub)
            {
                case SysGetModeVersion:
                    return DeviceReply.Answer(state.CurrentMode.Version.ToBytes());
                case SysGetApplVersion:
                    return DeviceReply.Answer(state.ApplVersion.ToBytes());
                case SysGetProtoVersion:
                    return DeviceReply.Answer(state.ProtocolVersion.ToBytes());
                case SysSetMode:
                    return SetMode((byte)request.Param);
                case SysReset:
                    return DeviceReply.Answer(after: Reset);
                case SysModeGetOpen:
                    return DeviceReply.Answer(param: boot || state.ModeOpen ? OpenStateOpen
                                                  : state.Password.Length > 0 ? OpenStateAuthRequired : OpenStateClosed);
                case SysModeOpen:
                    return boot ? DeviceReply.Error(DeviceErrors.InvalidMode) : ModeOpen(request);
                case SysModeClose:
                    if (boot)
                    {
                        return DeviceReply.Error(DeviceErrors.InvalidMode);
                    }
                    state.ModeOpen = false;
                    return DeviceReply.Answer();
                case SysModeTrigger:
                case SysSetPasswd:
                case SysClrPasswd:
                    if (boot)
                    {
                        return DeviceReply.Error(DeviceErrors.InvalidMode);
                    }
                    if (!state.ModeOpen)
                    {
                        return DeviceReply.Error(DeviceErrors.Closed);
                    }
                    if (request.Sub != SysModeTrigger)
                    {
                        state.Password = request.Sub == SysSetPasswd ? request.Payload : [];
                    }
                    return DeviceReply.Answer();
                case SysGetFirmwareInfo:
                case SysGetFirmwareInfos:
                    using (var ms = new MemoryStream())
                    {
                        DeviceMode[] modes = request.Sub == SysGetFirmwareInfo ? [state.CurrentMode] : state.Modes.Values.ToArray();
                        foreach (var mode in modes)
                        {
                            mode.Firmware.WriteTo(ms);
                        }
                        return DeviceReply.Answer(ms.ToArray());
                    }
                default:
                    return DeviceReply.Error(DeviceErrors.NotImplemented);
            }
        }

        /// <summary>Boot mode starts an application mode; an application mode is left only by reset.</summary>
        private DeviceReply SetMode(byte modeId)
        {
            if (modeId == State.ModeId)
            {
                return DeviceReply.Answer();
            }
            if (State.ModeId != DeviceState.BootModeId || !State.Modes.ContainsKey(modeId))
            {
                return DeviceReply.Error(DeviceErrors.InvalidMode);
            }
            State.ModeId = modeId;
            State.ModeOpen = false;
            State.Challenge = null;
            return DeviceReply.Answer();
        }

        private void Reset()
        {
            StopStream();
            CtsBusy = false;
            input.Clear();
            State.Restart();
        }

        private DeviceReply ModeOpen(DeviceRequest request)
        {
            var state = State;
            if (request.Param == OpenGetChallenge)
            {
                state.Challenge = RandomNumberGenerator.GetBytes(16);
                return DeviceReply.Answer(state.Challenge);
            }
            if (request.Param > OpenChallengeResponse)
            {
                return DeviceReply.Error(DeviceErrors.InvalidReq);
            }
            if (state.ModeOpen)
            {
                return DeviceReply.Error(DeviceErrors.Failed);
            }
            bool granted;
            switch (request.Param)
            {
                case OpenNoPassword:
                    granted = state.Password.Length == 0;
                    break;
                case OpenPassword:
                    granted = request.Payload.AsSpan().SequenceEqual(state.Password);
                    break;
                default:
                    var challenge = state.Challenge;
                    state.Challenge = null;
                    granted = challenge != null && state.Key.Length == challenge.Length && request.Payload.Length == challenge.Length
                              && Enumerable.Range(0, challenge.Length).All(i => request.Payload[i] == (byte)(challenge[i] ^ state.Key[i]));
                    break;
            }
            if (!granted)
            {
                return DeviceReply.Error(DeviceErrors.AuthFailed);
            }
            state.ModeOpen = true;
            return DeviceReply.Answer();
        }
    }
}
