using System.Text;
using System.Text.Json;
using System.Diagnostics.CodeAnalysis;
using DRAVANOR.Cryptography;
using DRAVANOR.Logging;
using DRAVANOR.Device;

#if !NETSTANDARD
using System.Runtime.CompilerServices;
#endif

namespace DRAVANOR.SerialIf
{
    ///<summary>
    /// Serial Interface Protocol
    /// gives acess to the interface of the SerialIf
    ///</summary>
    public class SerialIfProtocol : IDisposable, IAsyncDisposable, IEquatable<SerialIfProtocol>, IEquatable<ISerialIf_HAL>, IEquatable<ISerialIf_HAL_Handle>
    {
        ///<summary>
        /// Protocol Serial Name
        ///</summary>
        public const string ProtoSerial = "SerialIf";

        ///<summary>
        /// protocol Version
        ///</summary>
        public static readonly VersionExt ProtoVersion = new VersionExt(ProtoSerial, 1, 0, 0);

        ///<summary>
        /// Crc-32
        ///</summary>
        private static readonly Lazy<CRC32> crc = new(() => new CRC32(0xEDB88320));

        ///<summary>
        /// Crc-32
        ///</summary>
        public static CRC32 CRC => crc.Value;

        ///<summary>
        /// Indicator for open connection
        ///</summary>
        private bool isOpen = false;

        ///<summary>
        /// Indicator if the Protocol is Open (established Connection)
        ///</summary>
        [MemberNotNullWhen(true, nameof(ProtocolVersion))]
        public bool IsOpen
        {
            [MemberNotNullWhen(true, nameof(ProtocolVersion))]
            [MemberNotNullWhen(true, nameof(HAL))]
            get => isOpen;
            [MemberNotNullWhen(true, nameof(ProtocolVersion))]
            private set => isOpen = value;
        }

        ///<summary>
        /// Protocol Version of the open/selected Protocol (if we started another Protocol)
        ///</summary>
        public VersionExt? ProtocolVersion
        {
            get;
            private set;
        } = null;

        ///<summary>
        /// protocol specific name
        ///</summary>
        public string Title => HAL?.Title ?? "N.A.";

        ///<summary>
        /// Selected Serial Number of the SerialIf
        /// Null if not Opened
        ///</summary>
        public string SerialNumber => HAL?.SerialNumber ?? "N.A.";

        ///<summary>
        /// Timeout to wait for answer
        ///</summary>
        public uint TimeoutMS { get; } = 2000;

        ///<summary>
        /// Creates the Protocol on top of the given HAL
        ///</summary>
        ///<param name="hal">Hardware abstraction of the serial interface</param>
        ///<param name="maxPayloadSize">Maximum payload size of a message</param>
        public SerialIfProtocol(ISerialIf_HAL hal, uint maxPayloadSize)
        {
            MaxPayloadSize = maxPayloadSize;
            HAL = hal;
        }

        ///<summary>
        /// Creates the Protocol on top of the given HAL with the payload size of the config
        ///</summary>
        public SerialIfProtocol(ISerialIf_HAL hal, SerialIfConfig config)
            : this(hal, config.MaxPayloadSize)
        {
        }

        ///<summary>
        /// Creates the Protocol on top of a HAL created from the given handle
        ///</summary>
        public SerialIfProtocol(ISerialIf_HAL_Handle handle, uint maxPayloadSize)
            : this(handle.Create(), maxPayloadSize)
        {
        }
        

#region CTS Handling

        ///<summary>
        /// Checks for Deasserted CTS and if deasserted tries to asserts and flushes the the in buffer
        ///</summary>
        ///<returns>
        /// O or Number of discared bytes on Success
        /// fail value < 0
        ///</returns>
        public async Task<Result<int>> CheckHandleCTSDeassertedAsync()
        {
            if (HAL == null) return -1;

            Result<CTSState, int> resCTS = CTSGet();
            if (resCTS.IsError)
            {
                Logger.WriteLine("Error while checking for deasserted(high) CTS");
                return resCTS.Error;
            }

            if (resCTS.Value == CTSState.Asserted)
            {
                return Result<int>.Ok;
            }
            Logger.WriteLine(MessageType.Info, "CTS Deasserted(High) unexpectetly");

            var sw = new System.Diagnostics.Stopwatch();

            Result<int> resDeassert = RTSDeassert();
            if (resDeassert.IsError)
            {
                return resDeassert.Error;
            }

            sw.Start();
            while(true){
                resCTS=CTSGet();
                if(resCTS.IsError){
                    Logger.WriteLine("deass: Err");
                    return resCTS.Error;
                }
                if(resCTS.Value == CTSState.Deasserted){
                    if(sw.ElapsedMilliseconds > 1200){
                        Logger.WriteLine("deass: Timeout");
                        break;
                    }
                }
                else{
                    break;
                }
            }
            sw.Stop();

            Result<int> resAssert = RTSAssert();
            if (resAssert.IsError)
            {
                Logger.WriteLine(MessageType.Error, "Failed to set RTS");
                return resAssert.Error;
            }

            await Task.Delay(1000); // wait just in case
                                    // did this in the c# example as well
                                    // and sometimes after reset on the arduino
                                    // STX characters arive
                                    // after the port is deasserted and then asserted after some time
                                    // so dumping all chars after assert and some time again
                                    // seems to be a good option

            resAssert = await HAL.PurgeAsync();
            if (resAssert.IsError)
            {
                Logger.WriteLine("Error Flush RX");
                return resAssert.Error;
            }

            DumpNextMsg();

            return Result<int>.Ok;
        }

        ///<summary>
        /// Checks for Deasserted CTS and if deasserted tries to asserts and flushes the the in buffer
        ///</summary>
        ///<returns>
        /// O or Number of dicared bytes on Success
        /// fail value < 0
        ///</returns>
        public Result<int> CheckHandleCTSDeasserted()
        {
            if (HAL == null) return -1;

            Result<CTSState, int> resCTS = CTSGet();
            if (resCTS.IsError)
            {
                Logger.WriteLine("Error while checking for deasserted CTS");
                return resCTS.Error;
            }
            if (resCTS.Value == CTSState.Asserted)
            {
                return Result<int>.Ok;
            }
            Logger.WriteLine(MessageType.Info, "CTS Deasserted unexpectetly");

            var sw = new System.Diagnostics.Stopwatch();

            Result<int> resDeassert = RTSDeassert();
            if (resDeassert.IsError)
            {
                return resDeassert.Error;
            }

            sw.Start();
            while(true){
                resCTS=CTSGet();
                if(resCTS.IsError){
                    Logger.WriteLine("deass: Err");
                    return resCTS.Error;
                }
                if(resCTS.Value == CTSState.Deasserted){
                    if(sw.ElapsedMilliseconds > 1200){
                        Logger.WriteLine("deass: Timeout");
                        break;
                    }
                }
                else{
                    break;
                }
            }
            sw.Stop();

            Result<int> resAssert = RTSAssert();
            if (resAssert.IsError)
            {
                Logger.WriteLine(MessageType.Error, "Failed to set RTS");
                return resAssert.Error;
            }

            Thread.Sleep(1000); // wait just in case
                                // did this in the c# example as well
                                // and sometimes after reset on the arduino
                                // STX characters arive
                                // after the port is deasserted and then asserted after some time
                                // so dumping all chars after assert and some time again
                                // seems to be a good option

            resAssert = HAL.Purge();
            if (resAssert.IsError)
            {
                Logger.WriteLine("Error Flush RX");
                return resAssert.Error;
            }

            DumpNextMsg();

            return Result<int>.Ok;
        }
#endregion


#region Open Close Control

