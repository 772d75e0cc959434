/*
 * Starts the application: a resolver serves referenced assemblies from this executable's embedded
 * resources, each needed DLL is pulled out of the resources and handed to EmbeddedResourceManager
 * in a fixed order, then the command line is parsed and the main window asks the user to pick a
 * display. The resolver keeps loaded assemblies in a per-instance cache, so each embedded assembly
 * is loaded from bytes once. Any exception during this sequence shows an error box and shuts the
 * application down.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;

namespace Spotlight
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        internal const string AppName = "Spotlight";

        /// <summary>
        /// Loads the resource dlls and the main binary files in sequence
        /// </summary>
        private async void Application_Startup(object sender, StartupEventArgs e)
        {
            // The async void handler needs its own catch, since a failure here, including one
            // thrown after the await below, has no caller to reach.
            try
            {
                // register a handler to load assemblies we need
                AppDomain.CurrentDomain.AssemblyResolve += (object s, ResolveEventArgs args) =>
                {
                    Trace.WriteLine("Assembly Resolve: " + args.Name);

                    // Resources are looked up as "Spotlight." plus the simple assembly name plus
                    // ".dll", so a request for "SpotlightLib, Version=..." becomes
                    // "Spotlight.SpotlightLib.dll".
                    string resource = "Spotlight." + new AssemblyName(args.Name).Name + ".dll";

                    // keep a cache of loaded assemblies
                    if (_loadedAssemblies.ContainsKey(resource))
                    {
                        Trace.WriteLine("Assembly Resolve: Found Assembly in Cache");
                        return _loadedAssemblies[resource];
                    }

                    // try to load from resources
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                    {
                        // A missing resource falls through to return null, which leaves the
                        // runtime to report its usual load failure.
                        if (stream != null)
                        {
                            byte[] assemblyData = new byte[stream.Length];
                            stream.Read(assemblyData, 0, assemblyData.Length);
                            Trace.WriteLine("Assembly Resolve: Loading from Resources");
                            Assembly resAssembly = Assembly.Load(assemblyData);
                            if (resAssembly != null)
                            {
                                // Caching by resource name means later requests for the same
                                // assembly return this instance instead of loading a second copy
                                // from the bytes.
                                _loadedAssemblies[resource] = resAssembly;
                                return resAssembly;
                            }
                        }
                    }
                    return null;
                };

                //Load dll sequentially 
                LoadDLLResource("SBSDKComWrapper-wink");
                EmbeddedResourceManager.LoadDll("SBSDKComWrapper-wink.dll");
                LoadDLLResource("SPUWrapper-vc141-mt");
                EmbeddedResourceManager.LoadDll("SPUWrapper-vc141-mt.dll");
                LoadDLLResource("SMARTInkSBSDKConnector");
                EmbeddedResourceManager.LoadDll("SMARTInkSBSDKConnector.dll");
                LoadDLLResource("SMARTInkBase");
                EmbeddedResourceManager.LoadDll("SMARTInkBase.dll");
                LoadDLLResource("SpotlightLib");
                EmbeddedResourceManager.LoadDll("SpotlightLib.dll");
                LoadDLLResource("ScreenCaptureLib");
                EmbeddedResourceManager.LoadDll("ScreenCaptureLib.dll");
                LoadDLLResource("Interop.SBSDKComWrapperLib");
                EmbeddedResourceManager.LoadDll("Interop.SBSDKComWrapperLib.dll");
                bool isScreenShade;
                int monitorNum;
                Rect adhocRect;

                // A true result would end the application before any window is created.
                if (ParseCommandLine(Environment.GetCommandLineArgs(), out monitorNum, out isScreenShade, out adhocRect))
                {
                    Shutdown();
                    return;
                }

                // A monitor number of -1 and an empty rectangle are the values left when no
                // matching arguments were given.
                MainWindow mainWindow = new MainWindow(monitorNum, isScreenShade, adhocRect);

                await mainWindow.ShowDisplayDialog();
            }
            catch (Exception ex)
            {
                // Report the failure and end the program, which would otherwise run on with no window.
                MessageBox.Show(ex.Message, AppName, MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
            }
        }

        /// <summary>
        /// Extract the Dll resource and save it to disk
        /// </summary>
        private void LoadDLLResource(string resourceKey)
        {
            // Builds the same "Spotlight.<name>.dll" resource key that the assembly resolver uses,
            // so one embedded file serves both paths.
            string resource = "Spotlight." + new AssemblyName(resourceKey).Name + ".dll";

            // Errors while reading or extracting are swallowed, so a missing or unreadable
            // resource only shows up later when that DLL is needed.
            try
            {
                // try to load from resources
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
                {
                    if (stream != null)
                    {
                        byte[] assemblyData = new byte[stream.Length];
                        stream.Read(assemblyData, 0, assemblyData.Length);
                        // Only the bytes of resources that exist are passed on; the file name
                        // given is the key without the namespace prefix.
                        EmbeddedResourceManager.ExtractEmbeddedDlls(resourceKey + ".dll", assemblyData);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
        }

        /// <summary>
        /// Command line arguments are:  Monitor, Screenshade, and Ad-hoc rectangle 
        /// </summary>
        private bool ParseCommandLine(string[] args, out int monitorNum, out bool isScreenShade, out System.Windows.Rect targetRect)
        {
            // Defaults apply whenever an argument is absent: no monitor (-1), no screen shade and
            // an empty rectangle.
            monitorNum = -1;
            isScreenShade = false;

            targetRect = System.Windows.Rect.Empty;

            int X = -1;
            int Y = -1;
            int W = -1;
            int H = -1;

            foreach (string s in args)
            {
                if (String.IsNullOrEmpty(s))
                {
                    continue;
                }

                // Matching is case-insensitive and by substring, and the checks run in this order,
                // so an argument holding both SCREENSHADE and MONITOR only sets the screen shade
                // flag.
                string param = s.ToUpperInvariant();
                if (param.Contains("SCREENSHADE"))
                {
                    isScreenShade = true;
                }
                else if (param.Contains("MONITOR"))
                {
                    // The number is whatever follows MONITOR, so "/monitor2" gives 2; text that
                    // doesn't parse sets monitorNum to 0, not -1.
                    Int32.TryParse(param.Substring(param.IndexOf("MONITOR") + 7), out monitorNum);
                }
                else if (param.Contains("-X"))
                {
                    // The first two characters are dropped as the flag, so "-x100" gives X = 100;
                    // a value that fails to parse becomes 0.
                    Int32.TryParse(param.Substring(2), NumberStyles.Number, CultureInfo.InvariantCulture, out X);
                }
                else if (param.Contains("-Y"))
                {
                    Int32.TryParse(param.Substring(2), NumberStyles.Number, CultureInfo.InvariantCulture, out Y);
                }
                else if (param.Contains("-W"))
                {
                    Int32.TryParse(param.Substring(2), NumberStyles.Number, CultureInfo.InvariantCulture, out W);
                }
                else if (param.Contains("-H"))
                {
                    Int32.TryParse(param.Substring(2), NumberStyles.Number, CultureInfo.InvariantCulture, out H);
                }
            }

            // All four values must be positive, so with -X10 -Y20 -W300 -H200 the rectangle is
            // (10, 20, 300, 200), while any zero, negative or missing value leaves it empty.
            if (X > 0 && Y > 0 && W > 0 && H > 0)
                targetRect = new Rect(X, Y, W, H);

            // Do not exit the executable by default.
            return false;
        }

        //Cached loaded assemblies
        private Dictionary<string, Assembly> _loadedAssemblies = new Dictionary<string, Assembly>();
    }
}
