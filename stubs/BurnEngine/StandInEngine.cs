// Stand-in for Burn, the WiX 3 bundle engine: variables, detect, plan, apply and quit on an engine thread of its own.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnEngine
{
    /// <summary>
    /// Answers the engine calls of the bootstrapper application the way Burn does: each request is
    /// queued to the engine thread, which reports back through the application's callbacks. Quit
    /// ends the engine thread once the queued requests are done.
    /// </summary>
    public class StandInEngine : IBootstrapperEngine
    {
        private const int E_NOTFOUND = unchecked((int)0x80070490);
        private const int E_MOREDATA = unchecked((int)0x800700EA);

        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;
        private readonly object _logLock = new object();
        private IBootstrapperApplication _application;
        private LaunchAction _plannedAction;
        private volatile bool _quitting;

        public StandInEngine()
        {
            _thread = new Thread(() => { while (!(_quitting && _queue.Count == 0)) _queue.Take()(); }) { IsBackground = true };
        }

        /// <summary>
        /// Bundle variables. "WixBundleLog", when set, names the file the engine log goes to.
        /// </summary>
        public ConcurrentDictionary<string, string> Variables { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Package states as detected; a successful apply makes them Present, or Absent after an uninstall.
        /// </summary>
        public Dictionary<string, PackageState> Packages { get; } = new Dictionary<string, PackageState>();

        /// <summary>
        /// Paths given by SetLocalSource, by "packageOrContainerId/payloadId".
        /// </summary>
        public ConcurrentDictionary<string, string> LocalSources { get; } = new ConcurrentDictionary<string, string>();

        public int PlanStatus { get; set; }

        public int ApplyStatus { get; set; }

        public ApplyRestart ApplyRestart { get; set; }

        public int ExitCode { get; private set; }

        /// <summary>
        /// Creates the application as Burn's managed host does: BootstrapperApplicationFactory reads
        /// BootstrapperCore.config beside the assembly and creates the class its assembly names.
        /// </summary>
        public BootstrapperApplication Start(LaunchAction action, RelationType relation, string commandLine)
        {
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", Path.Combine(AppContext.BaseDirectory, "BootstrapperCore.config"));

            // Burn fills this structure natively; here its fields are set by name.
            object command = default(Command);
            SetField(command, "action", action);
            SetField(command, "relation", relation);
            SetField(command, "wzCommandLine", commandLine);
            var filled = (Command)command;

            _application = new BootstrapperApplicationFactory().Create(this, ref filled);
            _thread.Start();
            return (BootstrapperApplication)_application;
        }

        /// <summary>
        /// Waits until Quit has ended the engine thread and returns the exit code given to Quit.
        /// </summary>
        public int WaitForExit()
        {
            _thread.Join();
            return ExitCode;
        }

        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            if (!Variables.TryGetValue(wzVariable, out var value))
            {
                return E_NOTFOUND;
            }

            if (wzValue == IntPtr.Zero || pcchValue <= value.Length)
            {
                pcchValue = value.Length + 1;
                return E_MOREDATA;
            }

            Marshal.Copy((value + "\0").ToCharArray(), 0, wzValue, value.Length + 1);
            pcchValue = value.Length;
            return 0;
        }

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            Variables[wzVariable] = Marshal.PtrToStringUni(wzValue);
        }

        public void Log(LogLevel level, string wzMessage)
        {
            if (Variables.TryGetValue("WixBundleLog", out var logFile))
            {
                lock (_logLock)
                {
                    File.AppendAllText(logFile, $"[{level}] {wzMessage}{Environment.NewLine}");
                }
            }
        }

        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath)
        {
            LocalSources[$"{wzPackageOrContainerId}/{wzPayloadId}"] = wzPath;
        }

        public void Detect(IntPtr hwndParent)
        {
            Post(() =>
            {
                foreach (var package in Packages.ToList())
                {
                    _application.OnDetectPackageComplete(package.Key, 0, package.Value);
                }
            });
        }

        public void Plan(LaunchAction action)
        {
            Post(() =>
            {
                _plannedAction = action;
                _application.OnPlanComplete(PlanStatus);
            });
        }

        public void Apply(IntPtr hwndParent)
        {
            Post(() =>
            {
                foreach (var packageId in Packages.Keys.ToList())
                {
                    _application.OnExecutePackageBegin(packageId, true);
                    if (ApplyStatus >= 0)
                    {
                        Packages[packageId] = _plannedAction == LaunchAction.Uninstall ? PackageState.Absent : PackageState.Present;
                    }
                }

                _application.OnApplyComplete(ApplyStatus, ApplyRestart);
            });
        }

        /// <summary>
        /// Like Burn's quit message, this takes effect once the requests already queued, and those
        /// they queue in turn, are done.
        /// </summary>
        public void Quit(int dwExitCode)
        {
            ExitCode = dwExitCode;
            _quitting = true;
            Post(() => { });
        }

        private void Post(Action request) => _queue.Add(request);

        private static void SetField(object boxed, string name, object value)
        {
            typeof(Command).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(boxed, value);
        }

        // Engine calls the application never makes.
        public void GetPackageCount(out int pcPackages) => throw new NotSupportedException();
        public int GetVariableNumeric(string wzVariable, out long pllValue) => throw new NotSupportedException();
        public int GetVariableVersion(string wzVariable, out long pqwValue) => throw new NotSupportedException();
        public int FormatString(string wzIn, System.Text.StringBuilder wzOut, ref int pcchOut) => throw new NotSupportedException();
        public int EscapeString(string wzIn, System.Text.StringBuilder wzOut, ref int pcchOut) => throw new NotSupportedException();
        public void EvaluateCondition(string wzCondition, out bool pf) => throw new NotSupportedException();
        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult) => throw new NotSupportedException();
        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult) => throw new NotSupportedException();
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash) => throw new NotSupportedException();
        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword) => throw new NotSupportedException();
        public void SetVariableNumeric(string wzVariable, long llValue) => throw new NotSupportedException();
        public void SetVariableVersion(string wzVariable, long qwValue) => throw new NotSupportedException();
        public void CloseSplashScreen() => throw new NotSupportedException();
        public int Elevate(IntPtr hwndParent) => throw new NotSupportedException();
        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout) => throw new NotSupportedException();
    }
}
