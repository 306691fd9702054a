/*
 * Sends commands to the Sure Run service over a named pipe. When a command cannot be delivered or
 * answered, it records an equivalent fallback under the local-machine policy registry key. Every
 * public operation runs its body inside MethodFirewall, which turns exceptions into Result codes
 * and passes them to the optional handler. SendMessage checks BIOS activation through WMI,
 * rebuilds the pipe if it dropped, writes "name:command:payload" and blocks until
 * OnMessageReceived signals a reply. ParseReceivedMsg splits that reply and stores its payload in
 * _lastPayloadReceived, which GetPermissions, GetAppStorageInfo and GetData read right after. A
 * message that arrives while no call is waiting is treated as unsolicited, and only
 * PermissionsChanged raises an event.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using IXVEVO.SureRun.Ready.Helper;
using IXVEVO.SureRun.Ready.Logging;
using IXVEVO.SureRun.Ready.Wmi;

namespace IXVEVO.SureRun.Ready
{
    /// <summary>
    /// Wrapper class for Sure Run Remediation Assistance.
    /// </summary>
    public class SrraController
    {
        /// <summary>
        /// Called by MethodFirewall for every failure it catches, with the failing method, the
        /// Result code chosen, the exception and its extra text (empty for non-SrraException
        /// failures).
        /// </summary>
        public delegate void ExceptionHandlerDelegate(MethodBase method, Result errorResult, Exception ex, string extraInfo);

        /// <summary>
        /// Raised from OnMessageReceived with the two booleans parsed from an unsolicited
        /// PermissionsChanged payload.
        /// </summary>
        public delegate void PermissionsChangedDelegate(bool userAllowedToStop, bool userAllowedToUninstall);

        /// <summary>
        /// Member names are the wire protocol: SendMessage writes cmd.ToString() and
        /// ParseReceivedMsg reads it back with Enum.TryParse, so renaming a member changes what is
        /// sent and what is accepted.
        /// </summary>
        private enum CommandsKind
        {
            Suspend,
            Resume,
            Ack,
            Error,
            CheckStatus,
            Status,
            Install, // SRR
            Uninstall, // SRR
            GetPermissions,
            PauseMonitoring,
            ResumeMonitoring,
            StopMonitoring,
            StartMonitoring,
            UpdateManifest,
            GetAppStorageInfo,
            SaveData,
            GetData,
            PermissionsChanged,
        }

        /// <summary>
        /// Sent by name as the third field of the Install payload and parsed back by name in
        /// DoInstallFallbackAction, so names must stay in step on both sides.
        /// </summary>
        public enum MonitorState
        {
            Stop,
            Start,
            Pause,
        }

        /// <summary>
        /// SuccessError is returned when the service could not be reached but a registry fallback
        /// was written for the command, so callers may treat it as partial success.
        /// </summary>
        public enum Result
        {
            Success,
            SuccessError,
            InvalidErrorValue,
            UnknownError,
            ServerUnavailable,
            WrongGuidFromSureRun,
            SureRunErrorResponse,
            BadResponseFromSureRun,
            CommunicationNotSecure,
            CtorError,
            CouldNotSendMessage,
        }

        /// <summary>
        /// Carries a Result code out of nested calls; MethodFirewall catches it and returns its
        /// Result instead of UnknownError.
        /// </summary>
        public class SrraException : Exception
        {
            private Result _result;

            public Result Result
            {
                get { return _result; }
                set { _result = value; }
            }

            private string _extraInfo;

            public string ExtraInfo
            {
                get { return _extraInfo; }
                set { _extraInfo = value; }
            }

            public SrraException(Result result, string extraInfo = "") 
                : this(null, result, extraInfo)
            {
            }

            /// <summary>
            /// Copies the inner exception, result and extra text, but the new instance gets its own
            /// stack trace.
            /// </summary>
            public SrraException(SrraException ex) 
                : this(ex.InnerException, ex.Result, ex.ExtraInfo)
            {
            }

            public SrraException(Exception inner, Result result, string extraInfo = "")
                : base("Sure Run Ready Exception", inner)
            {
                Result = result;
                _extraInfo = extraInfo;
            }
        }

        /// <summary>
        /// Filled from a "Stop:Uninstall" payload by LastPayloadToPermissions; both flags stay
        /// false when GetPermissions fails.
        /// </summary>
        public class Permissions
        {
            public bool Stop { get; set; }
            public bool Uninstall { get; set; }
        }

        public event PermissionsChangedDelegate OnPermissionsChanged;
        
        /// <summary>
        /// Value type, so GetAppStorageInfo builds a local copy and assigns it to the ref argument
        /// only after the call finishes, giving zeros on failure.
        /// </summary>
        public struct AppStorageInfo
        {
            public uint AvailableBytes { get; set; }
            public uint TotalBytes { get; set; }
        }

        /// <summary>
        /// {0} is replaced by the pipe name, so each controller keeps its fallback keys in its own
        /// subkey; the GUID-named subkeys below hang off that key.
        /// </summary>
        public const string RegistryPath        = @"SOFTWARE\Policies\IXVEVO\IXVEVO Sure Run\SRRAS\{0}";
        public const string StopSubKey          = "ce542950-8967-4ca2-b5d9-831c0a66e113";
        public const string PauseSubKey         = "9a0972d4-7994-4d9a-8fb2-76bb76a8373e";
        public const string ManifestSubKey      = "7f00a4c8-f196-41cc-ad0e-265c4e84fcf3";
        /// <summary>
        /// Value names written inside the ManifestSubKey key: M holds the compressed manifest and S
        /// the compressed byte-reversed signature.
        /// </summary>
        public const string ManifestSubVal      = "M";
        public const string ManifestSignatureSubVal = "S";
        public const string UninstallSubKey = "DBD21F7A-6B59-42A0-BDE3-4CBB77D02A5C";

        /// <summary>
        /// Subscribed only once, from the constructor argument; a null handler leaves the event
        /// empty and failures are then only logged.
        /// </summary>
        private event ExceptionHandlerDelegate _exceptionHandler;

        private Guid _guid;
        private NamedPipeClient _pipe;

        /// <summary>
        /// Shared between the pipe callback and the calling thread: OnMessageReceived stores here
        /// and ParseReceivedMsg consumes and empties it.
        /// </summary>
        private string _lastReceivedMsg     = "";
        private string _lastPayloadReceived = "";

        /// <summary>
        /// Tells OnMessageReceived whether a reply is awaited; it is set before the write so that a
        /// fast reply wakes the waiter instead of being handled as unsolicited.
        /// </summary>
        private bool _waitingForResponse = false;
        /// <summary>
        /// Milliseconds, applied separately to the write and to the reply wait, so one command can
        /// block for about twice this long.
        /// </summary>
        private int MsgTimeout = 20000;
        private ManualResetEvent _responseWaiter = new ManualResetEvent(false);

        /// <summary>
        /// Failures while creating the pipe are logged and sent to the handler, but the Result is
        /// discarded, so the object is always constructed; SendMessage retries InitializePipe on
        /// every call.
        /// </summary>
        public SrraController(Guid guid, ExceptionHandlerDelegate errorHandler = null)
        {
            _exceptionHandler += errorHandler;

            MethodFirewall(() =>
            {
                HpLogger.Log.TraceIn();

                _guid = guid;
                InitializePipe();

                HpLogger.Log.TraceOut();
            },
            MethodBase.GetCurrentMethod());
        }


        /// <summary>
        /// Fills result with text and returns Success for each known code; an out-of-range value
        /// such as (Result)99 leaves result unchanged and returns InvalidErrorValue.
        /// </summary>
        public Result ConvertResultToString(Result error, ref string result)
        {
            switch (error)
            {
                case Result.Success: result = "The method was successful"; break;
                case Result.SuccessError:
                    result = "An error occurred, but a successful backup " +
                    "action took place. The result may be considered a " +
                    "success under certain conditions."; 
                    break;

                case Result.InvalidErrorValue: 
                    result = "The Result value passed to ConvertResultToString() " +
                    "is unrecognized"; 
                    break;

                case Result.UnknownError: 
                    result = "Most likely there is a bug in the logic that prevented " +
                    "a proper value from being returned from a method."; 
                    break;

                case Result.ServerUnavailable:
                    result = "Communication was never completely established with " +
                    "Sure Run, or the connection to Sure Run was terminated " + 
                    "unexpectedly. ";
                    break;

                case Result.WrongGuidFromSureRun:
                    result = "Sure Run returned a response with the wrong GUID. This " +
                    "is probably caused by a bug in Sure Run.";
                    break;
                case Result.SureRunErrorResponse:
                    result = "Sure Run returned an error from a command.";
                    break;
                case Result.BadResponseFromSureRun:
                    result = "Sure Run returned a malformed or unrecognized response from " +
                    "a command.";
                    break;
                case Result.CommunicationNotSecure:
                    result = "The class library was unable to authenticate the " +
                    "connection with Sure Run.";
                    break;
                case Result.CtorError:
                    result = "An error occurred in the constructor.";
                    break;
                case Result.CouldNotSendMessage:
                    result = "The message could not be sent to the service, or the service " +
                    "did not respond in time.";
                    break;
                default:
                    return Result.InvalidErrorValue;
            }
            return Result.Success;
        }

        /// <summary>
        /// Runs on the pipe's callback rather than inside MethodFirewall, so an exception thrown
        /// while parsing an unsolicited message is not turned into a Result or passed to the
        /// handler.
        /// </summary>
        private void OnMessageReceived(string message)
        {
            HpLogger.Log.TraceIn("message=" + message);
            _lastReceivedMsg = message;

            if (_waitingForResponse)
            {
                // Only signals here; parsing is left to SendMessage on the calling thread so that
                // reply errors surface as that call's Result.
                _responseWaiter.Set();
            }
            else if (ParseReceivedMsg() == CommandsKind.PermissionsChanged)
            {
                var perms = LastPayloadToPermissions();
                OnPermissionsChanged?.Invoke(perms.Stop, perms.Uninstall);
            }
            HpLogger.Log.TraceOut();
        }

        /// <summary>
        /// Expects "bool:bool", compared without regard to case by bool.Parse; for example
        /// "True:False" gives Stop true and Uninstall false. A missing second field or non-boolean
        /// text throws.
        /// </summary>
        private Permissions LastPayloadToPermissions()
        {
            string[] fields = _lastPayloadReceived.Split(':');
            return new Permissions(){ Stop = bool.Parse(fields[0]), Uninstall = bool.Parse(fields[1])}; 
        }

        private void OnDisconnected()
        {
        }

        /// <summary>
        /// Returns Success when the body completes, the exception's own Result for an
        /// SrraException, and UnknownError for anything else; in each failure case the handler is
        /// called once with the method that invoked the firewall.
        /// </summary>
        private Result MethodFirewall(Action methodBody, MethodBase method)
        {
            try
            {
                HpLogger.Log.Information("Method invocation: " + method.Name);
                methodBody.Invoke();
            }
            catch (SrraException srraEx)
            {
                HpLogger.Log.Exception(srraEx, 
                    "SRRA method=" + method.Name
                    + ", " + $"srraEx.Result={srraEx.Result}, "
                    + "srraEx.ExtraInfo=" + srraEx.ExtraInfo);

                _exceptionHandler?.Invoke(method, srraEx.Result, srraEx, srraEx.ExtraInfo);
                return srraEx.Result;
            }
            catch (Exception ex)
            {
                HpLogger.Log.Exception(ex, "SRRA method=" + method.Name);
                _exceptionHandler?.Invoke(method, Result.UnknownError, ex, "");
                return Result.UnknownError;
            }

            return Result.Success;
        }

        private void InitializePipe()
        {
            // If pipe was previously connected, but not anymore try to reconnect. 
            // Reconnection could happen when Sure Run was signaled to crash.
            if(_pipe != null && !_pipe.IsConnected)
            {
                _pipe.MessageReceived -= OnMessageReceived;
                _pipe.DisconnectedEvent -= OnDisconnected;
                _pipe.Stop();
                _pipe = null;
            }

            if (_pipe == null)
            {
                _pipe = new NamedPipeClient(_guid.ToString());
                _pipe.MessageReceived += OnMessageReceived;
                _pipe.DisconnectedEvent += OnDisconnected;
            }
        }

        /// <summary>
        /// A WMI status of zero means the state was read; any other status, or any activation state
        /// outside the five listed, throws ServerUnavailable.
        /// </summary>
        private static void CheckIfSureRunIsActivated()
        {
            bool isActivated = false;
            HepWmiInterface wmi = new HepWmiInterface();

            if ((uint)wmi.GetBiosHepState(out BiosHepState biosState) == 0u)
            {
                switch (biosState.ActivationState)
                {
                    case HepActivationState.Activated:
                    case HepActivationState.Suspended:
                    case HepActivationState.ActivatedButNoManifest:
                    case HepActivationState.ActivationInProgress:
                    case HepActivationState.RecoveryMode:
                        isActivated = true;
                        break;
                }
                
            }

            if (!isActivated) throw new SrraException(Result.ServerUnavailable, "Sure Run is not activated.");
        }

        /// <summary>
        /// Flow is activation check, pipe setup, write, then reply wait. Any SrraException in that
        /// sequence, including "not activated", goes to DoFallbackAction, which always rethrows, so
        /// ParseResponse runs only after a clean exchange.
        /// </summary>
        private void SendMessage(CommandsKind cmd, string payload)
        {
            HpLogger.Log.TraceIn($"cmd={cmd}");
            try
            {
                CheckIfSureRunIsActivated();
                InitializePipe();
                _pipe.Start();

                // Reset before writing so that a signal left over from an earlier message cannot
                // satisfy this call's wait.
                _responseWaiter.Reset();
                // For StopMonitoring and StartMonitoring the stale Stop key is removed first, so
                // an earlier fallback cannot outlive a command the service receives.
                ClearFallbackAction(cmd);
                // The pipe name comes first so the service can tell callers apart;
                // ParseReceivedMsg expects the same name at the front of the reply.
                var msg = $"{_pipe.Name}:{cmd}:{payload}";
                HpLogger.Log.Information($"Sending message " + msg);
                _waitingForResponse = true;
                var writeTask = _pipe.SendMessage(msg);

                if (writeTask == null)
                {
                    HpLogger.Log.Verbose(
                        "writeTask is null, message sending probably failed.");
                    throw new SrraException(Result.CouldNotSendMessage, msg);
                }

                var timedOut = !writeTask.Wait(MsgTimeout);
                if (timedOut)
                {
                    HpLogger.Log.Error(
                        $"Message send timed out after {MsgTimeout} ms.");
                }

                // A timeout or a false write result both become CouldNotSendMessage, with the full
                // message as extra text; a recorded task exception is kept as the inner exception.
                if(timedOut || !writeTask.Result)
                {
                    if (!timedOut && !writeTask.Result && writeTask.Exception != null)
                    {
                        throw new SrraException(writeTask.Exception,
                            Result.CouldNotSendMessage, msg);
                    }
                    
                    throw new SrraException(Result.CouldNotSendMessage, msg);
                }

                WaitForResponse();
            }
            catch(SrraException innerExc)
            {
                DoFallbackAction(cmd, payload, innerExc);
            }
            finally
            {
                // Cleared here as well as in WaitForResponse, so later messages are handled as
                // unsolicited even when the write failed before the wait began.
                _waitingForResponse = false;
            }
            
            // Outside the try block, so a non-Ack reply throws SureRunErrorResponse without any
            // registry fallback being written.
            ParseResponse();
            HpLogger.Log.TraceOut();
        }

        private CommandsKind ParseReceivedMsg()
        {
            // A limit of three keeps colons inside the payload, for example "guid:Ack:123:456"
            // gives the payload "123:456". A message with fewer than two colons makes tokens[2]
            // throw, and a non-GUID first field makes new Guid throw; both become UnknownError.
            var tokens = _lastReceivedMsg.Split(new []{':'}, 3);
            // Cleared before validation, so a rejected message is not parsed again by a later
            // call.
            _lastReceivedMsg = string.Empty;

            var senderGuid = new Guid(tokens[0]);
            if (senderGuid != Guid.Parse(_pipe.Name))
            {
                throw new SrraException(Result.WrongGuidFromSureRun,
                    $"Received guid {senderGuid} which does not match {_pipe.Name}");
            }
             
            CommandsKind responseCmd;
            if(!Enum.TryParse(tokens[1], out responseCmd))
            {
                throw new SrraException(Result.BadResponseFromSureRun, 
                    "Sure Run response command " + tokens[1] + " was unrecognized.");
            }

             _lastPayloadReceived = tokens[2];

             return responseCmd;
        }

        /// <summary>
        /// Every command, data requests included, must be answered with Ack; the requested data
        /// travels in the Ack payload, which stays in _lastPayloadReceived for the caller to read.
        /// </summary>
        private void ParseResponse()
        {
            var responseCmd = ParseReceivedMsg();

            if (responseCmd != CommandsKind.Ack)
            {
                throw new SrraException(Result.SureRunErrorResponse,
                    $"Sure Run did not respond with {CommandsKind.Ack}. Response received is"
                    + $" {responseCmd}. Payload with possible extra error info: "
                    + _lastPayloadReceived);
            }
        }

        private void WaitForResponse()
        {
            _waitingForResponse = true;
            try
            {
                // Reaching the timeout throws CouldNotSendMessage, which SendMessage's catch sends
                // through the fallback path like a failed write.
                if (!_responseWaiter.WaitOne(MsgTimeout))
                {
                    throw new SrraException(Result.CouldNotSendMessage,
                        $"Sure Run took longer than {MsgTimeout} ms to "
                    + $"respond to a message");
                }
            }
            finally
            {
                _waitingForResponse = false;
            }
        }

        /// <summary>
        /// Runs just before each send; commands other than StopMonitoring and StartMonitoring leave
        /// the registry untouched here.
        /// </summary>
        private void ClearFallbackAction(CommandsKind cmd)
        {
            switch (cmd)
            {
                case CommandsKind.Suspend: break;
                case CommandsKind.Resume: break;
                case CommandsKind.PauseMonitoring: break;
                case CommandsKind.ResumeMonitoring: break;
                case CommandsKind.StopMonitoring:
                case CommandsKind.StartMonitoring:
                    ClearStopRegistry();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Formatting with an empty name leaves a trailing backslash, which TrimEnd removes to give
        /// the parent SRRAS key; the whole subtree named after this pipe is then deleted.
        /// </summary>
        private void ClearRegistry()
        {
            RegistryHelper.LocalMachineWrite(string.Format(RegistryPath, "").TrimEnd('\\'))
                .DeleteSubKeyTree(_pipe.Name);
        }

        private void ClearPauseRegistry()
        {
            RegistryHelper.LocalMachineWrite(string.Format(RegistryPath, _pipe.Name))
                .DeleteSubKey(PauseSubKey);
        }

        private void ClearStopRegistry()
        {
            RegistryHelper.LocalMachineWrite(string.Format(RegistryPath, _pipe.Name))
                .DeleteSubKey(StopSubKey);
        }

        /// <summary>
        /// Writes the registry form of the failed command. If a fallback was written it throws
        /// SuccessError, whose extra text adds the original ExtraInfo but which does not keep the
        /// original exception as inner. Otherwise it rethrows the original, and commands without a
        /// fallback, such as GetPermissions or GetData, keep their real error.
        /// </summary>
        private void DoFallbackAction(CommandsKind cmd, string payload, 
            SrraException ex = null)
        {
            HpLogger.Log.TraceIn();
            try
            {
                bool doAction = false;

                string msg = $"Backup action for {cmd} succeeded. If Sure Run is crashed, "
                    + $"then Sure Run will perform action for {cmd} successfully " 
                    + $"upon recovery.";

                if(ex != null) msg += "\n" + ex.ExtraInfo;

                var regBasePath = String.Format(RegistryPath, _pipe.Name);

                switch (cmd)
                {
                    case CommandsKind.Suspend:
                    case CommandsKind.PauseMonitoring:
                        doAction = DoPauseFallbackAction(regBasePath);                   
                        break;
                    case CommandsKind.Resume:
                    case CommandsKind.ResumeMonitoring:
                        // Resume counts as handled without checking the delete result, so it
                        // reports SuccessError even when no pause key existed.
                        RegistryHelper.LocalMachineWrite(regBasePath).DeleteSubKey(PauseSubKey);
                        doAction = true;
                        break;
                    case CommandsKind.Uninstall:
                    case CommandsKind.StopMonitoring:
                        doAction = DoStopFallbackAction(regBasePath);
                        break;
                    case CommandsKind.StartMonitoring:
                        doAction = DoStartFallbackAction(regBasePath);
                        break;
                    case CommandsKind.Install:
                        doAction = DoInstallFallbackAction(payload, regBasePath);
                        break;
                    case CommandsKind.UpdateManifest:
                        doAction = DoUpdateManifestFallbackAction(payload, regBasePath);
                        break;
                    default:
                        break;
                }

                if (doAction)
                {
                    HpLogger.Log.Warning(msg);
                    throw new SrraException(Result.SuccessError, msg);
                }

                // SendMessage always passes a non-null exception, so this method never returns
                // normally from that call.
                if (ex != null) throw ex;
            }
            finally
            {
                HpLogger.Log.TraceOut();
            }
        }


        /// <summary>
        /// Creates the pipe's base key first, then the Pause subkey, and sets its default value to
        /// true; the return value is that of the final Set.
        /// </summary>
        private static bool DoPauseFallbackAction(string regPath)
        {
            RegistryHelper.LocalMachineCreate(regPath, true, true, false);
            regPath = System.IO.Path.Combine(regPath, SrraController.PauseSubKey);
            return RegistryHelper.LocalMachineCreate(regPath, true, true, true).Set("", true);
        }

        /// <summary>
        /// Path.Combine joins with a backslash on Windows, giving the registry path
        /// "...\{name}\{subKey}"; the flag is stored as the default value of that key.
        /// </summary>
        private static bool SetFallbackActionReg(string regPath, string subKey, bool val)
        {
            regPath = System.IO.Path.Combine(regPath, subKey);
            return RegistryHelper.LocalMachineCreate(regPath, true, true, false).Set("", val);
        }

        private static bool DoStopFallbackAction(string regPath)
        {
            return SetFallbackActionReg(regPath, StopSubKey, true);
        }

        /// <summary>
        /// Start is recorded as Stop=false rather than by deleting the key, so a false value and a
        /// missing key are distinct states.
        /// </summary>
        private static bool DoStartFallbackAction(string regPath)
        {
            return SetFallbackActionReg(regPath, StopSubKey, false);
        }

        /// <summary>
        /// Payload is "manifestBase64:signatureBase64"; Base64 contains no colon, so the first
        /// colon splits the two fields. The signature value is written only after the manifest
        /// value succeeds, and false is returned if either write fails.
        /// </summary>
        private static bool DoUpdateManifestFallbackAction(string payload, string regPath)
        {
            HpLogger.Log.TraceIn();

            var tokens = payload.Split(new char[]{':'}, 2);
            string manifestBase64 = tokens[0];
            string sigBase64 = tokens[1];

            regPath = System.IO.Path.Combine(regPath, SrraController.ManifestSubKey);
            var reg = RegistryHelper.LocalMachineCreate(regPath, true, true, false);

            bool success = SetCompressedInstallString(reg, 
                SrraController.ManifestSubVal, manifestBase64);

            if(success)
            {
                success = SetCompressedInstallString(reg,
                SrraController.ManifestSignatureSubVal, sigBase64,
                true);
                if (!success) HpLogger.Log.Verbose($"Could not set signature reg val");
            }
            else HpLogger.Log.Verbose($"Could not set manifest reg val");

            HpLogger.Log.TraceOut();

            return success;
        }

        /// <summary>
        /// Payload is "manifest:signature:MonitorState"; it reuses the manifest fallback, then
        /// writes the fallback for the requested state. An unknown state name makes Enum.Parse
        /// throw, which ends as UnknownError instead of SuccessError.
        /// </summary>
        private bool DoInstallFallbackAction(string payload, string regPath)
        {
            HpLogger.Log.TraceIn();

            var tokens = payload.Split(new char[]{':'}, 3);
            string manifestBase64 = tokens[0];
            string sigBase64 = tokens[1];

            bool success = DoUpdateManifestFallbackAction(manifestBase64 + ":" + sigBase64, regPath);

            if(success)
            {
                var monState = (MonitorState)Enum.Parse(typeof(MonitorState), tokens[2]);
            
                if(success)
                {
                    switch(monState)
                    {
                        case MonitorState.Stop: success = DoStopFallbackAction(regPath); break;
                        case MonitorState.Start: success = DoStartFallbackAction(regPath); break;
                        case MonitorState.Pause: success = DoPauseFallbackAction(regPath); break;
                        default: break;
                    }
                
                    if(!success) HpLogger.Log.Verbose($"Could not set {monState} fallback action");
                }
            }

            HpLogger.Log.TraceOut();
            return success;
        }
        
        /// <summary>
        /// With reverseBytes the decoded bytes are reversed and encoded again. The Base64 text's
        /// UTF-16 code units are then copied raw, two bytes per character, so a 4-character string
        /// gives 8 bytes. These are compressed by ZipHelper and stored as a Base64 string value.
        /// </summary>
        private static bool SetCompressedInstallString(IRegistryWriter regHelper, 
            string subValName, string installStrBase64, bool reverseBytes = false)
        {
            if(reverseBytes)
            {
                byte[] decodedBytes = Convert.FromBase64String(installStrBase64);
                Array.Reverse(decodedBytes);
                installStrBase64 = Convert.ToBase64String(decodedBytes);
            }

            byte[] bytes = new byte[installStrBase64.Length * sizeof(char)];
            Buffer.BlockCopy(installStrBase64.ToCharArray(), 0, bytes, 0, bytes.Length);
            string bytesStr = Convert.ToBase64String(ZipHelper.Compress(bytes));
            return regHelper.Set(subValName, bytesStr);
        }


        /// <summary>
        /// The outer firewall catches only file-read errors; errors from the byte overload are
        /// handled by that call's own firewall, so the handler fires once, and its result is
        /// returned when reading succeeds.
        /// </summary>
        public Result Install(string manifestFilePath,
            string manifestSigPath, MonitorState monitorState)
        {
            Result inner = Result.Success;
            Result outer = MethodFirewall(() =>
                {
                    HpLogger.Log.TraceIn(
                        $"manifestFilePath={manifestFilePath}," +
                        $"manifestSigPath={manifestSigPath}," +
                        $"monitorState={monitorState}");

                    byte[] manifest = File.ReadAllBytes(manifestFilePath);
                    byte[] signature = File.ReadAllBytes(manifestSigPath);

                    inner = Install(manifest, signature, monitorState);

                    HpLogger.Log.TraceOut();
                },
                MethodBase.GetCurrentMethod());
            return outer != Result.Success ? outer : inner;
        }

        public Result Install(byte[] manifest, byte[] signature, MonitorState monitorState)
        {
            return MethodFirewall(() =>
                {
                    HpLogger.Log.TraceIn($"manifest.Length={manifest.Length}, " + 
                        $"signature.Length={signature.Length}," +
                        $"monitorState={monitorState}");
                    
                    // Empty input is rejected before anything is sent, and no registry fallback is
                    // written, because the throw happens before SendMessage.
                    if(manifest.Length == 0 || signature.Length == 0)
                    {
                        throw new SrraException(Result.SureRunErrorResponse, 
                            "No manifest or signature data provided.");
                    }
                    
                    var manifestBase64 = Convert.ToBase64String(manifest);
                    var signatureBase64 = Convert.ToBase64String(signature);

                    // The monitor state is sent by enum name, for example "...:...:Pause", which
                    // DoInstallFallbackAction parses back if delivery fails.
                    SendMessage(CommandsKind.Install, 
                        $"{manifestBase64}:{signatureBase64}:{monitorState}");
                    
                    HpLogger.Log.TraceOut();
                },
                MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Same outer/inner result pattern as the file-path Install overload.
        /// </summary>
        public Result UpdateManifest(string manifestFilePath,
            string manifestSigPath)
        {
            Result inner = Result.Success;
            Result outer = MethodFirewall(() =>
                {
                    HpLogger.Log.TraceIn(
                        $"manifestFilePath={manifestFilePath}," +
                        $"manifestSigPath={manifestSigPath}");

                    byte[] manifest = File.ReadAllBytes(manifestFilePath);
                    byte[] signature = File.ReadAllBytes(manifestSigPath);

                    inner = UpdateManifest(manifest, signature);

                    HpLogger.Log.TraceOut();
                },
                MethodBase.GetCurrentMethod());
            return outer != Result.Success ? outer : inner;
        }

        public Result UpdateManifest(byte[] manifest, byte[] signature)
        {
            return MethodFirewall(() =>
                {
                    HpLogger.Log.TraceIn(
                        $"manifest.Length={manifest.Length}," +
                        $"signature.Lengt={signature.Length}");
                    
                    if(manifest.Length == 0 || signature.Length == 0)
                    {
                        throw new SrraException(Result.SureRunErrorResponse, 
                            "No manifest or signature data provided.");
                    }
                    
                    var manifestBase64 = Convert.ToBase64String(manifest);
                    var signatureBase64 = Convert.ToBase64String(signature);

                    SendMessage(CommandsKind.UpdateManifest, 
                        $"{manifestBase64}:{signatureBase64}");
                    
                    HpLogger.Log.TraceOut();
                },
                MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// ClearRegistry runs only after an Ack; a SuccessError from the stop fallback skips it, so
        /// the Stop=true key remains for the service to act on.
        /// </summary>
        public Result Uninstall()
        {
            return MethodFirewall(()=>
                {
                    HpLogger.Log.TraceIn();

                    SendMessage(CommandsKind.Uninstall, "");
                    ClearRegistry();

                    HpLogger.Log.TraceOut();
                }, 
                MethodBase.GetCurrentMethod());            
        }


        /// <summary>
        /// permissions is always overwritten: with the parsed reply on success, or with both flags
        /// false on any failure.
        /// </summary>
        public Result GetPermissions(ref Permissions permissions)
        {
            Permissions localPerms = new Permissions();
            Result error = MethodFirewall(()=>
                {
                    HpLogger.Log.TraceIn();

                    SendMessage(CommandsKind.GetPermissions, "");
                    // Reads the payload left by ParseResponse in the same SendMessage call; a
                    // reply that is not two booleans makes this throw and gives UnknownError.
                    localPerms = LastPayloadToPermissions();
                    
                    HpLogger.Log.TraceOut();
                }, 
                MethodBase.GetCurrentMethod());           

            permissions = localPerms;
            
            return error;
        }

        public Result PauseMonitoring()
        {
            return MethodFirewall(() => { SendMessage(CommandsKind.PauseMonitoring, ""); },
                MethodBase.GetCurrentMethod());
        }

        public Result ResumeMonitoring()
        {
            return MethodFirewall(() => { SendMessage(CommandsKind.ResumeMonitoring, ""); },
                MethodBase.GetCurrentMethod());
        }

        public Result StopMonitoring()
        {
            return MethodFirewall(() => { SendMessage(CommandsKind.StopMonitoring, ""); },
                MethodBase.GetCurrentMethod());
        }

        public Result StartMonitoring()
        {
            return MethodFirewall(() => { SendMessage(CommandsKind.StartMonitoring, ""); },
                MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Reply payload is "available:total" as unsigned decimals, for example "1024:4096"; on any
        /// failure both fields are zero.
        /// </summary>
        public Result GetAppStorageInfo(ref AppStorageInfo appStorageInfo)
        {
            AppStorageInfo localAppStorageInfo = new AppStorageInfo();
            Result error = MethodFirewall(()=>
                {
                    HpLogger.Log.TraceIn();

                    SendMessage(CommandsKind.GetAppStorageInfo, "");
                    
                    var fields = _lastPayloadReceived.Split(':');                            

                    localAppStorageInfo.AvailableBytes = uint.Parse(fields[0]);
                    localAppStorageInfo.TotalBytes = uint.Parse(fields[1]);
                    
                    HpLogger.Log.TraceOut();
                }, 
                MethodBase.GetCurrentMethod());

            appStorageInfo = localAppStorageInfo;
            
            return error;
        }

        /// <summary>
        /// Bytes are sent as comma-space separated decimals, for example {1, 2, 3} becomes "1, 2,
        /// 3". SaveData has no registry fallback, so a delivery failure returns the original error.
        /// </summary>
        public Result SaveData(byte[] buffer)
        {
            return MethodFirewall(()=>
                {
                    HpLogger.Log.TraceIn();

                    SendMessage(CommandsKind.SaveData, String.Join(", ", buffer) ?? "");

                    HpLogger.Log.TraceOut();
                }, 
                MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Expects the same decimal list that SaveData sends; Byte.Parse accepts the leading space
        /// after each comma. An empty payload splits into one empty field, which fails to parse, so
        /// buffer is null and UnknownError is returned.
        /// </summary>
        public Result GetData(ref byte[] buffer)
        {
            byte[] localBuffer = null;
            Result error = MethodFirewall(()=>
                {
                    HpLogger.Log.TraceIn();

                    SendMessage(CommandsKind.GetData, "");

                    var fields = _lastPayloadReceived.Split(',');
                    localBuffer = fields
                        .Select(s => Byte.Parse(s))
                        .ToArray();
                    
                    HpLogger.Log.TraceOut();
                }, 
                MethodBase.GetCurrentMethod());

            buffer = localBuffer;
            return error;
        }
    }
}
