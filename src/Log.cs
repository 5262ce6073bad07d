/*
 * Wraps NLog in static helpers. One LogFactory, built from assets/NLog.config on first use, hands
 * out two cached loggers named LogConnection and LogFiles. The info, error and connection helpers
 * look one stack frame up and prefix each message with the caller's type and method name.
 * LogException logs at Fatal with the exception attached. GetActiveLogFilePath reads NLog's global
 * LogManager configuration, not this factory.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using NLog.Targets;
using NLog;
using NLog.Targets.Wrappers;
using NLog.Config;

namespace NavigationStarter
{
    public class Log
    {
        static NLog.LogFactory logFactory;

        static LogFactory LogFactory
        {
            get
            {
                if (logFactory == null)
                {
                    var configPath = "assets/NLog.config";
                    logFactory = new LogFactory(new XmlLoggingConfiguration(configPath));
                }
                return logFactory;
            }
        }

        static NLog.ILogger _connectionLogger;
        static NLog.ILogger ConnectionInstance
        {
            get
            {
                if (_connectionLogger == null)
                {
                    // Connection messages go to their own named logger, so the config can route
                    // them apart from LogFiles.
                    _connectionLogger = LogFactory.GetLogger("LogConnection");
                }
                return _connectionLogger;
            }
        }

        static NLog.ILogger _logger;
        static NLog.ILogger Instance
        {
            get
            {
                if (_logger == null)
                {
                    _logger = LogFactory.GetLogger("LogFiles");
                }
                return _logger;
            }
        }

        public static void LogException(string msg, Exception ex)
        {
            // NLog evaluates the message lambda only if Fatal is enabled for the LogFiles logger.
            Instance.Log(NLog.LogLevel.Fatal, ex, () => msg);
        }

        public static void LogConnection(string msg)
        {
            // Frame 0 is this method, so frame 1 is its caller. For example, a call from
            // LoginActivity.OnCreate fills declaringType with LoginActivity and methodName with
            // OnCreate.
            var method = new StackTrace().GetFrame(1).GetMethod();
            ConnectionInstance.Info("{declaringType}.{methodName} - \n{msg}", method.DeclaringType, method.Name, msg);
        }

        public static void LogInfo(string msg)
        {
            var method = new StackTrace().GetFrame(1).GetMethod();
            Instance.Info("{declaringType}.{methodName} - \n{msg}", method.DeclaringType, method.Name, msg);
        }

        public static void LogError(string msg)
        {
            var method = new StackTrace().GetFrame(1).GetMethod();
            Instance.Error("{declaringType}.{methodName} - \n{msg}", method.DeclaringType, method.Name, msg);
        }

        /*
         * Returns the path of the currently active logging file. Note that the path is dynaminc, so a call to this method have to be done without and caching and each request should be fulfilled by a new call
         */
        public static string GetActiveLogFilePath()
        {
            // The target named LogFiles must be an AsyncTargetWrapper around a FileTarget. Any
            // other wrapper type makes the cast throw, and a missing target or a non-file inner
            // target leaves a null that fails on the next line.
            var target = ((NLog.Targets.Wrappers.AsyncTargetWrapper)NLog.LogManager.Configuration.FindTargetByName("LogFiles")).WrappedTarget as FileTarget;
            // Rendering the FileName layout with an empty event resolves its parts at the moment
            // of the call.
            return target.FileName.Render(new LogEventInfo());
        }
    }
}