        ///<summary>
        /// Establishes a new Connection
        ///</summary>
        ///<param name="Baudrate">Baudrate of the Serial Connection</param>
        ///<param name="dataBits">Amount of Databits</param>
        ///<param name="parity">Parity</param>
        ///<param name="stopBits">Amount of Stop Bits</param>
        ///<param name="flowControl">Flowcontrolsetting</param>
        ///<returns>Sucess of the serial communication setup query operation</returns>
        public async Task<Result<SerialIfError>> OpenAsync(
            uint Baudrate,
            DataBits dataBits,
            Parity parity,
            StopBits stopBits,
            FlowControl flowControl)
        {
            if (IsOpen)
            {
                return Result<SerialIfError>.Ok;
            }

            if (HAL == null)
            {
                return SerialIfError.IfFailed;
            }

            DumpNextMsg();
            var resOpen = await HAL.OpenAsync(Baudrate, dataBits, parity, stopBits, flowControl);
            if(resOpen.IsError){
                return SerialIfError.IfFailed;
            }
            HAL.DTRAssert();

            Result<SerialIfError> resHandle = await HandleConnectAsync();

            if (resHandle.IsError)
            {
                HAL.DTRDeassert();
                await HAL.CloseAsync();
                return resHandle.Error;
            }

            return Result<SerialIfError>.Ok;
            
        }

        ///<summary>
        /// Establisches a new Connection
        ///</summary>
        ///<param name="config">Serial Configuration as record type</param>
        ///<returns>Sucess of the serial communication setup query operation</returns>
        public Task<Result<SerialIfError>> OpenAsync(SerialIfConfig config)
            => OpenAsync(config.Baudrate, config.DataBits, config.Parity, config.StopBits, config.FlowControl);


        ///<summary>
        /// Polls Protocol Version (with retry)
        ///</summary>
        ///<returns>Protocol Version or Error code (as in SerialIfError with cast) on failure</returns>
        public async Task<Result<VersionExt, SerialIfError>> PollProtocolVersion()
        {
            int repeatCounter = 3;
            Result<VersionExt, SerialIfError> result;
            do
            {
                result = await GetProtocolVersionRaw();
                if (result.IsError && result.Error.IsErrorFailedToReceive())
                {
                    repeatCounter--;
                    if (repeatCounter <= 0)
                    {
                        break;
                    }
                    Logger.WriteLine(MessageType.Warning, "Failed to get Protocol Version retry");
                    await Task.Delay(StreamTimeout);
                    continue;
                }
                break;
            } while (true);
            return result;
        }

        ///<summary>
        /// Hand Write Get Version Request 
        /// without locking
        ///</summary>
        ///<returns></returns>
        public async Task<Result<VersionExt, SerialIfError>> GetProtocolVersionRaw()
        {
            if (HAL == null)
            {
                return SerialIfError.IfClosed;
            }

            byte[] ver_req = new byte[] { (byte)'V' };

            var writeResult = await HAL.WriteAsync(ver_req, new CancellationTokenSource(1000).Token);
            if (writeResult.IsError)
            {
                Logger.WriteLine(MessageType.Error, "Failed to send Version request");
                return SerialIfError.IfFailedSend;
            }

            byte[] vers_resp = new byte[16];

            writeResult = await HAL.ReadAsync(vers_resp, new CancellationTokenSource(1000).Token);
            if (writeResult.IsError)
            {
                Logger.WriteLine(MessageType.Error, "Failed to read version");
                return SerialIfError.IfNoResponse;
            }

            if (writeResult.Value != 16)
            {
                Logger.WriteLine(MessageType.Error, "Invalid raw Version response length");
                return SerialIfError.IfInvalidResponse;
            }

            return new VersionExt(vers_resp);
        }

        ///<summary>
        /// Handles Connection Setup
        ///</summary>
        private async Task<Result<SerialIfError>> HandleConnectAsync()
        {
            var resCTS = await CheckHandleCTSDeassertedAsync();

            if (!resCTS.IsOk)
            {
                return SerialIfError.IfFailed;
            }

            Result<VersionExt, SerialIfError> resultProtoVersion = await PollProtocolVersion();

            if(resultProtoVersion.IsError){
                return resultProtoVersion.Error;
            }

            Logger.WriteLine(MessageType.Standard, $"Got Protocol Version {resultProtoVersion.Value}");

            if (!ProtoVersion.Equals(resultProtoVersion.Value))
            {
                Logger.WriteLine(MessageType.Error, $"Version mismatch");
                return SerialIfError.IfInvalidVersion;
            }

            IsOpen = true;
            ProtocolVersion = resultProtoVersion.Value;

            DumpNextMsg();
            RequestID_Set(0);

            return Result<SerialIfError>.Ok;
        }

        ///<summary>
        /// Ends the Connection
        ///</summary>
        public async Task<Result<int>> CloseAsync()
        {
            if (!IsOpen)
            {
                return Result<int>.Ok;
            }

            var resultCTSDeassert = await CheckHandleCTSDeassertedAsync(); // check for warnings ...

            if (resultCTSDeassert.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"CTS was not deasserted [{resultCTSDeassert.Error}]");
            }

            Result<int> resultDTR = HAL.DTRDeassert();
            if (resultDTR.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"Failed to clear DTR [{resultDTR.Error}]");
            }


            Result<int> resultHAL = await HAL.CloseAsync();
            if (resultHAL.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"HAL close failed [{resultHAL.Error}]");
            }

            ProtocolVersion = null;
            IsOpen = false;

            return resultHAL.Combine(resultDTR).Combine(resultCTSDeassert);
        }

        ///<summary>
        /// Ends the Connection synchronously
        ///</summary>
        public Result<int> Close()
        {
            if (!IsOpen)
            {
                return Result<int>.Ok;
            }

            var resultCTSDeassert = CheckHandleCTSDeasserted(); // check for warnings ...

            if (resultCTSDeassert.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"CTS was not deasserted [{resultCTSDeassert.Error}]");
            }

            Result<int> resultDTR = HAL.DTRDeassert();
            if (resultDTR.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"Failed to clear DTR [{resultDTR.Error}]");
            }


            Result<int> resultHAL = HAL.Close();
            if (resultHAL.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"HAL close failed [{resultHAL.Error}]");
            }

            ProtocolVersion = null;
            IsOpen = false;

            return resultHAL.Combine(resultDTR).Combine(resultCTSDeassert);
        }


        ///<summary>
        /// Flushes the Serial Communication Buffer 
        /// and discards all pending data
        ///</summary>
        public Task<Result<int>> FlushAsync()
            => HAL?.PurgeAsync() ?? Task.FromResult(Result<int>.FromError(-1));


#endregion
#region RTS / CTS

        ///<summary>
        /// Stream Timeout in ms for answer chars
        /// While streaming messages it is sure that there will come more messages within 500ms
        /// otherwise there was a problem while sending thus this timeout
        ///</summary>
        public const int StreamTimeout = 500;

        ///<summary>
        /// Stream Resync Servie
        /// writes stop after sync service requight read timeout
        /// till there is a result
        /// all pending data then gets discarded
        ///</summary>
        public async Task<Result<SerialIfError>> StopStreamAsync() 
        {

                Result<int> resDeassert = RTSDeassert();
                if (resDeassert.IsError)
                {
                    Logger.WriteLine(
                        MessageType.Warning,
                        $"Failed to clear RTS [{resDeassert.Error}]");
                    return SerialIfError.IfHalError;
                }

                await Task.Delay(1000);

                resDeassert = RTSAssert();
                if (resDeassert.IsError)
                {
                    Logger.WriteLine(
                        MessageType.Warning,
                        $"Failed to set RTS [{resDeassert.Error}]");
                    return SerialIfError.IfHalError;
                }

            return Result<SerialIfError>.Ok;
        }

        ///<summary>
        /// Deserts the RTS Flag
        ///</summary>
        ///<returns>0 on success -1 on error</returns>
        public Result<int> RTSDeassert() 
            => HAL.RTSDeassert();

        ///<summary>
        /// Asserts the RTS Flag
        ///</summary>
        ///<returns>0 on success -1 on error</returns>
        public Result<int> RTSAssert() 
            => HAL.RTSAssert();

        ///<summary>
        /// Deserts the RTS Flag
        ///</summary>
        ///<returns>0 on success -1 on error</returns>
        public Task<Result<int>> RTSDeassertAsync()
            => HAL?.RTSDeassertAsync() ?? Task.FromResult(Result<int>.FromError(-1));

        ///<summary>
        /// Asserts the RTS Flag
        ///</summary>
        ///<returns>0 on success -1 on error</returns>
        public Task<Result<int>> RTSAssertAsync()
            => HAL?.RTSAssertAsync() ?? Task.FromResult(Result<int>.FromError(-1));
        
        ///<summary>
        /// Gets the Current CTS State
        ///</summary>
        ///<returns>
        /// Current CTS State or Error with error value
        ///</returns>
        public Result<CTSState, int> CTSGet()
            => HAL?.CTSGet() ?? -1;

        ///<summary>
        /// Gets the Current CTS State
        ///</summary>
        ///<returns>
        /// Current CTS State or Error with error value
        ///</returns>
        public Task<Result<CTSState, int>> CTSGetAsync()
            => HAL?.CTSGetAsync() ?? Task.FromResult(Result<CTSState, int>.FromError(-1));

