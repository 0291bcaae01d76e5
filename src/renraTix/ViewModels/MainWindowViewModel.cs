/*
 * Backs the main window. The user picks a service, an environment and a proxy mode. TestService
 * checks the proxy fields and then either runs ProxyTest or sends a request through a new
 * CommonElrirelConnector, whose Message events are appended to TestResults. One ProxySettings
 * object holds the shared proxy state: loading a connection file replaces it, the Custom*
 * properties edit it, and GetWebProxy reads it at send time. Setting ServiceToTest clears
 * parameters that don't apply to that service and refreshes the enable flags that depend on it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Web;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using elrirelEncryptedConnection;
using elrirelViewModelHelper;
using renraTix.Connectors;

namespace renraTix.ViewModels
{
    internal class MainWindowViewModel : ObservableObject
    {
        private ProxySettings _proxySettings;
        private string _serviceToTest;
        private bool _useConnectionFile;
        private string _connectionFilePath;
        private string _centerId;
        private string _testResults;

        public MainWindowViewModel()
        {
            // Runs the setter, so CleanParameters clears the parameters for the connection-only
            // choice.
            ServiceToTest = "None";

            // We initialize to false because this doesn't come into play (currently) for testing this way
            UseConnectionFile = false;
            EnvironmentToTest = "";

            // default proxy settings
            _proxySettings = new ProxySettings();
            // Must follow the assignment of _proxySettings, because the setter reads and writes
            // its Mode.
            ProxySetting = ProxyModes.NoProxy;
        }

        /// <summary>
        /// Builds a new list on each get. Each Value is the relative path appended to the base URL.
        /// "None" sends no request and runs the proxy check instead.
        /// </summary>
        public List<DisplayListObject> Services
        {
            get
            {
                return new List<DisplayListObject>
                {
                    new DisplayListObject { Description = "Connection Only", Value = "None" },
                    new DisplayListObject { Description = "Version Info", Value = "version/Version" },
                    new DisplayListObject { Description = "Birth Defects", Value = "codes/birthdefect" },
                    new DisplayListObject { Description = "Surgery Codes", Value = "codes/surgery" },
                    new DisplayListObject { Description = "Transfer Codes", Value = "codes/transfer" },
                    new DisplayListObject { Description = "Countries", Value = "codes/country" },
                    new DisplayListObject { Description = "States", Value = "codes/state" },
                    new DisplayListObject { Description = "Field Definitions", Value = "codes/field" },
                    new DisplayListObject { Description = "SQL Schema Changes", Value = "sqlschemaservice/sqlschemachange" },
                    
                };
            }
        }

        public List<DisplayListObject> Environments
        {
            get
            {
                // Each Value becomes the deployment prefix inserted into the host name.
                // Production's empty prefix leaves the base URL unchanged.
                return new List<DisplayListObject>
                {
                    new DisplayListObject {Description = "Development", Value = "dev."},
                    new DisplayListObject {Description = "Staging", Value = "stg."},
                    new DisplayListObject {Description = "Production", Value = ""},
                };
            }
        }

        public Visibility EnvironmentsVisible
        {
            get
            {
                // The comparison is exact and case-sensitive, so only "true" shows the environment
                // choice. The key must be present in the app config.
                return ConfigurationManager.AppSettings["ELRIRELInternal"].Equals("true") ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public List<DisplayListObject> ProxySettings
        {
            get
            {
                return new List<DisplayListObject>
                {
                    new DisplayListObject{Description="No Proxy Server", Value=ProxyModes.NoProxy},
                    new DisplayListObject { Description = "Anonymous", Value = ProxyModes.AnonymousCredentials },
                    new DisplayListObject { Description = "Windows Authentication", Value = ProxyModes.WindowsAuthentication },
                    new DisplayListObject { Description = "Custom Credentials", Value = ProxyModes.CustomCredentials },
                };
            }
        }

        public string ServiceToTest
        {
            get { return _serviceToTest; }

            // CleanParameters runs before the equality check, so setting the same service again
            // still clears its fields. The value must not be null, because CleanParameters calls
            // StartsWith on it.
            set
            {
                CleanParameters(value);
                if (_serviceToTest == value) return;
                _serviceToTest = value;
                NotifyPropertyChanged("CenterCredentialsEnabled");
                NotifyPropertyChanged("LastUpdatedParamEnabled");
                NotifyPropertyChanged("VersionParamEnabled");
                NotifyPropertyChanged("ApplicationParamEnabled");
            }
        }

        public string EnvironmentToTest { get; set; }

        public bool UseConnectionFile
        {
            get { return _useConnectionFile; }
            set
            {
                if (_useConnectionFile == value) return;
                _useConnectionFile = value;
                NotifyPropertyChanged("ConnectionFileVisible");
            }
        }

        public ProxyModes ProxySetting
        {
            get { return _proxySettings.Mode; }
            set
            {
                if (_proxySettings.Mode == value) return;
                _proxySettings.Mode = value;
                NotifyPropertyChanged("CustomCredentialsVisible");
                NotifyPropertyChanged("CustomCredentialsEnabled");
            }
        }

        public string ConnectionFilePath
        {
            get { return _connectionFilePath; }
            set
            {
                if (_connectionFilePath == value) return;
                _connectionFilePath = value;
                // Loads the file's configuration and replaces the whole proxy state with the one
                // it holds. Edits made earlier through the Custom* properties are dropped.
                var manager = EncryptedXmlConfigurationManager.GetConfigurationManager(_connectionFilePath);
                _proxySettings = manager.ProxySettings;
                // Every property that reads _proxySettings is re-announced so the bound controls
                // pick up the loaded values.
                NotifyPropertyChanged("ConnectionFilePath");
                NotifyPropertyChanged("ProxySetting");
                NotifyPropertyChanged("CustomCredentialsVisible");
                NotifyPropertyChanged("CustomCredentialsEnabled");
                NotifyPropertyChanged("CustomUserName");
                NotifyPropertyChanged("CustomPassword");
                NotifyPropertyChanged("CustomUrl");
            }
        }

        public Visibility CustomCredentialsVisible
        {
            // Relies on the declaration order of ProxyModes: any mode that compares at or above
            // AnonymousCredentials shows the proxy fields.
            get { return ProxySetting >= ProxyModes.AnonymousCredentials ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool CustomCredentialsEnabled
        {
            get { return ProxySetting == ProxyModes.CustomCredentials; }
        }

        public Visibility ConnectionFileVisible
        {
            get { return (_useConnectionFile) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool CenterCredentialsEnabled
        {
            get { return ServiceToTest == "Center/Center"; }
        }

        public bool LastUpdatedParamEnabled
        {
            // True for every service under "codes/", which are the only choices where
            // CleanParameters keeps LastUpdatedDate.
            get { return ServiceToTest.StartsWith("codes"); }
        }

        public bool VersionParamEnabled
        {
            get { return ServiceToTest == "version/Version" || ServiceToTest == "sqlschemaservice/sqlschemachange"; }
        }

        public bool ApplicationParamEnabled
        {
            get { return ServiceToTest == "version/Version"; }
        }

        public string CustomUserName
        {
            get { return _proxySettings.ProxyLogin; }
            // Writes straight into the shared proxy state, so the next GetWebProxy call sees the
            // value. The change is announced even when the value is unchanged.
            set
            {
                _proxySettings.ProxyLogin = value;
                NotifyPropertyChanged("CustomUserName");
            }
        }

        public string CustomPassword
        {
            get { return _proxySettings.ProxyPassword; }
            set
            {
                _proxySettings.ProxyPassword = value;
                NotifyPropertyChanged("CustomPassword");
            }
        }

        public string CustomUrl
        {
            get { return _proxySettings.ProxyAddress; }
            set
            {
                _proxySettings.ProxyAddress = value;
                NotifyPropertyChanged("CustomUrl");
            }
        }

        public string CenterId
        {
            get { return _centerId; }
            set
            {
                // Cleared first, so a value that fails to parse leaves the ID empty rather than
                // keeping the previous one.
                _centerId = "";
                try
                {
                    // Parsing normalises the text, for example "007" is stored as "7". Text such
                    // as "abc" makes int.Parse throw, and that exception is rethrown as an
                    // ArgumentException.
                    if (!string.IsNullOrEmpty(value))
                        // Validate incoming and set as default
                        _centerId = int.Parse(value).ToString();
                }
                catch (Exception)
                {
                    throw new ArgumentException("Center IDs are an integer greater then 0");
                }
            }
        }

        public string EdsKey { get; set; }

        public string LastUpdatedDate { get; set; }

        public string Application { get; set; }

        public string VersionNumber { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public string TestResults
        {
            get { return _testResults; }
            set
            {
                if (_testResults == value) return;
                _testResults = value;
                NotifyPropertyChanged("TestResults");
            }
        }


        public ICommand TestServiceCommand
        {
            // Each get returns a new command that wraps the method.
            get { return new DelegateCommand(TestService); }
        }

        public ICommand TestProxyCommand
        {
            get { return new DelegateCommand(ProxyTest); }
        }

        public ICommand BrowseCommand
        {
            get { return new DelegateCommand(BrowseFileDialog); }
        }

        public ICommand ClearCommand
        {
            get { return new DelegateCommand(ClearTestResults); }
        }

        public ICommand CopyCommand
        {
            get { return new DelegateCommand(CopyTextToClipboard); }
        }

        public void TestService()
        {
            // When the proxy fields are incomplete, CheckForm has already shown a message and
            // nothing is logged.
            if (!CheckForm())
                return;
            // Find returns null for a value missing from Services, so ServiceToTest must be one of
            // the listed values.
            AppendMessageToTestResult("Start " + Services.Find(f => f.Value.ToString() == ServiceToTest).Description);

            if (ServiceToTest == "None")
                ProxyTest();
            else
            {
                // A new connector is created for each test. The handler is attached before
                // MakeRequest because the response text arrives through the event during that
                // call.
                var connector = new CommonElrirelConnector();
                connector.Message += MessageReceived;

                try
                {
                    connector.MakeRequest(ServiceToTest, EnvironmentToTest, CreateElrirelRequestParameters(), GetWebProxy());
                }
                catch (WebException ex)
                {
                    // No answer at all (name not resolved, connection refused): show it as the test's result
                    AppendMessageToTestResult(ex.Message);
                }
            }

            // The blank line separates the output of one run from the next.
            AppendMessageToTestResult("");
        }

        public void ProxyTest()
        {
            try
            {
                // Sets the network credentials to be used with the connection keeps conncetion logins from asking for credentials.
                WebRequest.Create("http://www.network.example/tools/transferxmlenicq.aspx").Credentials = CredentialCache.DefaultCredentials;
                var testUri = new Uri("http://www.network.example/tools/transferxmlenicq.aspx");
                AppendMessageToTestResult("pre call");
                // Reports a proxy only when the system default proxy would handle the test address
                // instead of bypassing it.
                if (!WebRequest.DefaultWebProxy.IsBypassed(testUri))
                    AppendMessageToTestResult("Detected a Proxy server");

                AppendMessageToTestResult("Default Credentials:");
                // Shows what the default credential store would supply for Basic authentication to
                // the test address.
                AppendMessageToTestResult(ParseCredentialInformation(CredentialCache.DefaultCredentials.GetCredential(testUri, "Basic")));
                AppendMessageToTestResult("Default Network Credentials:");
                AppendMessageToTestResult(ParseCredentialInformation(CredentialCache.DefaultNetworkCredentials.GetCredential(testUri, "Basic")));
            }
            catch (Exception ex)
            {
                AppendMessageToTestResult(ex.Message);
                AppendMessageToTestResult("----- Stack Trace ----");
                AppendMessageToTestResult(ex.StackTrace);
            }
        }

        public bool CheckForm()
        {
            var success = true;

            // NoProxy, and any mode not listed here, passes without checks.
            switch (ProxySetting)
            {
                case ProxyModes.AnonymousCredentials:
                // Both modes need only the proxy address. Custom credentials also need a name and
                // a password.
                case ProxyModes.WindowsAuthentication:
                    if (string.IsNullOrEmpty(CustomUrl))
                    {
                        MessageBox.Show("The proxy server's address must be entered to perform this test.");
                        success = false;
                    }
                    break;
                case ProxyModes.CustomCredentials:
                    if (string.IsNullOrEmpty(CustomUrl) || string.IsNullOrEmpty(CustomUserName) || string.IsNullOrEmpty(CustomPassword))
                    {
                        MessageBox.Show("Custom credentials (Address, Name, Password) must be entered to perform this test.");
                        success = false;
                    }
                    break;
            }

            return success;
        }

        public void CopyTextToClipboard()
        {
            if (!string.IsNullOrEmpty(TestResults))
            {
                Clipboard.SetText(TestResults);
                MessageBox.Show("Text Copied to Clipboard", "Web Services Tester");
            }
            else
            {
                MessageBox.Show("No text to copy!", "Web Services Tester");
            }
        }

        public void ClearTestResults()
        {
            TestResults = "";
        }

        public void BrowseFileDialog()
        {
            // Find our file to pull in
            var dialog = new OpenFileDialog { Filter = "Enicq Connection Files (*.enicq)|*.enicq" };
            var result = dialog.ShowDialog();

            // ShowDialog returns a nullable bool, so a cancelled or closed dialog is ignored.
            // Assigning the path loads the file's proxy settings.
            if (result == true)
            {
                ConnectionFilePath = dialog.FileName;
            }
        }

        private WebProxy GetWebProxy()
        {
            WebProxy wp = null;
            try
            {
                // A failure while reading the proxy is logged to the results and null is returned,
                // so the request is still attempted.
                wp = _proxySettings.WebProxy;
            }
            catch (Exception ex)
            {
                AppendMessageToTestResult(ex.Message);
                AppendMessageToTestResult("----- Stack Trace ----");
                AppendMessageToTestResult(ex.StackTrace);
            }
            return wp;
        }

        /// <summary>
        /// Builds a single-quoted object literal from the filled-in fields and returns null when no
        /// field is set, which makes the connector send a GET. Example: CenterId "12" and EdsKey
        /// "a" give {'centerNumber':'12','EdsKey':'a'}.
        /// </summary>
        private string CreateElrirelRequestParameters()
        {
            var parameters = new List<string>();

            // The ID is left unescaped because the CenterId setter stores only text produced by
            // int.Parse. "0" is treated as no centre.
            if (!string.IsNullOrEmpty(CenterId) && CenterId != "0")
            {
                parameters.Add("'centerNumber':'" + CenterId + "'");
            }
            if (!string.IsNullOrEmpty(EdsKey))
            {
                 // JavaScriptStringEncode escapes quotes and control characters so the value can't
                 // end the quoted string early.
                 parameters.Add("'EdsKey':'" + HttpUtility.JavaScriptStringEncode(EdsKey) + "'");
            }
            if (!string.IsNullOrEmpty(LastUpdatedDate))
            {
                 parameters.Add("'lastUpdate':'" + HttpUtility.JavaScriptStringEncode(LastUpdatedDate) + "'");
            }
            if (!string.IsNullOrEmpty(Application))
            {
                parameters.Add("'applicationName':'" + HttpUtility.JavaScriptStringEncode(Application) + "'");
            }
            if (!string.IsNullOrEmpty(VersionNumber))
            {
                 parameters.Add("'versionNumber':'" + HttpUtility.JavaScriptStringEncode(VersionNumber) + "'");
            }
            if (!string.IsNullOrEmpty(Login))
            {
                parameters.Add("'Login':'" + HttpUtility.JavaScriptStringEncode(Login) + "'");
            }
            if (!string.IsNullOrEmpty(Password))
            {
                parameters.Add("'Password':'" + HttpUtility.JavaScriptStringEncode(Password) + "'");
            }

            var finalResult = String.Join(",", parameters);
            if (!string.IsNullOrEmpty(finalResult))
                return "{" + finalResult + "}";
            return null;
        }

        private static string ParseCredentialInformation(NetworkCredential cr)
        {
            // Shows only whether a password exists, never the password itself. An empty or null
            // password prints nothing after the label.
            return "Domain: " + cr.Domain + Environment.NewLine + "UserName: " + cr.UserName + Environment.NewLine +
                   "Password: " + (string.IsNullOrEmpty(cr.Password) ? "" : "********");
        }

        private void AppendMessageToTestResult(string message)
        {
            // Goes through the TestResults setter so each line updates the view. The first append
            // concatenates onto a null value, which counts as empty text.
            TestResults = TestResults + message + Environment.NewLine;
        }

        private void MessageReceived(object sender, string message)
        {
            AppendMessageToTestResult(message);
        }

        private void CleanParameters(string service)
        {
            // Connection-only and "Center/Center" clear all three fields. "codes/" services keep
            // LastUpdatedDate. "version/Version" keeps Application and VersionNumber. Other
            // services, such as the schema service, clear nothing.
            if (service == "None")
            {
                Application = "";
                VersionNumber = "";
                LastUpdatedDate = "";
            }
            if (service.StartsWith("codes"))
            {
                Application = "";
                VersionNumber = "";
            }
            if (service == "Center/Center")
            {
                Application = "";
                VersionNumber = "";
                LastUpdatedDate = "";
            }
            if (service == "version/Version")
            {
                LastUpdatedDate = "";
            }
            // These plain auto-properties don't notify on their own, so the notices are raised
            // here for every service choice.
            NotifyPropertyChanged("Application");
            NotifyPropertyChanged("VersionNumber");
            NotifyPropertyChanged("LastUpdatedDate");

        }
    }
}
