// Burn stand-in: a small console host that plays the WiX Burn engine's part for the bootstrapper
// application (BA) on a machine without Burn. It loads the BA, keeps Burn's variables, and serves
// Detect, Plan, Apply and Quit from its own engine thread, calling back into the BA as Burn does.
// Packages are not run: their formatted commands are logged instead.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnStandIn
{
    public static class Program
    {
        private const string DomainName = "BootstrapperApplication";

        /// <summary>
        /// Runs the host again in an AppDomain whose base is the BA's folder and whose configuration
        /// is that folder's BootstrapperCore.config, as Burn's managed host does. BootstrapperCore
        /// is loaded there only, from the BA's folder.
        /// </summary>
        public static int Main(string[] args)
        {
            string baFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ba");
            if (AppDomain.CurrentDomain.FriendlyName == DomainName)
            {
                return RunHost(args, AppDomain.CurrentDomain.BaseDirectory);
            }
            var setup = new AppDomainSetup { ApplicationBase = baFolder, ConfigurationFile = Path.Combine(baFolder, "BootstrapperCore.config") };
            return AppDomain.CreateDomain(DomainName, null, setup).ExecuteAssembly(typeof(Program).Assembly.Location, args);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int RunHost(string[] args, string baFolder)
        {
            return new BurnHost().Run(args, baFolder);
        }
    }

    /// <summary>
    /// The engine side of Burn: IBootstrapperEngine for the BA, and the engine thread that serves
    /// its requests.
    /// </summary>
    public class BurnHost : MarshalByRefObject, IBootstrapperEngine
    {
        private const int E_NOTFOUND = unchecked((int)0x80070490);
        private const int E_MOREDATA = unchecked((int)0x800700EA);
        private const int E_INSTALLFAILURE = unchecked((int)0x80070643);
        private const int E_CANCELLED = unchecked((int)0x800704C7);

        private class PackageInfo
        {
            public string Id;
            public int Payloads;
            public PackageState State;
            public RequestState Requested;
        }

        private readonly Dictionary<string, object> m_variables = new Dictionary<string, object>();
        private readonly BlockingCollection<Action> m_requests = new BlockingCollection<Action>();
        private readonly List<PackageInfo> m_packages = new List<PackageInfo>();
        private readonly List<Tuple<string, Version>> m_relatedBundles = new List<Tuple<string, Version>>();
        private readonly List<string> m_relatedPlannedAbsent = new List<string>();
        private readonly HashSet<string> m_failing = new HashSet<string>();
        private readonly HashSet<string> m_restarting = new HashSet<string>();
        private bool m_failElevation;
        private string m_logFile;
        private IBootstrapperApplication m_ba;
        private Dispatcher m_baDispatcher;
        private int m_exitCode = -1;

        public int Run(string[] args, string baFolder)
        {
            LaunchAction action = LaunchAction.Install;
            Display display = Display.Full;
            string bundleFolder = baFolder;
            var baArgs = new List<string>();
            var commandLineVariables = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i].ToLowerInvariant())
                {
                    case "/quiet": display = Display.None; break;
                    case "/passive": display = Display.Passive; break;
                    case "/help": action = LaunchAction.Help; break;
                    case "/repair": action = LaunchAction.Repair; break;
                    case "/uninstall": action = LaunchAction.Uninstall; break;
                    case "/log": m_logFile = Path.GetFullPath(args[++i]); break;
                    case "/bundle": bundleFolder = Path.GetFullPath(args[++i]); break;
                    case "/related":
                        string[] related = args[++i].Split(':');
                        m_relatedBundles.Add(Tuple.Create(related[0], new Version(related[1])));
                        break;
                    case "/fail": m_failing.Add(args[++i]); break;
                    case "/restart": m_restarting.Add(args[++i]); break;
                    case "/failelevation": m_failElevation = true; break;
                    default:
                        Match variable = Regex.Match(args[i], @"^([A-Za-z_][A-Za-z0-9_]*)=(.*)$");
                        if (variable.Success) commandLineVariables[variable.Groups[1].Value] = variable.Groups[2].Value;
                        else baArgs.Add(args[i]);
                        break;
                }
            }

            XElement data = XDocument.Load(Path.Combine(baFolder, "BootstrapperApplicationData.xml")).Root;
            XElement bundle = data.Elements().First(e => e.Name.LocalName == "WixBundleProperties");
            foreach (XElement package in data.Elements().Where(e => e.Name.LocalName == "WixPackageProperties"))
            {
                string id = (string)package.Attribute("Package");
                m_packages.Add(new PackageInfo { Id = id, Payloads = data.Elements().Count(e => e.Name.LocalName == "WixPayloadProperties" && (string)e.Attribute("Package") == id) });
                string logVariable = (string)package.Attribute("LogPathVariable");
                if (logVariable != null) m_variables[logVariable] = (m_logFile ?? Path.Combine(Path.GetTempPath(), "bundle.log")) + "_" + id + ".log";
            }
            m_variables["WixBundleOriginalSource"] = Path.Combine(bundleFolder, "Setup.exe");
            m_variables["WixBundleOriginalSourceFolder"] = bundleFolder + Path.DirectorySeparatorChar;
            m_variables["WixBundleName"] = (string)bundle.Attribute("DisplayName");
            m_variables["WixBundleProviderKey"] = (string)bundle.Attribute("Id");
            m_variables["WixBundleVersion"] = new Version(1, 0, 0, 0);
            // Starts at 0 unless the command line sets it, whereas Burn sets it from whether the
            // bundle is registered on the machine.
            m_variables["WixBundleInstalled"] = 0L;
            m_variables["CommonAppDataFolder"] = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            m_variables["ProcessorArchitecture"] = Environment.Is64BitOperatingSystem ? 9L : 0L;
            m_variables["WixBundleLog"] = m_logFile ?? "";
            foreach (var variable in commandLineVariables) m_variables[variable.Key] = variable.Value;

            object command = new Command();
            SetField(command, "action", action);
            SetField(command, "display", display);
            SetField(command, "restart", Restart.Prompt);
            SetField(command, "relation", RelationType.None);
            SetField(command, "wzCommandLine", string.Join(" ", baArgs.Select(arg => arg.Contains(" ") ? "\"" + arg + "\"" : arg)));
            Command baCommand = (Command)command;
            m_ba = new BootstrapperApplicationFactory().Create(this, ref baCommand);
            m_ba.OnStartup();

            // The engine thread: serves the BA's requests until it quits.
            foreach (Action request in m_requests.GetConsumingEnumerable())
            {
                request();
                if (m_exitCode != -1) break;
            }
            m_ba.OnShutdown();
            // A Linux exit status keeps only the low 8 bits, so the whole code is logged too.
            Log(LogLevel.Standard, "Exit code: " + m_exitCode);
            return m_exitCode;
        }

        private static void SetField(object command, string name, object value)
        {
            typeof(Command).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(command, value);
        }

        /// <summary>
        /// Calls back into the BA, then wakes its dispatcher, which under Mono notices a shutdown
        /// asked from this thread only when something more is posted to it.
        /// </summary>
        private T Call<T>(Func<T> callback)
        {
            T result = callback();
            try
            {
                m_baDispatcher?.BeginInvoke(DispatcherPriority.Normal, new Action(() => { }));
            }
            catch (NullReferenceException)
            {
                // Mono's dispatcher refuses posts once its shutdown has finished.
            }
            return result;
        }

        private void Call(Action callback)
        {
            Call(() => { callback(); return 0; });
        }

        private void DoDetect()
        {
            Call(() => m_ba.OnDetectBegin(GetNumeric("WixBundleInstalled") == 1, m_packages.Count));
            Version bundleVersion = GetVersion("WixBundleVersion");
            // Related bundles come only from /related arguments, whereas Burn finds them among the
            // bundles registered on the machine.
            foreach (var related in m_relatedBundles)
            {
                RelatedOperation operation = related.Item2 > bundleVersion ? RelatedOperation.Downgrade : related.Item2 < bundleVersion ? RelatedOperation.MajorUpgrade : RelatedOperation.None;
                Call(() => m_ba.OnDetectRelatedBundle(related.Item1, RelationType.Upgrade, "", true, VersionToLong(related.Item2), operation));
            }
            foreach (PackageInfo package in m_packages)
            {
                Call(() => m_ba.OnDetectPackageBegin(package.Id));
                package.State = GetNumeric(package.Id + "_Installed") == 1 ? PackageState.Present : PackageState.Absent;
                Call(() => m_ba.OnDetectPackageComplete(package.Id, 0, package.State));
            }
            Call(() => m_ba.OnDetectComplete(0));
        }

        private void DoPlan(LaunchAction action)
        {
            Log(LogLevel.Standard, "Planning action " + action);
            Call(() => m_ba.OnPlanBegin(m_packages.Count));
            m_relatedPlannedAbsent.Clear();
            foreach (var related in m_relatedBundles)
            {
                RequestState state = RequestState.None;
                Call(() => m_ba.OnPlanRelatedBundle(related.Item1, ref state));
                if (state == RequestState.Absent) m_relatedPlannedAbsent.Add(related.Item1);
            }
            foreach (PackageInfo package in m_packages)
            {
                // Requested state comes from an Id_Install variable, whereas Burn evaluates each
                // package's install condition.
                RequestState requested = action == LaunchAction.Uninstall ? RequestState.Absent
                    : (!Contains(package.Id + "_Install") || GetNumeric(package.Id + "_Install") == 1) ? (action == LaunchAction.Repair ? RequestState.Repair : RequestState.Present)
                    : RequestState.None;
                Call(() => m_ba.OnPlanPackageBegin(package.Id, ref requested));
                package.Requested = requested;
                Call(() => m_ba.OnPlanPackageComplete(package.Id, 0, package.State, requested, ExecuteAction(package), ActionState.None));
            }
            Call(() => m_ba.OnPlanComplete(0));
        }

        private ActionState ExecuteAction(PackageInfo package)
        {
            bool present = package.State == PackageState.Present;
            switch (package.Requested)
            {
                case RequestState.Present: return present ? ActionState.None : ActionState.Install;
                case RequestState.Repair: return present ? ActionState.Repair : ActionState.Install;
                case RequestState.Absent: return present ? ActionState.Uninstall : ActionState.None;
                default: return ActionState.None;
            }
        }

        private void DoApply()
        {
            Call(() => m_ba.OnApplyBegin());
            int status = 0;
            ApplyRestart restart = ApplyRestart.None;
            if (m_failElevation)
            {
                Call(() => m_ba.OnError(ErrorType.Elevate, null, 1223, "The elevated process could not be started.", 0, 0, new string[0], 0));
                status = E_CANCELLED;
            }
            var planned = m_packages.Where(package => ExecuteAction(package) != ActionState.None).ToList();
            if (status == 0)
            {
                Call(() => m_ba.OnCacheBegin());
                foreach (PackageInfo package in planned)
                {
                    // Cache steps report success without copying or verifying payloads, which Burn
                    // does.
                    Call(() => m_ba.OnCachePackageBegin(package.Id, package.Payloads, 0));
                    Call(() => m_ba.OnCacheVerifyBegin(package.Id, package.Id));
                    Call(() => m_ba.OnCacheVerifyComplete(package.Id, package.Id, 0, 0));
                    Call(() => m_ba.OnCachePackageComplete(package.Id, 0, 0));
                }
                Call(() => m_ba.OnCacheComplete(0));
                Call(() => m_ba.OnExecuteBegin(planned.Count + m_relatedPlannedAbsent.Count));
                foreach (string related in m_relatedPlannedAbsent)
                {
                    // Related bundles planned absent are only logged, whereas Burn runs their
                    // removal.
                    Log(LogLevel.Standard, "Removing related bundle " + related);
                }
                for (int i = 0; i < planned.Count && status == 0; i++)
                {
                    PackageInfo package = planned[i];
                    ActionState execute = ExecuteAction(package);
                    Call(() => m_ba.OnExecutePackageBegin(package.Id, true));
                    string suffix = execute == ActionState.Uninstall ? "_UninstallCommand" : execute == ActionState.Repair ? "_RepairCommand" : "_InstallCommand";
                    Log(LogLevel.Standard, string.Format("Executing package {0}, action {1}: {2}", package.Id, execute, Contains(package.Id + suffix) ? FormatString(GetString(package.Id + suffix)) : ""));
                    int overall = (i + 1) * 100 / planned.Count;
                    // One progress callback at 100 percent per package, whereas Burn reports
                    // progress while a package runs.
                    if (Call(() => m_ba.OnExecuteProgress(package.Id, 100, overall)) == Result.Cancel)
                    {
                        status = E_CANCELLED;
                    }
                    else if (m_failing.Contains(package.Id))
                    {
                        Call(() => m_ba.OnError(ErrorType.ExePackage, package.Id, 1603, "Package " + package.Id + " failed.", 0, 0, new string[0], 0));
                        status = E_INSTALLFAILURE;
                    }
                    ApplyRestart packageRestart = m_restarting.Contains(package.Id) ? ApplyRestart.RestartRequired : ApplyRestart.None;
                    if (packageRestart == ApplyRestart.RestartRequired) restart = packageRestart;
                    Call(() => m_ba.OnExecutePackageComplete(package.Id, status, packageRestart, 0));
                }
                Call(() => m_ba.OnExecuteComplete(status));
            }
            if (Call(() => m_ba.OnApplyComplete(status, restart)) == Result.Restart)
            {
                Log(LogLevel.Standard, "The BA asked for a restart.");
            }
        }

        //---------------------------------------------------------------
        // Variables

        private bool Contains(string name) { return m_variables.ContainsKey(name); }

        private long GetNumeric(string name)
        {
            return GetVariableNumeric(name, out long value) == 0 ? value : 0;
        }

        private string GetString(string name)
        {
            return Convert.ToString(m_variables[name]);
        }

        private Version GetVersion(string name)
        {
            object value = m_variables[name];
            return value as Version ?? new Version(Convert.ToString(value));
        }

        private static long VersionToLong(Version version)
        {
            return ((long)version.Major << 48) | ((long)version.Minor << 32) | ((long)Math.Max(version.Build, 0) << 16) | (long)Math.Max(version.Revision, 0);
        }

        public int GetVariableNumeric(string name, out long value)
        {
            value = 0;
            if (!m_variables.TryGetValue(name, out object variable)) return E_NOTFOUND;
            if (variable is long number)
            {
                value = number;
                return 0;
            }
            return long.TryParse(Convert.ToString(variable), out value) ? 0 : E_NOTFOUND;
        }

        public int GetVariableString(string name, IntPtr buffer, ref int cch)
        {
            if (!m_variables.ContainsKey(name)) return E_NOTFOUND;
            string value = GetString(name);
            if (buffer == IntPtr.Zero || cch <= value.Length)
            {
                cch = value.Length + 1;
                return E_MOREDATA;
            }
            char[] chars = (value + "\0").ToCharArray();
            Marshal.Copy(chars, 0, buffer, chars.Length);
            cch = value.Length;
            return 0;
        }

        public int GetVariableVersion(string name, out long value)
        {
            value = 0;
            if (!m_variables.ContainsKey(name)) return E_NOTFOUND;
            value = VersionToLong(GetVersion(name));
            return 0;
        }

        public void SetVariableNumeric(string name, long value) { SetVariable(name, value, "numeric"); }

        public void SetVariableString(string name, IntPtr value) { SetVariable(name, Marshal.PtrToStringUni(value), "string"); }

        public void SetVariableVersion(string name, long value)
        {
            SetVariable(name, new Version((int)(value >> 48 & 0xFFFF), (int)(value >> 32 & 0xFFFF), (int)(value >> 16 & 0xFFFF), (int)(value & 0xFFFF)), "version");
        }

        private void SetVariable(string name, object value, string type)
        {
            m_variables[name] = value;
            Log(LogLevel.Verbose, string.Format("Setting {0} variable '{1}' to value '{2}'", type, name, value));
        }

        /// <summary>
        /// Replaces each [Name] with the variable's value; an unknown variable becomes empty.
        /// </summary>
        private string FormatString(string text)
        {
            // Only [Name] is replaced, whereas Burn's formatting also handles other forms such as
            // escaped brackets and file references.
            return Regex.Replace(text, @"\[([A-Za-z_][A-Za-z0-9_]*)\]", match => Contains(match.Groups[1].Value) ? GetString(match.Groups[1].Value) : "");
        }

        public int FormatString(string wzIn, StringBuilder wzOut, ref int cch)
        {
            string formatted = FormatString(wzIn);
            if (cch <= formatted.Length)
            {
                cch = formatted.Length + 1;
                return E_MOREDATA;
            }
            wzOut.Clear().Append(formatted);
            cch = formatted.Length;
            return 0;
        }

        /// <summary>
        /// Throws, whereas Burn escapes the brackets in the string.
        /// </summary>
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int cch) { throw new NotSupportedException("The BA escapes no strings."); }

        //---------------------------------------------------------------
        // Requests and the rest of IBootstrapperEngine

        public void GetPackageCount(out int count) { count = m_packages.Count; }

        public void Log(LogLevel level, string message)
        {
            string line = string.Format("[{0:HH:mm:ss.fff}] {1}: {2}", DateTime.Now, level, message);
            lock (m_variables)
            {
                if (m_logFile == null) Console.WriteLine(line);
                else File.AppendAllText(m_logFile, line + Environment.NewLine);
            }
        }

        public void Detect(IntPtr hwndParent)
        {
            // The thread that asks for Detect runs the BA's dispatcher.
            m_baDispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            m_requests.Add(DoDetect);
        }

        public void Plan(LaunchAction action) { m_requests.Add(() => DoPlan(action)); }

        public void Apply(IntPtr hwndParent) { m_requests.Add(DoApply); }

        public void Quit(int exitCode) { m_requests.Add(() => m_exitCode = exitCode); }

        /// <summary>
        /// Returns 0 without starting any elevated process, which Burn does.
        /// </summary>
        public int Elevate(IntPtr hwndParent) { return 0; }

        /// <summary>
        /// Throws, whereas Burn evaluates the condition against its variables.
        /// </summary>
        public void EvaluateCondition(string condition, out bool value) { throw new NotSupportedException("The BA evaluates no conditions."); }

        public void SendEmbeddedError(int errorCode, string message, int uiHint, out int result) { result = 0; }

        public void SendEmbeddedProgress(int progressPercentage, int overallPercentage, out int result) { result = 0; }

        /// <summary>
        /// The update, sources, splash screen and approved-exe calls do nothing here; Burn records
        /// the update and sources, closes the splash screen and launches the approved executable.
        /// </summary>
        public void SetUpdate(string localSource, string downloadSource, long size, UpdateHashType hashType, byte[] hash, int hashSize) { }

        public void SetLocalSource(string packageOrContainerId, string payloadId, string path) { }

        public void SetDownloadSource(string packageOrContainerId, string payloadId, string url, string user, string password) { }

        public void CloseSplashScreen() { }

        public void LaunchApprovedExe(IntPtr hwndParent, string approvedExeForElevationId, string arguments, int waitForInputIdleTimeout) { }
    }
}