#endregion


#region request counter
        ///<summary>
        /// ID in Requests
        ///</summary>
        private byte RequestID = 0;

        ///<summary>
        /// Increments the Request ID
        ///</summary>
        public void RequestID_Increment()
        {
            ++RequestID;
        }

        ///<summary>
        /// Sets the Request ID
        ///</summary>
        public void RequestID_Set(byte requestID)
        {
            RequestID = requestID;
        }

#endregion


#region Request and response handling

        ///<summary>
        /// Checks if CRC is Valid
        ///</summary>
        ///<remarks>
        /// Increments Request ID if error
        /// Logs error on error
        ///</remarks>
        private bool _CheckCRC(Message resp)
        {
            bool crcOk = resp.CheckCRC();

            if (!crcOk)
            {
                Logger.WriteLine(MessageType.Error, "Invalid CRC");
                RequestID_Increment();
            }

            return crcOk;
        }

        ///<summary>
        /// Checks if ReqId Mismtch Error
        /// if this one update the Request ID to the correct Value
        ///</summary>
        ///<remarks>
        /// Automatically sets request id
        ///</remarks>
        private bool _CheckReqIDMissmatch(Message req, Message resp)
        {
            if (resp.ErrorCode == Message.ErrorCodeReqIDMismatchError)
            {
                ReadOnlySpan<byte> errPayload = resp.Payload;
                byte correctReqId = errPayload[0];
                Logger.WriteLine(MessageType.Warning, $"Received ReqID Mismatch Error (set id from {req.RequestID} to {correctReqId})");
                RequestID_Set(correctReqId);
                return true;
            }
            return false;
        }

        ///<summary>
        /// Handles an error response
        ///</summary>
        ///<remarks>
        /// Increments request id on other errors
        /// Logs the received error
        ///</remarks>
        private SerialIfErrorResponse _HandleErrors(Message req, Message resp)
        {
            switch (resp.ErrorCode)
            {
                case Message.ErrorCodeInvalidCommandError:
                    Logger.WriteLine(MessageType.Error, "Received Invalid Message Error");
                    break;
                case Message.ErrorCodeCRCMissmatchError:
                    Logger.WriteLine(MessageType.Error, "Received CRC Error");
                    break;
                default:
                    RequestID_Increment();
                    Logger.WriteLine(
                        MessageType.Warning,
                        $"Received Error {resp.FormatHeader()}");
                    break;
            }
            return resp.ToErrorResponse();
        }

        ///<summary>
        /// Handles a regular response
        ///</summary>
        ///<remarks>
        /// Automatically increments request id
        /// Logs on Unexpected response
        ///</remarks>
        private Result<Message, SerialIfErrorResponse> _HandleResponse(Message req, Message resp)
        {
            RequestID_Increment();

            if (!resp.IsAnswer(req))
            {
                Logger.WriteLine(
                    MessageType.Warning,
                    $"Response {resp.FormatHeader()} is not the Answer to {req.FormatHeader()}");
                return resp.ToErrorResponse(SerialIfError.IfInvalidResponse);
            }

            return resp;
        }

        ///<summary>
        /// handles a response from said serial interface
        ///</summary>
        private Result<Message, SerialIfErrorResponse> HandleResponse(Message req, Result<Message, SerialIfError> respRes)
        {
            if (HAL == null)
            {
                return SerialIfError.Closed.ToErrorResponse();
            }

            if (respRes.IsError)
            {
                return respRes.ToErrorResponse();
            }
            var resp = respRes.Value;

            if (!_CheckCRC(resp))
            {
                return resp.ToErrorResponse(SerialIfError.CRCMismatch);
            }

            if (resp.IsError)
            {
                if (_CheckReqIDMissmatch(req, resp))
                {
                    HAL.Purge();
                    return resp.ToErrorResponse(SerialIfError.ReqIDMismatch);
                }

                return _HandleErrors(req, resp);
            }

            var handleRes = _HandleResponse(req, resp);

            if(handleRes.IsError && handleRes.Error.Error == SerialIfError.IfInvalidResponse){
                PurgeCongestion();
            }

            return handleRes;
        }
        
        ///<summary>
        /// handles a response from said serial interface
        ///</summary>
        private async Task<Result<Message, SerialIfErrorResponse>> HandleResponseAsync(Message req, Result<Message, SerialIfError> respRes)
        {
            if (HAL == null)
            {
                return SerialIfError.Closed.ToErrorResponse();
            }

            if (respRes.IsError)
            {
                return respRes.ToErrorResponse();
            }
            var resp = respRes.Value;

            if (!_CheckCRC(resp))
            {
                return SerialIfError.CRCMismatch.ToErrorResponse();
            }

            if (resp.IsError)
            {
                if (_CheckReqIDMissmatch(req, resp))
                {
                    await HAL.PurgeAsync();
                    return resp.ToErrorResponse();
                }

                return _HandleErrors(req, resp);
            }

            var handleRes = _HandleResponse(req, resp);

            if(handleRes.IsError && handleRes.Error.Error == SerialIfError.IfInvalidResponse){
                await PurgeCongestionAsync();
            }
            
            return handleRes;
        }


        ///<summary>
        /// Raw Sends a Request and waits for the next response
        ///</summary>
        ///<remarks>
        /// Transparently retries if a ReqMissmatch or Crc Error is returned from the device
        /// since it should have updated its reqId counter 
        /// sadly we dont know it :(
        ///</remarks>
        public Result<Message, SerialIfErrorResponse> RequestRaw(Message req, CancellationToken token)
        {
            Result<Message, SerialIfErrorResponse> response = SerialIfError.IfFailed.ToErrorResponse();
            uint retryCount = 2;
            do
            {
                Result<SerialIfError> sendRes = Send(req, token);

                if (sendRes.IsError)
                {
                    return sendRes.Error.ToErrorResponse();
                }

                Result<Message, SerialIfError> respRes = Receive(token);

                response = HandleResponse(req, respRes);

                if (!response.IsError)
                {
                    break;
                }

                if (response.Error.Error != SerialIfError.CRCMismatch && response.Error.Error != SerialIfError.ReqIDMismatch)
                {
                    return response;
                }


            } while ((--retryCount) > 0);

            // all retries failed
            return response;
        }
        ///<summary>
        /// Raw Sends a Request and waits for the next response
        ///</summary>
        ///<remarks>
        /// Transparently retries if a ReqMissmatch or Crc Error is returned from the device
        /// since it should have updated its reqId counter 
        /// sadly we dont know it :(
        ///</remarks>
        public Result<Message, SerialIfError> Request(Message req, CancellationToken token)
        {
            var resResp = RequestRaw(req, token);

            if (resResp.IsError)
            {
                return resResp.Error.Error;
            }

            return resResp.Value;
        }

        
        ///<summary>
        /// Raw Sends a Request and waits for the next response
        ///</summary>
        ///<remarks>
        /// Transparently retries if a ReqMissmatch or Crc Error is returned from the device
        /// since it should have updated its reqId counter 
        /// sadly we dont know it :(
        ///</remarks>
        public async Task<Result<Message, SerialIfErrorResponse>> RequestRawAsync(Message req, CancellationToken token)
        {
            Result<Message, SerialIfErrorResponse> res = SerialIfError.IfFailed.ToErrorResponse();
            uint retryCount = 3;
            while (retryCount > 0)
            {
                Result<SerialIfError> sendRes = await SendAsync(req, token);

                if (sendRes.IsError)
                {
                    return sendRes.Error.ToErrorResponse();
                }

                Result<Message, SerialIfError> respRes = await ReceiveAsync(token);


                res = await HandleResponseAsync(req, respRes);

                if (!res.IsError)
                {
                    break;
                }

                if (res.Error.Error == SerialIfError.IfInvalidResponse)
                {
                    Result<SerialIfError> resPRes = await StopStreamAsync();
                    if (resPRes.IsError)
                    {
                        return res;
                    }
                    retryCount--;
                }
                else if (res.Error.Error != SerialIfError.CRCMismatch && res.Error.Error != SerialIfError.ReqIDMismatch)
                {
                    return res.Error;
                }
                else
                {
                    retryCount--;
                }
            } 

            // failed for 3 times
            return res;
        }
        ///<summary>
        /// Raw Sends a Request and waits for the next response
        ///</summary>
        ///<remarks>
        /// Transparently retries if a ReqMissmatch or Crc Error is returned from the device
        /// since it should have updated its reqId counter 
        /// sadly we dont know it :(
        ///</remarks>
        public async Task<Result<Message, SerialIfError>> RequestAsync(Message req, CancellationToken token)
        {
            var resResp = await RequestRawAsync(req, token);

            if (resResp.IsError)
            {
                return resResp.Error.Error;
            }

            return resResp.Value;
        }

        ///<summary>
        /// Fire and forget but TAP compatible
        /// sends a request without waiting for the reponse
        /// Transfers control instantly
        ///</summary>
        ///<returns>
        /// on message received after the 
        ///</returns>
        public Task<Result<Message, SerialIfError>> RequestAsync(Message msg)
        {
            return RequestAsync(msg, new CancellationTokenSource((int)TimeoutMS).Token);
        }
        
        ///<summary>
        /// Fire and forget but TAP compatible
        /// sends a request without waiting for the reponse
        /// Transfers control instantly
        ///</summary>
        ///<returns>
        /// on message received after the 
        ///</returns>
        public Task<Result<Message, SerialIfError>> RequestAsync(Message msg, uint timeoutMS)
        {
            return RequestAsync(msg, new CancellationTokenSource((int)timeoutMS).Token);
        }

        ///<summary>
        /// Fire and forget but TAP compatible
        /// sends a request without waiting for the reponse
        /// Transfers control instantly
        ///</summary>
        public async Task<Result<SerialIfError>> RequestResultAsync(Message msg)
            => await RequestAsync(msg);
        ///<summary>
        /// Fire and forget but TAP compatible
        /// sends a request without waiting for the reponse
        /// Transfers control instantly
        ///</summary>
        public async Task<Result<SerialIfError>> RequestResultAsync(Message msg, uint timeoutMS)
            => await RequestAsync(msg, timeoutMS);
        ///<summary>
        /// Fire and forget but TAP compatible
        /// sends a request without waiting for the reponse
        /// Transfers control instantly
        ///</summary>
        public async Task<Result<SerialIfError>> RequestResultAsync(Message msg, CancellationToken token)
            => await RequestAsync(msg, token);


        ///<summary>
        /// Sends a Request and 
        /// Converts a Message to a Value of type T
        /// 
        /// Synchronously
        ///</summary>
        ///<typeparam name="T">Value that is returned by the conversion function</typeparam>
        public async Task<Result<T, SerialIfError>> RequestAsync<T>(Message msg, Func<Message, T> convert)
        {
            var res = await RequestAsync(msg, new CancellationTokenSource((int)TimeoutMS).Token);

            if (res.IsError)
            {
                return res.Error;
            }

            var val = convert(res.Value);
            if (val == null)
            {
                return SerialIfError.IfFailed;
            }

            return val;
        }
        ///<summary>
        /// Sends a Request and 
        /// Converts a Message to a Value of type T
        /// 
        /// Synchronously
        ///</summary>
        ///<typeparam name="T">Value that is returned by the conversion function</typeparam>
        public async Task<Result<T, SerialIfError>> RequestAsync<T>(Message msg, Func<Message, Result<T, SerialIfError>> convert)
        {
            var res = await RequestAsync(msg, new CancellationTokenSource((int)TimeoutMS).Token);

            if (res.IsError)
            {
                return res.Error;
            }

            return convert(res.Value);
        }

        ///<summary>
        /// Sends a Request and 
        /// Preprocesses the payload of the response of type T
        ///</summary>
        ///<typeparam name="T">Value that is returned by the create function</typeparam>
        public async Task<Result<T, SerialIfError>> RequestAsync<T>(Message req, Func<MemoryStream, T> create)
            => await RequestAsync<T>(req, (Message resp) =>
            {
                using var stream = resp.GetPayloadStream();
                T val = create(stream);
                return val == null ? SerialIfError.IfFailed : (Result<T, SerialIfError>)val;
            });

        ///<summary>
        /// Sends a Request and 
        /// Preprocesses the payload of the response of type T
        ///</summary>
        ///<typeparam name="T">Value that is returned by the create function</typeparam>
        public async Task<Result<T, SerialIfError>> RequestAsync<T>(Message req, Func<MemoryStream, Result<T, SerialIfError>> create)
            => await RequestAsync<T>(req, (Message resp) =>
            {
                using var stream = resp.GetPayloadStream();
                return create(stream);
            });

        ///<summary>
        /// Sends a Request and 
        /// Preprocesses the payload of the response of type T
        ///</summary>
        ///<typeparam name="T">Value that is returned by the create function</typeparam>
        public async Task<Result<T, SerialIfError>> RequestAsync<T>(Message req, Func<BinaryReader, T> create)
        {
            var res = await RequestAsync<T>(req, (MemoryStream ms) =>
            {
                using (var reader = new BinaryReader(ms))
                {
                    return (Result<T, SerialIfError>)create(reader);
                }
            });

            if (res.IsError)
            {
                return res.Error;
            }

            return res.Value;
        }


        ///<summary>
        /// Creates and sends a new Request with given Command Type and Data Writer
        ///</summary>
        ///<remarks>
        /// Use Payload Length when you want to only send a part of the max payload size
        ///</remarks> 
        public Task<Result<Message, SerialIfError>> RequestAsync(Command cmd, uint timeoutMS, Action<BinaryWriter> writeData, ushort payloadLength = 0)
        {
            var req = MessageHelper.Create(cmd, payloadLength == 0 ? (ushort)MaxPayloadSize : payloadLength, writeData);
            var token = new CancellationTokenSource((int)timeoutMS).Token;
            return RequestAsync(req, token);
        }

        ///<summary>
        /// Request without waiting for answer 
        /// sets only transmit error flags
        /// answer must be read from input
        ///</summary>
        public Task<Result<SerialIfError>> RequestResultAsync(Command cmd, Action<BinaryWriter> writeData, ushort payloadLength = 0)
        {
            var req = MessageHelper.Create(cmd, payloadLength == 0 ? (ushort)MaxPayloadSize : payloadLength, writeData);
            return RequestResultAsync(req);
        }
        ///<summary>
        /// Request without waiting for answer 
        /// sets only transmit error flags
        /// answer must be read from input
        ///</summary>
        public Task<Result<SerialIfError>> RequestResultAsync(Command cmd, uint timeoutMS, Action<BinaryWriter> writeData, ushort payloadLength = 0)
        {
            var req = MessageHelper.Create(cmd, payloadLength == 0 ? (ushort)MaxPayloadSize : payloadLength, writeData);
            return RequestResultAsync(req, timeoutMS);
        }

        ///<summary>
        /// Request Raw synchronous without token
        ///</summary>
        public Result<Message, SerialIfError> Request(Message msg, uint timeoutMS)
        {
            return Request(msg, new CancellationTokenSource((int)timeoutMS).Token);
        }
        ///<summary>
        /// Request Raw synchronous without token
        ///</summary>
        public Result<Message, SerialIfError> Request(Message msg)
        {
            return Request(msg, new CancellationTokenSource((int)TimeoutMS).Token);
        }

        ///<summary>
        ///Request Result synchronous
        ///</summary>
        public Result<SerialIfError> RequestResult(Message msg)
            => Request(msg);
        ///<summary>
        ///Request Result synchronous
        ///</summary>
        public Result<SerialIfError> RequestResult(Message msg, uint timeoutMS)
            => Request(msg, timeoutMS);

        ///<summary>
        /// Sends a Request and 
        /// Converts a Message to a Value of type T
        /// 
        /// Synchronously
        ///</summary>
        ///<typeparam name="T">Value that is returned by the conversion function</typeparam>
        public Result<T, SerialIfError> Request<T>(Message msg, Func<Message, T> convert)
        {
            var res = Request(msg, new CancellationTokenSource((int)TimeoutMS).Token);

            if (res.IsError)
            {
                return res.Error;
            }

            return convert(res.Value);
        }
        ///<summary>
        /// Sends a Request and 
        /// Converts a Message to a Value of type T
        /// 
        /// Synchronously
        ///</summary>
        ///<typeparam name="T">Value that is returned by the conversion function</typeparam>
        public Result<T, SerialIfError> Request<T>(Message msg, Func<Message, Result<T, SerialIfError>> convert)
        {
            var res = Request(msg, new CancellationTokenSource((int)TimeoutMS).Token);

            if (res.IsError)
            {
                return res.Error;
            }

            return convert(res.Value);
        }


        ///<summary>
        /// Request Result synchronous
        ///</summary>
        public Result<SerialIfError> RequestResult(Command cmd)
        {
            return RequestResult(MessageHelper.Create(cmd));
        }

        ///<summary>
        /// Request without waiting for answer 
        /// sets only transmit error flags
        /// answer must be read from input
        ///</summary>
        public Result<SerialIfError> RequestResult(Command cmd, Action<BinaryWriter> writeData, ushort payloadLength = 0)
        {
            var req = MessageHelper.Create(cmd, payloadLength == 0 ? (ushort)MaxPayloadSize : payloadLength, writeData);
            return RequestResult(req);
        }
        ///<summary>
        /// Request without waiting for answer 
        /// sets only transmit error flags
        /// answer must be read from input
        ///</summary>
        public Result<SerialIfError> RequestResult(Command cmd, uint timeoutMS, Action<BinaryWriter> writeData, ushort payloadLength = 0)
        {
            var req = MessageHelper.Create(cmd, payloadLength == 0 ? (ushort)MaxPayloadSize : payloadLength, writeData);
            return RequestResult(req, timeoutMS);
        }


        ///<summary>
        /// Receive a steam into the given stream
        /// with a timeout between bytes
        ///</summary>
        public async Task<Maybe<SerialIfError>> StreamCopyTo(Stream stream, Message req, int readTimeout, ICountAction? action = null)
        {
            CancellationTokenSource tcs = new CancellationTokenSource();
            tcs.CancelAfter(readTimeout);
            await foreach(var msg in StreamAsync(req, tcs.Token))
            {
                tcs.CancelAfter(readTimeout);
                if(msg.IsError){
                    return msg.Error;
                }
                
                MessageExtensions.Write(stream, msg.Value);
                
                action?.Report((uint)msg.Value.SizePayload);
               
            }
            return Maybe.Nothing;
        }
        ///<summary>
        /// Receive a steam into the given stream
        /// with a timeout between bytes
        ///</summary>
        public Task<Maybe<SerialIfError>> StreamCopyTo(Stream stream, Message req, ICountAction? action = null)
        {
            return StreamCopyTo(stream, req, StreamTimeout, action);
        }

        ///<summary>
        /// Receive a steam into a MemoryStream
        ///</summary>
        public async Task<Result<MemoryStream, SerialIfError>> ReceiveStreamAsync(Message req, int readTimeout, ICountAction? action = null)
        {
            var stream = new MemoryStream();
            var error = await StreamCopyTo(stream, req, readTimeout, action);
            if (error.IsOk)
            {
                return error.Value;
            }
            stream.Position = 0;
            return stream;
        }
        ///<summary>
        /// Receive a steam into a MemoryStream
        ///</summary>
        public Task<Result<MemoryStream, SerialIfError>> ReceiveStreamAsync(Message req, ICountAction? action = null)
        {
            return ReceiveStreamAsync(req, StreamTimeout, action);
        }

        ///<summary>
        /// Receive Stream and preserving the exceptions
        ///</summary>
        public async Task<Result<MemoryStream, SerialIfError>> StreamGetAsync(Message req, ICountAction? action = null)
        {
            uint repeatCount = 2;

            Result<MemoryStream, SerialIfError> response;

            do
            {
                response = await ReceiveStreamAsync(req, action);

                if (response.IsOk)
                {
                    break;
                }

                if (response.Error != SerialIfError.CRCMismatch)
                {
                    return response.Error;
                }
                if (repeatCount-- <= 0)
                {
                    break;
                }
            } while (true);

            return response;
        }

        ///<summary>
        /// Get the stream and pass it to the given function to be converted to the destination
        ///</summary>
        public async Task<Result<T, SerialIfError>> StreamGetAsync<T>(Message req, Func<Stream, T> convert, ICountAction? action = null)
        {
            var msResult = await StreamGetAsync(req, action);

            if (msResult.IsError)
            {
                return msResult.Error;
            }

            var val = convert(msResult.Value);
            if (val == null)
            {
                return SerialIfError.IfFailed;
            }
            return val;
        }
        ///<summary>
        /// Get the stream and pass it to the given function to be converted to the destination
        ///</summary>
        public async Task<Result<T, SerialIfError>> StreamGetAsync<T>(Message req, Func<BinaryReader, T> convert, ICountAction? action = null)
        {
            var msResult = await StreamGetAsync(req, action);

            if (msResult.IsError)
            {
                return msResult.Error;
            }

            var val = convert(new BinaryReader(msResult.Value));
            if (val == null)
            {
                return SerialIfError.IfFailed;
            }
            return val;
        }
        
        ///<summary>
        /// Streams the content of the given message
        /// into a enumerable
        ///</summary>
        ///<param name="msg">The Message to be sent to ask for a stream</param>
        ///<param name="token">Cancelation Token if for example the stream takes too long</param>
        public async IAsyncEnumerable<Result<Message, SerialIfError>> StreamAsync(Message msg, [EnumeratorCancellation] CancellationToken token, bool ignoreCRCError = false)
        {
            var reader = new AsyncStreamReader(this){IgnoreCRCError = ignoreCRCError};
            await foreach(var item in reader.StreamAsync(msg, token)){
                yield return item;
            }
            yield break;
        }

        ///<summary>
        /// Streams the content of the given message
        /// into a enumerable of payload Streams
        ///</summary>
        ///<param name="req">The Message to be sent to ask for a stream</param>
        ///<param name="token">Cancelation Token if for example the stream takes too long</param>
        public async IAsyncEnumerable<Result<MemoryStream, SerialIfError>> StreamPayloadBuffersAsync(Message req, [EnumeratorCancellation] CancellationToken token, bool ignoreCRCError = false)
        {
            
            await using var lenum = StreamAsync(req, token, ignoreCRCError).GetAsyncEnumerator();
            while (await lenum.MoveNextAsync())
            {
                if (lenum.Current.IsError)
                {
                    yield return lenum.Current.Error;
                    break;
                }
                yield return lenum.Current.Value.GetPayloadStream();
            }

        }

        ///<summary>
        /// Streams the content of the given message
        /// into a enumerable of payload Streams
        ///</summary>
        ///<param name="req">The Message to be sent to ask for a stream</param>
        ///<param name="token">Cancelation Token if for example the stream takes too long</param>
        public async IAsyncEnumerable<Result<BinaryReader, SerialIfError>> StreamPayloadReaderAsync(Message req, [EnumeratorCancellation] CancellationToken token, bool ignoreCRCError = false)
        {
            await using var lenum = StreamPayloadBuffersAsync(req, token, ignoreCRCError).GetAsyncEnumerator();
            while (await lenum.MoveNextAsync())
            {
                if (lenum.Current.IsError)
                {
                    yield return lenum.Current.Error;
                    break;
                }
                yield return new BinaryReader(lenum.Current.Value);
            }
        }

