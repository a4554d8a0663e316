/*
 * Drives the installer's view models without a real Burn engine. FakeEngine stands in for the
 * engine: it keeps variables as text and records each requested plan. Window() seeds those
 * variables, builds the bootstrapper application, sets its Command and Engine through reflection,
 * and wraps it in the bundle model and the window view model, with the message box and close
 * replaced by recorders. Each test then changes model state or runs a command and checks the view
 * shown, the plans, the notifications or the return code. Dispose removes the per-test bundle
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using BootstrapperUX;
using BootstrapperUX.Models;
using BootstrapperUX.ViewModels;
using BootstrapperUX.Views;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Burn's side for a model made in this process: variables as text, and the plans asked for.
    /// </summary>
    public class FakeEngine : IBootstrapperEngine
    {
        /// <summary>
        /// Every variable type is stored as text; the numeric and version setters write the decimal
        /// number.
        /// </summary>
        public readonly Dictionary<string, string> Variables = new Dictionary<string, string>();
        /// <summary>
        /// Plan appends in call order, so tests compare the joined sequence.
        /// </summary>
        public readonly List<LaunchAction> Plans = new List<LaunchAction>();
        private const int E_NOTFOUND = unchecked((int)0x80070490);

        public int GetVariableNumeric(string name, out long value)
        {
            // The out value is set before the lookup because it must be assigned on every path; a
            // failed lookup or parse leaves it 0.
            value = 0;
            return Variables.TryGetValue(name, out string text) && long.TryParse(text, out value) ? 0 : E_NOTFOUND;
        }

        public int GetVariableString(string name, IntPtr buffer, ref int cch)
        {
            if (!Variables.TryGetValue(name, out string text)) return E_NOTFOUND;
            // The count includes the terminator, so "{B}" needs 4. With a null buffer or a cch of
            // 3 or less, cch is set to 4 and a different error code comes back, which lets the
            // caller retry with a larger buffer.
            if (buffer == IntPtr.Zero || cch <= text.Length) { cch = text.Length + 1; return unchecked((int)0x800700EA); }
            // Copies the characters and a trailing NUL as UTF-16 into the caller's buffer.
            Marshal.Copy((text + "\0").ToCharArray(), 0, buffer, text.Length + 1);
            return 0;
        }

        public int GetVariableVersion(string name, out long value)
        {
            // A missing name throws KeyNotFoundException instead of returning an error code.
            Version version = new Version(Variables[name]);
            value = ((long)version.Major << 48) | ((long)version.Minor << 32) | ((long)version.Build << 16) | (long)version.Revision;
            return 0;
        }

        public void SetVariableNumeric(string name, long value) { Variables[name] = value.ToString(); }
        /// <summary>
        /// Reads a NUL-terminated UTF-16 string from the pointer.
        /// </summary>
        public void SetVariableString(string name, IntPtr value) { Variables[name] = Marshal.PtrToStringUni(value); }
        public void SetVariableVersion(string name, long value) { Variables[name] = value.ToString(); }
        public void Plan(LaunchAction action) { Plans.Add(action); }
        public void GetPackageCount(out int count) { count = 0; }
        /// <summary>
        /// These three throw, so any code path that reaches them fails the test visibly.
        /// </summary>
        public int FormatString(string wzIn, StringBuilder wzOut, ref int cch) { throw new NotSupportedException(); }
        public int EscapeString(string wzIn, StringBuilder wzOut, ref int cch) { throw new NotSupportedException(); }
        public void EvaluateCondition(string condition, out bool value) { throw new NotSupportedException(); }
        /// <summary>
        /// The remaining engine calls do nothing and report success where they return a value.
        /// </summary>
        public void Log(LogLevel level, string message) { }
        public void SendEmbeddedError(int errorCode, string message, int uiHint, out int result) { result = 0; }
        public void SendEmbeddedProgress(int progressPercentage, int overallPercentage, out int result) { result = 0; }
        public void SetUpdate(string localSource, string downloadSource, long size, UpdateHashType hashType, byte[] hash, int hashSize) { }
        public void SetLocalSource(string packageOrContainerId, string payloadId, string path) { }
        public void SetDownloadSource(string packageOrContainerId, string payloadId, string url, string user, string password) { }
        public void CloseSplashScreen() { }
        public void Detect(IntPtr hwndParent) { }
        public int Elevate(IntPtr hwndParent) { return 0; }
        public void Apply(IntPtr hwndParent) { }
        public void Quit(int exitCode) { }
        public void LaunchApprovedExe(IntPtr hwndParent, string approvedExeForElevationId, string arguments, int waitForInputIdleTimeout) { }
    }

    public class UserInterfaceTests : IDisposable
    {
        /// <summary>
        /// This folder serves as both the original source folder and the common app data folder.
        /// </summary>
        private readonly TempDir m_bundle = new TempDir();
        private readonly FakeEngine m_engine = new FakeEngine();
        private readonly List<string> m_notifications = new List<string>();
        /// <summary>
        /// The answer every notification returns; tests change it before they trigger a prompt.
        /// </summary>
        private NotificationResults m_answer = NotificationResults.Yes;
        /// <summary>
        /// Set only by the view model's Close callback.
        /// </summary>
        private bool m_closed;

        /// <summary>
        /// The model as WelvoTra makes it for the full UI, with the window's view model whose
        /// message box and close are recorded here.
        /// </summary>
        private InstallerUIWindowViewModel Window(bool installed = false, Display display = Display.Full)
        {
            // setup.xml is written before the bootstrapper is built, into the folder that the
            // variables below point at.
            m_bundle.File("setup.xml", BurnRun.SetupXml);
            foreach (var variable in new Dictionary<string, string> { { "WixBundleVersion", "1.0.0.0" }, { "WixBundleInstalled", installed ? "1" : "0" },
                { "ProcessorArchitecture", "9" }, { "WixBundleOriginalSourceFolder", m_bundle.Path }, { "CommonAppDataFolder", m_bundle.Path }, { "WixBundleProviderKey", "{B}" } })
            {
                // The indexer overwrites, so a second Window() call in one test reuses the engine
                // with updated values.
                m_engine.Variables[variable.Key] = variable.Value;
            }
            var bootstrapper = new WelvoTra();
            // The value is boxed once, so the private field set through reflection and the Command
            // property set on the next line refer to the same instance; setting a field on an
            // unboxed struct through SetValue would change only a copy.
            object command = new Command();
            typeof(Command).GetField("display", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(command, display);
            typeof(BootstrapperApplication).GetProperty("Command").SetValue(bootstrapper, command);
            // Engine has a non-public constructor that takes the IBootstrapperEngine, so it is
            // created through Activator with the NonPublic flag.
            typeof(BootstrapperApplication).GetProperty("Engine").SetValue(bootstrapper, Activator.CreateInstance(typeof(Engine), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { m_engine }, null));
            return new InstallerUIWindowViewModel(new PRIVEDEXInstallBundle(bootstrapper))
            {
                ShowNotification = (text, buttons, image) => { m_notifications.Add(text); return m_answer; },
                Close = () => m_closed = true,
            };
        }

        public void Dispose() { m_bundle.Dispose(); }

        [Fact]
        public void TheWindowShowsTheViewForTheState()
        {
            var window = Window();
            // Finalize maps to null: no view is shown in that state.
            var states = new Dictionary<InstallBundleState, string> { { InstallBundleState.Idle, "InstallView" }, { InstallBundleState.Planning, "ProgressView" },
                { InstallBundleState.Applying, "ProgressView" }, { InstallBundleState.Canceling, "ProgressView" }, { InstallBundleState.Finalize, null } };
            foreach (var state in states)
            {
                window.Model.State = state.Key;
                Assert.Equal(state.Value, window.CurrentView);
            }
            // The same Idle state shows ModifyView once WixBundleInstalled is "1".
            var installed = Window(installed: true);
            installed.Model.State = InstallBundleState.Idle;
            Assert.Equal("ModifyView", installed.CurrentView);
        }

        [Fact]
        public void InstallPlansOnceTheEulaIsAccepted()
        {
            var install = new InstallViewModel(Window());
            Assert.False(install.InstallCommand.CanExecute(null));
            bool changed = false;
            // CanExecuteChanged must fire when EulaAccepted changes so that bound buttons query
            // CanExecute again.
            install.InstallCommand.CanExecuteChanged += (sender, e) => changed = true;
            install.EulaAccepted = true;
            Assert.True(changed && install.InstallCommand.CanExecute(null));
            install.InstallCommand.Execute(null);
            // Exactly one Install plan is requested.
            Assert.Equal("Install", string.Join(",", m_engine.Plans));
            install.CancelCommand.Execute(null);
            // Cancel from the install view closes the window through the recorded Close.
            Assert.True(m_closed);
        }

        [Fact]
        public void RepairAndUninstallSetTheActionAndPlan()
        {
            var modify = new ModifyViewModel(Window(installed: true));
            modify.RepairCommand.Execute(null);
            // Repair records its action on the model before planning.
            Assert.Equal(LaunchAction.Repair, modify.InstallerUIWindowViewModel.Model.InstallAction);
            modify.UninstallCommand.Execute(null);
            // Both commands plan, in the order they ran.
            Assert.Equal("Repair,Uninstall", string.Join(",", m_engine.Plans));
        }

        [Fact]
        public void CancelDuringProgressAsksFirst()
        {
            var progress = new ProgressViewModel(Window());
            var changes = new List<string>();
            progress.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            progress.InstallerUIWindowViewModel.Model.CurrentProgress = 40;
            // Setting the model's progress raises exactly one PropertyChanged, for Progress, on
            // the progress view model.
            Assert.Equal(new[] { "Progress" }, changes);
            Assert.Equal(40, progress.Progress);

            m_answer = NotificationResults.No;
            // A No answer leaves the run going.
            progress.CancelCommand.Execute(null);
            Assert.NotEqual(InstallBundleResult.Cancelled, progress.InstallerUIWindowViewModel.Model.Result);
            m_answer = NotificationResults.Yes;
            progress.CancelCommand.Execute(null);
            Assert.Equal(InstallBundleResult.Cancelled, progress.InstallerUIWindowViewModel.Model.Result);
            // The confirmation is the first notification, shown before the answer is acted on.
            Assert.Equal("Are you sure you want to cancel?", m_notifications[0]);
        }

        [Theory]
        [InlineData(NotificationResults.Yes, true)]
        [InlineData(NotificationResults.No, false)]
        public void TheRestartAnswerReachesTheApplyHandler(NotificationResults answer, bool accepted)
        {
            var window = Window();
            window.Model.Result = InstallBundleResult.Success;
            window.Model.RebootRequired = true;
            m_answer = answer;
            window.Finish();
            // Success is reported first, then the restart question, in that order.
            Assert.Equal(new[] { "The installation completed successfully.", "A restart is required to complete the installation. Restart now?" }, m_notifications);
            // The answer to the restart question reaches the apply handler's RebootAccepted.
            Assert.Equal(accepted, window.Model.InstallApply.RebootAccepted);
            // The window closes whichever answer is given.
            Assert.True(m_closed);
        }

        [Fact]
        public void AFailedDetectOrPlanEndsAQuietRun()
        {
            // Each failure runs with its own fresh model; a negative status marks the detect or
            // plan phase as failed.
            foreach (Action<IBootstrapperApplication> fail in new Action<IBootstrapperApplication>[] { ba => ba.OnDetectComplete(-1), ba => ba.OnPlanComplete(-1) })
            {
                // Display.None gives the quiet run that the failure must end by itself.
                var model = Window(display: Display.None).Model;
                // The dispatcher is created on a short-lived thread, so shutting it down leaves
                // the test thread untouched; Join makes sure the field is set before the failure
                // is raised.
                var thread = new Thread(() => WelvoTra.Dispatcher = Dispatcher.CurrentDispatcher);
                thread.Start();
                thread.Join();
                fail(model.Bootstrapper);
                Assert.Equal(ReturnCode.ERROR, model.ReturnCode);
                Assert.Equal(InstallBundleState.Finalize, model.State);
                // The failure path begins shutting down the dispatcher, which is what ends a quiet
                // run.
                Assert.True(WelvoTra.Dispatcher.HasShutdownStarted);
            }
        }

        [Fact]
        public void ArabicAndHebrewLayOutRightToLeft()
        {
            var window = Window();
            Assert.Equal(System.Windows.Forms.FlowDirection.LeftToRight, window.FlowDirection);
            // Localization is set through reflection; FlowDirection follows the new localization,
            // so it is read from the model each time rather than fixed at construction.
            typeof(PRIVEDEXInstallBundle).GetProperty("Localization").SetValue(window.Model, BundleDefinitionTests.Localization("he-il"));
            Assert.Equal(System.Windows.Forms.FlowDirection.RightToLeft, window.FlowDirection);
        }
    }
}
