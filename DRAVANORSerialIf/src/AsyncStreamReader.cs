/*
 * Streams the replies to one request over a serial link as an async sequence, handing off between
 * a background receiver and the consumer through a channel. StreamAsync sends the request, then
 * starts a receive loop on the thread pool that checks each reply with HandleResponse and writes
 * good ones into an unbounded single-reader, single-writer channel. The enumerating side reads
 * from the channel, yields payload-bearing messages and stops at the first message whose Flags is
 * not 1. After the stream, an RTS/CTS handshake and a post-stream step advance the request ID,
 * drop one pending message and flush the link. A receive error, if any, is yielded as the last
 * element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using DRAVANOR.Logging;

namespace DRAVANOR.SerialIf
{
    /// <summary>
    /// Holds no state besides the protocol object and the CRC option, so each StreamAsync call sets
    /// up its own channel and cancellation sources.
    /// </summary>
    public class AsyncStreamReader
    {
        /// <summary>
        /// Shared by the caller thread and the background receive loop, which both issue CTS and
        /// RTS calls on it.
        /// </summary>
        private readonly SerialIfProtocol SerialIf;

        public AsyncStreamReader(SerialIfProtocol serialIf)
        {
            SerialIf = serialIf;
        }

        // Defaults to false when using object initialiser.
        public bool IgnoreCRCError { get; init; } = false;

        // Removes headers and error checks
        private Result<Message, SerialIfError> HandleResponse(Message req, Result<Message, SerialIfError> resp)
        {
            // The checks run in a fixed order, so a reply with a bad CRC reports CRCMismatch even
            // if it also carries an error code or answers another request.
            if (resp.IsError)
            {
                return resp.Error;
            }

            Message message = resp.Value;
            if (!message.CheckCRC())
            {
                return (SerialIfError.CRCMismatch);
            }
            if (message.IsError)
            {
                // The message's own error code is cast straight to SerialIfError, so device codes
                // must share values with that enum.
                return (SerialIfError)message.ErrorCode;
            }
            if (!message.IsAnswer(req))
            {
                return (SerialIfError.IfInvalidResponse);
            }
            return message;
        }


        //WARN: ValueTask enumerators may not be awaited more than once.
        public async IAsyncEnumerable<Result<Message, SerialIfError>> StreamAsync(Message req, [EnumeratorCancellation] CancellationToken token)
        {
            // Only logs a warning if CTS is not asserted; the request is sent either way.
            VerifyCTSAsserted();
            Logger.WriteLine($"Start Stream {req.FormatHeader()}");

            Result<SerialIfError> err = await SerialIf.SendAsync(req, token);
            if (err.IsError)
            {
                Logger.WriteLine(MessageType.Error, "Error Start Stream");
                yield return err.Error;
                yield break;
            }

            // lrcts stops only the receive loop, while lcts bounds both the reader and the channel
            // writes; both also cancel when the caller's token does.
            CancellationTokenSource lrcts = CancellationTokenSource.CreateLinkedTokenSource(token);
            CancellationTokenSource lcts = CancellationTokenSource.CreateLinkedTokenSource(token);
            Channel<Message> channel = System.Threading.Channels.Channel.CreateUnbounded<Message>(
                new UnboundedChannelOptions()
                {
                    AllowSynchronousContinuations = false,
                    SingleReader = true,
                    SingleWriter = true
                }
            );

            // Static and given the reader as a parameter, so it captures nothing from the
            // enclosing iterator state.
            static async Task<Result<SerialIfError>> ReceiveAsync(AsyncStreamReader mr, Channel<Message> channel, CancellationTokenSource lrcts, CancellationTokenSource lcts, Message req)
            {
                /* In some cases, this may take up to 30s for the last message to send although it is synchronous.
                    * It is probably because SerialIfHAL.Skip migh infinitely loop on bytes not matching the
                    * 0xAA55 header and thus it will take up to the 30s timeout.
                    */
                mr.VerifyCTSDeAsserted();

                ChannelWriter<Message> w = channel.Writer;
                try
                {
                    while (!lrcts.IsCancellationRequested)
                    {
                        // Each reply is validated against the original request before it reaches
                        // the channel.
                        Result<Message, SerialIfError> resp = mr.HandleResponse(req, await mr.SerialIf.ReceiveCheckCTSAsync(lrcts.Token));
                        // Should only really be excessive length errors, or hal errors
                        if (resp.IsError)
                        {
                            // Triggered when CloseSerialPort is called
                            if (resp.Error == SerialIfError.IfAborted)
                            {
                                // An abort is treated as a normal end of stream rather than an
                                // error.
                                return Result<SerialIfError>.Ok;
                            }
                            else if (mr.IgnoreCRCError && resp.Error == SerialIfError.CRCMismatch)
                            {
                                Logger.WriteLine("Ignored CRC Error");
                                // With IgnoreCRCError set, a corrupt frame is dropped and the loop
                                // keeps receiving instead of ending the stream.
                                continue;
                            }
                            // Hal Error => exit.
                            return resp.Error;
                        }

                        // The channel is unbounded, so this write only waits if lcts is cancelled.
                        await w.WriteAsync(resp.Value, lcts.Token);

                    }
                    return Result<SerialIfError>.Ok;
                }
                catch (TaskCanceledException)
                {
                    // Cancellation via lrcts, the usual way the receiver is stopped, ends the loop
                    // with success.
                    return Result<SerialIfError>.Ok;
                }
                finally
                {
                    // Completing the writer on every exit path, including an error or abort, lets the
                    // reader drain queued messages and then finish the enumeration.
                    w.TryComplete();
                }
            }

            // Runs the receiver on the thread pool so reading the port does not block the
            // consumer's awaits.
            Task<Result<SerialIfError>> task = Task.Run(() => ReceiveAsync(this, channel, lrcts, lcts, req));
            ChannelReader<Message> reader = channel.Reader;
            bool finished = false;
            try
            {
                while (!lcts.IsCancellationRequested)
                {
                    Message msg;
                    try
                    {
                        // Throws ChannelClosedException once the writer has completed and the
                        // queue is empty; that and cancellation both just end the loop.
                        msg = await reader.ReadAsync(lcts.Token);
                    }
                    catch (Exception e) when (e is OperationCanceledException || e is ChannelClosedException)
                    {
                        break;
                    }

                    // A message whose Flags is not 1 ends the stream: the receiver is told to stop
                    // and this message is not yielded.
                    if (msg.Flags != 1)
                    {
                        lrcts.Cancel();
                        break;
                    }

                    // Messages with zero or negative payload size are skipped, so the consumer
                    // only ever sees messages with payload.
                    if (msg.SizePayload <= 0)
                    {
                        continue;
                    }

                    yield return msg;
                }
                // Set only when the loop ends on its own, so the finally block can tell that apart
                // from early disposal by the consumer or an exception.
                finished = true;
            }
            finally
            {
                // If the consumer stopped enumerating early, the receiver is stopped and the same
                // handshake and post-stream cleanup run here, since the code after this block is
                // not reached in that case.
                if (!finished)
                {
                    lrcts.Cancel();
                    Result<SerialIfError> abandoned = await task;
                    await HandleCTSAsync();
                    await HandlePostStreamAsync(abandoned);
                }
            }

            // Awaiting the task yields the receiver's result, which is reported only after the CTS
            // handshake and post-stream cleanup.
            Result<SerialIfError> receiveError = await task;
            Result<SerialIfError> err2 = await HandleCTSAsync();
            if (err2.IsError)
            {
                Logger.WriteLine(MessageType.Error, $"Failed to Handle Stream CTS ({Errors.GetErrorMessage(err2)})");
            }

            err2 = await HandlePostStreamAsync(receiveError);
            if (err2.IsError)
            {
                Logger.WriteLine(MessageType.Error, $"Failed to Handle Post Stream  ({Errors.GetErrorMessage(err2)})");
            }

            Logger.WriteLine($"Stream {req.FormatHeader()} ended");
            if (receiveError.IsError)
            {
                // The consumer thus sees all good messages first and then at most one error
                // element.
                yield return receiveError.Error;
            }
        }

        /// <summary>
        /// Reads and logs the current CTS state; calls to it are compiled only into DEBUG builds.
        /// </summary>
        [Conditional("DEBUG")]
        private void VerifyCTS(Result<SerialIfError> resStream)
        {
            Result<CTSState, int> targetst = SerialIf.CTSGet();
            Logger.WriteLine($"CTS State {targetst.Value.ToString()}");
        }

        private async Task<Result<SerialIfError>> PollCTSAsync(CTSState targetState)
        {
            CancellationTokenSource token = new CancellationTokenSource();
            // With the 100 ms delay below, this gives roughly 50 polls before giving up.
            token.CancelAfter(5000);
            while (!token.IsCancellationRequested)
            {
                Result<CTSState, int> resp = SerialIf.CTSGet();
                if (resp.IsError)
                {
                    // A failed query ends the poll at once with IfHalError; running out of time
                    // gives IfFailed instead.
                    return SerialIfError.IfHalError;
                }

                if (resp.Value == targetState)
                {
                    return Result<SerialIfError>.Ok;
                }

                await Task.Delay(100);
            }
            return SerialIfError.IfFailed;
        }

        /// <summary>
        /// Returns IfHalError if CTS cannot be read and IfFailed if it reads anything other than
        /// Asserted.
        /// </summary>
        private Result<SerialIfError> VerifyCTSAsserted()
        {
            Result<CTSState, int> res = SerialIf.CTSGet();
            if (res.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"Failed to query CTS [{res.Error}]");
                return SerialIfError.IfHalError;
            }
            if (res.Value != CTSState.Asserted)
            {
                Logger.WriteLine(MessageType.Warning, "CTS not asserted when it should be.");
                return SerialIfError.IfFailed;
            }

            return Result<SerialIfError>.Ok;
        }

        private Result<SerialIfError> VerifyCTSDeAsserted()
        {
            Result<CTSState, int> res = SerialIf.CTSGet();
            if (res.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"Failed to query CTS [{res.Error}]");
                return SerialIfError.IfHalError;
            }
            if (res.Value != CTSState.Deasserted)
            {
                Logger.WriteLine(MessageType.Warning, "CTS not deasserted when it should be.");
                return SerialIfError.IfFailed;
            }

            return Result<SerialIfError>.Ok;
        }

        /// <summary>
        /// Handshake after a stream: drop RTS, wait up to 5 s for CTS to assert, raise RTS again,
        /// then confirm CTS is still asserted.
        /// </summary>
        private async Task<Result<SerialIfError>> HandleCTSAsync()
        {
            Result<int> res = SerialIf.RTSDeassert();
            if (res.IsError)
            {
                return SerialIfError.IfHalError;
            }

            Result<SerialIfError> res2 = await PollCTSAsync(CTSState.Asserted);
            if (res2.IsError)
            {
                return res2;
            }

            res = SerialIf.RTSAssert();
            if (res.IsError)
            {
                return SerialIfError.IfHalError;
            }

            return VerifyCTSAsserted();
        }

        /// <summary>
        /// Synchronous handshake that repeats, for up to 5 s while the port is open, until CTS
        /// reads Deasserted.
        /// </summary>
        private Result<SerialIfError> HandleCTS()
        {
            Stopwatch timeoutSw = new Stopwatch();
            timeoutSw.Start();

            Result<CTSState, int> ctsResp = SerialIf.CTSGet();
            if (ctsResp.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"Failed to query CTS [{ctsResp.Error}]");
                return SerialIfError.IfHalError;
            }
            while (SerialIf != null && SerialIf.IsOpen && ctsResp.Value != CTSState.Deasserted && timeoutSw.ElapsedMilliseconds < 5000)
            {
                Stopwatch ctsWaitSw = new Stopwatch();
                Result<int> resp2 = SerialIf.RTSDeassert();
                if (resp2.IsError)
                {
                    Logger.WriteLine(MessageType.Warning, $"Failed to clear RTS [{resp2.Error}]");
                    return SerialIfError.IfHalError;
                }

                // Wait for CTS to come high for dumping.
                ctsWaitSw.Start();
                ctsResp = SerialIf.CTSGet();
                if (ctsResp.IsError)
                {
                    Logger.WriteLine(MessageType.Warning, $"Failed to query CTS [{ctsResp.Error}]");
                    return SerialIfError.IfHalError;
                }
                // Spins for up to 1000 ms while CTS stays deasserted; the outer loop then checks
                // the last reading read here.
                while (ctsResp.Value == CTSState.Deasserted && ctsWaitSw.ElapsedMilliseconds <= 1000)
                {
                    // Delay isn't needed as SerialPort.BytesToRead/QueryCTSBit already acts as delay.
                    ctsResp = SerialIf.CTSGet();
                    if (ctsResp.IsError)
                    {
                        Logger.WriteLine(MessageType.Warning, $"Failed to query CTS [{ctsResp.Error}]");
                        return SerialIfError.IfHalError;
                    }
                }
                ctsWaitSw.Stop();
                // Dump here
                SerialIf.DumpNextMsg();
                resp2 = SerialIf.RTSAssert();
                if (resp2.IsError)
                {
                    Logger.WriteLine(MessageType.Warning, $"Failed to clear RTS [{resp2.Error}]");
                    return SerialIfError.IfHalError;
                }
            }

            return Result<SerialIfError>.Ok;
        }

        private async Task<Result<SerialIfError>> HandlePostStreamAsync(Result<SerialIfError> resStream)
        {
            // Runs on every stream end, so the request ID and the discarded message move on even
            // when the stream failed.
            SerialIf.RequestID_Increment();
            SerialIf.DumpNextMsg();

            // Don't bother with port errors
            if (resStream.IsError && resStream.Error == SerialIfError.IfHalError)
            {
                Logger.WriteLine(MessageType.Trace, "Won't flush as this is already an hal error");
               return Result<SerialIfError>.Ok;
            }
            Result<int> respFlush = await SerialIf.FlushAsync();
            if (respFlush.IsError)
            {
                Logger.WriteLine(MessageType.Warning, $"Failed to flush [{respFlush.Error}]");
                return SerialIfError.IfHalError;
            }

            return Result<SerialIfError>.Ok;
        }
    }
}