#endregion
#region SerialIf Mode Requests

        ///<summary>
        /// Command Group for Mode
        ///</summary>
        private const byte SysGrp = 0x00;

        ///<summary>
        /// Request Mode Version Commandcode
        ///</summary>
        private const byte SysCmdGetModeVersion = 0x00;

        ///<summary>
        /// Request Appl Version Commandcode
        ///</summary>
        private const byte SysCmdGetApplVersion = 0x01;

        ///<summary>
        /// Request Protocol Version Commandcode
        ///</summary>
        private const byte SysCmdGetProtoVersion = 0x02;

        ///<summary>
        /// Sets the Mode Id
        ///</summary>
        private const byte SysCmdSetMode = 0x10;

        ///<summary>
        /// Resets the Device
        ///</summary>
        private const byte SysCmdReset = 0x11;

        ///<summary>
        /// Byte of Mode
        ///</summary>
        private const byte SysCmdModeGetOpen = 0x20;

        ///<summary>
        /// Get Open Flag: Closed
        ///</summary>
        private const ushort SysCmdModeGetOpenParamClose = 0x00;

        ///<summary>
        /// Get Open Flag: Open
        ///</summary>
        private const ushort SysCmdModeGetOpenParamOpen = 0x01;

        ///<summary>
        /// Get Open Flags: Open With Challenge
        ///</summary>
        private const ushort SysCmdModeGetOpenParamAuth = 0x80;

        private const byte SysCmdModeOpen = 0x21;

        ///<summary>
        /// Byte of Mode
        ///</summary>
        private const ushort SysCmdModeOpenParamNoPassWd = 0x00;

        ///<summary>
        /// Byte of Mode
        ///</summary>
        private const ushort SysCmdModeOpenParamPassWd = 0x01;

        ///<summary>
        /// Byte of Mode
        ///</summary>
        private const ushort SysCmdModeOpenParamGetChallenge = 0x02;

        ///<summary>
        /// Byte of Mode
        ///</summary>
        private const ushort SysCmdModeOpenParamChallenge = 0x03;

        ///<summary>
        /// Byte of Mode
        ///</summary>
        private const byte SysCmdModeClose = 0x22;

        private const byte SysCmdModeTrigger = 0x23;

        private const byte SysCmdSetPasswd = 0x24;
        private const byte SysCmdClrPasswd = 0x25;

        ///<summary>
        /// Request for Single Firmware Info
        ///</summary>
        private const byte SysCmdGetFirmwareInfo = 0x30;

        ///<summary>
        /// Request for Multiple Firmware Infos
        ///</summary>
        private const byte SysCmdGetFirmwareInfos = 0x31;

        ///<summary>
        /// Gets the Mode Version
        ///</summary>
        public Task<Result<VersionExt, SerialIfError>> GetModeVersionAsync()
            => RequestAsync<VersionExt>(new Message(SysGrp, SysCmdGetModeVersion), (resp) => new VersionExt(resp.Payload));

        /// <summary>
        /// Polls Mode Version
        /// </summary>
        /// <returns>Mode Version or Negative Error Value</returns>
        public async Task<Result<VersionExt, SerialIfError>> PollModeVersionAsync()
        {
            int repeatCounter = 3;
            Result<VersionExt, SerialIfError> result = SerialIfError.IfFailed;

            do
            {
                result = await GetModeVersionAsync();
                if (result.IsError && result.Error.IsErrorFailedToReceive())
                {
                    repeatCounter--;
                    if (repeatCounter <= 0)
                    {
                        break;
                    }
                    Logger.WriteLine(MessageType.Warning, "Failed to get Mode Version retry");
                    await Task.Delay(StreamTimeout);
                    continue;
                }
                break;
            } while (true);
            return result;
        }

        ///<summary>
        /// Gets the Application Version
        ///</summary>
        public Task<Result<VersionExt, SerialIfError>> GetApplVersionAsync()
            => RequestAsync<VersionExt>(new Message(SysGrp, SysCmdGetApplVersion), (resp) => new VersionExt(resp.Payload));

        ///<summary>
        /// Gets the Protocol version
        ///</summary>
        public Task<Result<VersionExt, SerialIfError>> GetProtoVersionAsync()
            => RequestAsync<VersionExt>(new Message(SysGrp, SysCmdGetProtoVersion), (resp) => new VersionExt(resp.Payload));

        ///<summary>
        /// Sets the Mode
        ///</summary>
        public Task<Result<SerialIfError>> SetModeAsync(SerialIfMode mode)
            => SetModeAsync(mode.ID);

        ///<summary>
        /// Sets the Mode
        ///</summary>
        public Task<Result<SerialIfError>> SetModeAsync(byte mode)
            => RequestResultAsync(new Message(SysGrp, SysCmdSetMode, mode));

        ///<summary>
        /// Sends Reset (no return then)
        ///</summary>
        public Task<Result<SerialIfError>> ResetAsync()
            => RequestResultAsync(new Message(SysGrp, SysCmdReset));

        private static Result<SerialIfOpenState, SerialIfError> ModeGetOpenAsync(ushort param)
        {
            return param switch
            {
                SysCmdModeGetOpenParamOpen => new(SerialIfOpenState.Open),
                SysCmdModeGetOpenParamClose => new(SerialIfOpenState.Closed),
                SysCmdModeGetOpenParamAuth => new(SerialIfOpenState.AuthReq),
                _ => new(SerialIfError.IfFailed),
            };
        }

        public Task<Result<SerialIfOpenState, SerialIfError>> ModeGetOpenAsync()
            => RequestAsync(
                                new Message(SysGrp, SysCmdModeGetOpen),
                                (msg) => ModeGetOpenAsync(msg.Param)
                             );

        public Task<Result<SerialIfError>> ModeOpenAsync(IAuthenticator? auth)
            => ModeOpenAuthAsync(auth);

        private Task<Result<SerialIfError>> ModeOpenAuthAsync(IAuthenticator? auth)
        {
            return auth switch
            {
                null => ModeOpenAsync(),
                OptionalAuthProvider opt => ModeOpenAsync(opt),
                IPasswordAuthProvider pw => ModeOpenAsync(pw),
                IXoRStreamAuthenticator xor => ModeOpenAsync(xor),
                IXoRChallengeAuthenticator xorch => ModeOpenAsync(xorch),
                _ => throw new ArgumentException("Invalid Auth Type", nameof(auth))
            };
        }

        private Task<Result<SerialIfError>> ModeOpenAsync()
        {
            Logger.WriteLine("authenticating without password");
            return RequestResultAsync(new Message(SysGrp, SysCmdModeOpen, SysCmdModeOpenParamNoPassWd));
        }

        private async Task<Result<SerialIfError>> ModeOpenAsync(IPasswordAuthProvider pw_auth)
        {
            Logger.WriteLine("authenticating with password");
            var passwd = await pw_auth.GetPasswordAsync();
            if (passwd == null)
            {
                return new Result<SerialIfError>(SerialIfError.IfAborted);
            }
            return await RequestResultAsync(new Message(SysGrp, SysCmdModeOpen, SysCmdModeOpenParamPassWd, Encoding.UTF8.GetBytes(passwd).AsSpan()));
        }

        ///<summary>
        /// Requests a Challenge as a 16 byte Array
        ///</summary>
        public Task<Result<byte[], SerialIfError>> GetChallengeAsync()
            => RequestAsync(
                               new Message(SysGrp, SysCmdModeOpen, SysCmdModeOpenParamGetChallenge),
                               (msg) => msg.Payload.ToArray()
                           );

        public Result<byte[], SerialIfError> GetChallenge()
            => Request(
                               new Message(SysGrp, SysCmdModeOpen, SysCmdModeOpenParamGetChallenge),
                               (msg) => msg.Payload.ToArray()
                           );

        private async Task<Result<SerialIfError>> ModeOpenAsync(IXoRStreamAuthenticator xorAuth)
        {
            Logger.WriteLine("authenticating with key");
            var encoder = await xorAuth.GetEncoderAsync();
            if (encoder == null)
            {
                return new Result<SerialIfError>(SerialIfError.IfAborted);
            }
            var challenge = await GetChallengeAsync();
            if (challenge.IsError)
            {
                return challenge;
            }
            return await RequestResultAsync(new Message(SysGrp, SysCmdModeOpen, SysCmdModeOpenParamChallenge, encoder.Encode(challenge.Value).AsSpan()));
        }

        private async Task<Result<SerialIfError>> ModeOpenAsync(IXoRChallengeAuthenticator xorChRespAuth)
        {
            Logger.WriteLine("authenticating with xor ChallengeResponse");
            return await RequestResultAsync(new Message(SysGrp, SysCmdModeOpen, SysCmdModeOpenParamChallenge, xorChRespAuth.ChallengeResponse.AsSpan()));
        }

        private async Task<Result<SerialIfError>> ModeOpenAsync(OptionalAuthProvider option_auth)
        {
            Logger.WriteLine("authenticating with multiple options");

            var authE = option_auth.Options.GetEnumerator();

            Result<SerialIfError> result;

            if (option_auth.Default != null)
            {
                result = await ModeOpenAuthAsync(option_auth.Default);
            }
            else
            {
                result = await ModeOpenAsync();
            }

            while (!IsModeOpenAuthComplete(result) && authE.MoveNext())
            {
                result = await ModeOpenAuthAsync(authE.Current);
            }

            return result;
        }

        private static bool IsModeOpenAuthComplete(Result<SerialIfError> result)
        {
            if (result.IsError && (result.Error == SerialIfError.AuthFailed || result.Error == SerialIfError.IfAborted))
            {
                return false;
            }
            return true;
        }

        public Task<Result<SerialIfError>> ModeCloseAsync()
            => RequestResultAsync(new Message(SysGrp, SysCmdModeClose));

        public Task<Result<SerialIfError>> ModeTriggerAsync()
            => RequestResultAsync(new Message(SysGrp, SysCmdModeTrigger));

        public Result<SerialIfOpenState, SerialIfError> ModeGetOpen()
            => Request(
                                new Message(SysGrp, SysCmdModeGetOpen),
                                (msg) => ModeGetOpenAsync(msg.Param)
                             );


        public Result<SerialIfError> ModeClose()
            => RequestResult(new Message(SysGrp, SysCmdModeClose));

        private static Device.FirmwareInfo GetInfo(MemoryStream stream)
        {
            return FirmwareInfoFactory.ReadFirmwareDataZeroTermStrings(stream);
        }
        private static Result<Device.FirmwareInfo[], SerialIfError> GetInfos(MemoryStream stream)
            => FirmwareInfoFactory.ReadFirmwareInfosZeroTermStrings(stream).ToResult(() => SerialIfError.IfFailed);

        ///<summary>
        /// Gets the File Upload Info
        ///</summary>
        public Task<Result<Device.FirmwareInfo, SerialIfError>> GetFirmwareInfoAsync()
            => RequestAsync<Device.FirmwareInfo>(new Message(SysGrp, SysCmdGetFirmwareInfo), GetInfo);

        ///<summary>
        /// Gets a List of file upload infos
        ///</summary>
        public Task<Result<Device.FirmwareInfo[], SerialIfError>> GetFirmwareInfosAsync()
            => RequestAsync<Device.FirmwareInfo[]>(new Message(SysGrp, SysCmdGetFirmwareInfos), GetInfos);

        public Task<Result<byte[], SerialIfError>> GetFirmwareInfoRawAsync()
            => RequestAsync<byte[]>(new Message(SysGrp, SysCmdGetFirmwareInfo), (msg) => msg.Payload.ToArray());

        public Task<Result<SerialIfError>> PasswdSetAsync(string passwd)
            => RequestResultAsync(new Message(SysGrp, SysCmdSetPasswd, Encoding.UTF8.GetBytes(passwd)));

        public Task<Result<SerialIfError>> PasswdClrAsync()
            => RequestResultAsync(new Message(SysGrp, SysCmdClrPasswd));
#endregion
        /// <summary>
        /// The boot mode id constant
        /// </summary>
        public const byte BootModeID = 0x00;

        public const string BootModeName = "Boot";
        
        public static string BootModeSerial => BootModeName;

        public static readonly SerialIfMode BootMode = new(BootModeSerial, ProtoVersion, BootModeID);

        public ISerialIf_HAL HAL { get; }

        public bool IsDisposed = false;

        public bool IsValid => !IsDisposed;

        public uint MaxPayloadSize { get; init; }

        public uint MaxMessageSize => MaxPayloadSize + 12;

        private byte[]? nextMsgData = null;
        private uint nxtMsgRxSize = 0;
        public void DumpNextMsg()
        {
            nextMsgData = null;
            nxtMsgRxSize = 0;
        }

        internal void PurgeCongestion()
        {
            Logger.WriteLine(MessageType.Standard, "purge after congestion");
            if (HAL == null)
            {
                Logger.WriteLine("purge failed no HAL");
                return;
            }

            var res = HAL.Purge();

            if (res.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"Failed to purge after congestion ({res.Error})");
            }
        }

        internal async Task PurgeCongestionAsync()
        {
            Logger.WriteLine(MessageType.Standard, "purge after congestion");
            if (HAL == null)
            {
                Logger.WriteLine("purge failed no HAL");
                return;
            }

            var res = await HAL.PurgeAsync();

            if (res.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"Failed to purge after congestion ({res.Error})");
            }
        }



        public Result<bool, SerialIfError> HandlePreNextMsg(out byte[] data, out Memory<byte> readData)
        {
            if (nextMsgData != null)
            {
                data = nextMsgData;
                nextMsgData = null;
                var span = data.AsSpan(0, (int)nxtMsgRxSize);
                if (span.Length >= 8)
                {
                    ushort ds = MessageHelper.GetMessageDataSize(span);
                    if (span.Length >= ds)
                    {
                        var resCRC = MessageHelper.CheckCRCWithMessageDataSizeResult(span, ds);
                        if (resCRC.IsError)
                        {
                            readData = Memory<byte>.Empty;
                            DumpNextMsg();
                            return resCRC.Error;
                        }
                        nxtMsgRxSize = (uint)span.Length - ds;
                        if (nxtMsgRxSize > 0)
                        {
                            nextMsgData = new byte[MaxMessageSize];
                            Array.Copy(data, ds, nextMsgData, 0, nxtMsgRxSize);
                        }
                        readData = data.AsMemory(0, ds);
                        return false;
                    }
                    readData = data.AsMemory(span.Length, ds - span.Length);
                    return true;
                }
                else
                {
                    readData = data.AsMemory(span.Length);
                    return true;
                }
            }
            data = new byte[MaxMessageSize];
            readData = data.AsMemory();
            return true;
        }

        public Result<Message, SerialIfError> HandlePostNextMsg(uint result, byte[] data)
        {
            if (result == 0)
            {
                return (Message?)null;
            }
            if (8 > (nxtMsgRxSize + result))
            {
                nxtMsgRxSize += result;
                nextMsgData = data;
                return (Message?)null;
            }
            if (data.Length < (nxtMsgRxSize + result))
            {
                DumpNextMsg();
                return SerialIfError.IfCongestion;
            }


            var rspan = data.AsSpan(0, (int)(nxtMsgRxSize + result));

            nxtMsgRxSize = 0;

            // check if some of the new data is not part of this message
            ushort dataSize = MessageHelper.GetMessageDataSize(rspan);
            if (dataSize > MaxMessageSize)
            {
                return (Message?)null;
            }

            // message is bigger than current buffer so must be more data that can be received
            if (dataSize > rspan.Length)
            {
                nextMsgData = data;
                nxtMsgRxSize = (uint)rspan.Length;
                return (Message?)null;
            }
            if (rspan.Length > dataSize)
            {
                var resCRC = MessageHelper.CheckCRCWithMessageDataSizeResult(rspan, dataSize);
                if (resCRC.IsError)
                {
                    return resCRC.Error;
                }


                // some bytes of new data are not part of this message
                nxtMsgRxSize = (uint)rspan.Length - dataSize;
                nextMsgData = new byte[MaxMessageSize];
                Array.Copy(data, dataSize, nextMsgData, 0, nxtMsgRxSize);
            }


            return MessageHelper.FromFilledBuffer(data, dataSize);
        }

        public Result<Message, SerialIfError> Receive(CancellationToken token)
        {
            if (!IsOpen)
            {
                return SerialIfError.IfClosed;
            }

            do
            {
                var preRes = HandlePreNextMsg(out var data, out var readData);

                if (preRes.IsError)
                {
                    return preRes.Error;
                }

                if (readData.IsEmpty)
                {
                    throw new Exception("Invalid result from HandlePreNextMessage");
                }

                if (!preRes.Value)
                {
                    Message msg = MessageHelper.FromFilledBuffer(data, (ushort)readData.Length);
                    if (HasMessageCollector)
                    {
                        MessageCollector.Received(msg);
                    }
                    return msg;
                }
                var readRes = HAL.Read(readData.Span, token);
                if (readRes.IsError)
                {
                    if (token.IsCancellationRequested)
                    {
                        return SerialIfError.IfAborted;
                    }
                    Logger.WriteLine($"Error while Receiving {readRes.Error}");
                    return SerialIfError.IfHalError;
                }

                var respRes = HandlePostNextMsg(readRes.Value, data);

                if (respRes.IsError)
                {
                    if (respRes.Error == SerialIfError.IfCongestion)
                    {
                        PurgeCongestion();
                    }
                    return respRes.Error;
                }
                if (respRes.Value != null)
                {
                    if (HasMessageCollector)
                    {
                        MessageCollector.Received(respRes.Value);
                    }
                    return respRes.Value;
                }
            } while (!token.IsCancellationRequested);
            return SerialIfError.IfAborted;
        }

        public async Task<Result<Message, SerialIfError>> ReceiveAsync(CancellationToken token)
        {
            if (!IsOpen)
            {
                return SerialIfError.IfClosed;
            }

            do
            {
                var preRes = HandlePreNextMsg(out var data, out var readData);

                if (preRes.IsError)
                {
                    return preRes.Error;
                }

                if (readData.IsEmpty)
                {
                    throw new Exception("Invalid result from HandlePreNextMessage");
                }

                if (!preRes.Value)
                {
                    Message msg = MessageHelper.FromFilledBuffer(data, (ushort)readData.Length);
                    if (HasMessageCollector)
                    {
                        MessageCollector.Received(msg);
                    }
                    return msg;
                }
                var readRes = await HAL.ReadAsync(readData, token);
                if (readRes.IsError)
                {
                    if (token.IsCancellationRequested)
                    {
                        return SerialIfError.IfAborted;
                    }
                    Logger.WriteLine($"Error while Receiving {readRes.Error}");
                    return SerialIfError.IfHalError;
                }

                var respRes = HandlePostNextMsg(readRes.Value, data);

                if (respRes.IsError)
                {
                    if (respRes.Error == SerialIfError.IfCongestion)
                    {
                        await PurgeCongestionAsync();
                    }
                    return respRes.Error;
                }
                if (respRes.Value != null)
                {
                    if (HasMessageCollector)
                    {
                        MessageCollector.Received(respRes.Value);
                    }
                    return respRes.Value;
                }
            } while (!token.IsCancellationRequested);
            return SerialIfError.IfAborted;
        }
        public async Task<Result<Message, SerialIfError>> ReceiveCheckCTSAsync(CancellationToken token)
        {
            if (!IsOpen)
            {
                return SerialIfError.IfClosed;
            }

            do
            {
                var preRes = HandlePreNextMsg(out var data, out var readData);

                if (preRes.IsError)
                {
                    return preRes.Error;
                }

                if (readData.IsEmpty)
                {
                    throw new Exception("Invalid result from HandlePreNextMessage");
                }

                if (!preRes.Value)
                {
                    Message msg = MessageHelper.FromFilledBuffer(data, (ushort)readData.Length);
                    if (HasMessageCollector)
                    {
                        MessageCollector.Received(msg);
                    }
                    return msg;
                }
                var readRes = await HAL.ReadCheckCTSAsync(readData, token);
                if (readRes.IsError)
                {
                    if (token.IsCancellationRequested)
                    {
                        return SerialIfError.IfAborted;
                    }
                    Logger.WriteLine($"Error while Receiving {readRes.Error}");
                    var ctsres = await CTSGetAsync();
                    if(ctsres.IsOk && ctsres.Value == CTSState.Deasserted){
                        Logger.WriteLine("Error and cts is deasserted so aborted");
                        return SerialIfError.IfAborted;
                    }

                    return SerialIfError.IfHalError;
                }

                var respRes = HandlePostNextMsg(readRes.Value, data);

                if (respRes.IsError)
                {
                    if (respRes.Error == SerialIfError.IfCongestion)
                    {
                        await PurgeCongestionAsync();
                    }
                    return respRes.Error;
                }
                if (respRes.Value != null)
                {
                    if (HasMessageCollector)
                    {
                        MessageCollector.Received(respRes.Value);
                    }
                    return respRes.Value;
                }
            } while (!token.IsCancellationRequested);
            return SerialIfError.IfAborted;
        }


        /// <summary>
        /// Optional Message Collector that Collects all messages that come by
        ///
        /// Used to Collect Message History on upgrader Usage
        /// </summary>
        public IMessageCollector MessageCollector { get; set; }

        /// <summary>
        /// Checker for value assigned to MessageCollector
        /// </summary>
        [MemberNotNullWhen(true, nameof(MessageCollector))]
        public bool HasMessageCollector => MessageCollector != null;


        public Result<SerialIfError> Send(Message msg, CancellationToken token)
        {
            if (!IsOpen)
            {
                return SerialIfError.IfClosed;
            }

            msg.RequestID = RequestID;
            msg.UpdateCRC();

            var resWrite = HAL.Write(msg.Data, token);
            if (resWrite.IsError)
            {
                return token.IsCancellationRequested ? SerialIfError.IfAborted : SerialIfError.IfFailedSend;
            }

            if (HasMessageCollector)
            {
                MessageCollector.Send(msg);
            }

            return Result<SerialIfError>.Ok;
        }
        public async Task<Result<SerialIfError>> SendAsync(Message msg, CancellationToken token)
        {
            if (!IsOpen)
            {
                return SerialIfError.IfClosed;
            }



            msg.RequestID = RequestID;
            msg.UpdateCRC();
            
            var resWrite = await HAL.WriteAsync(msg.DataMemory, token);
            if (resWrite.IsError)
            {
                return token.IsCancellationRequested ? SerialIfError.IfAborted : SerialIfError.IfFailedSend;
            }

            if (HasMessageCollector)
            {
                MessageCollector.Send(msg);
            }

            return Result<SerialIfError>.Ok;
        }

        public bool Equals(SerialIfProtocol? other)
            => Equals(other?.HAL);
        public override bool Equals(object? obj)
            => Equals(obj as SerialIfProtocol);

        public bool Equals(ISerialIf_HAL? other)
            => HAL?.Equals(other) ?? false;
        public bool Equals(ISerialIf_HAL_Handle? other)
            => HAL?.Equals(other) ?? false;

        public override int GetHashCode()
            => HAL?.GetHashCode() ?? base.GetHashCode();
        
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        public async ValueTask DisposeAsync()
        {
            await DisposeAsyncCore();
            Dispose(disposing: false);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            /* close if open */
            if (disposing)
            {
                if (IsDisposed)
                {
                    return;
                }

                Close();

                HAL.Dispose();

                IsDisposed = true;
            }
        }

        protected virtual async ValueTask DisposeAsyncCore()
        {
            /* close if open */
            if (IsDisposed)
            {
                return;
            }

            await CloseAsync();

            await HAL.DisposeAsync().ConfigureAwait(false);

            IsDisposed = true;
        }
    }
}
