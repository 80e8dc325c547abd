/*
 * Appends timestamped lines to a per-day file under the application's base directory, at
 * Logs\yyyy\MM\dd\yyyyMMdd.log, creating the folders when they are missing. The exception overload
 * adds the chained messages and the location of the frame that threw. The string overload, when
 * send is true, also emails the line, with a sender made of the machine IP and the logged user's
 * name. InitLogger prepares an event log writer in _logger.
 */
using CaldaVel.Models.local;
using System;
using System.Diagnostics;
using System.IO;

namespace CaldaVel.Utils
{
    public static class Logger
    {
        private const string EventLog = "SYVODEX";
        private static EventLog _logger;

        /// <summary>
        /// Registers the source under the log named by the EventLog constant if that source does
        /// not exist yet, then points _logger at that source and log.
        /// </summary>
        private static void InitLogger(String EventSource)
        {
            if (!System.Diagnostics.EventLog.SourceExists(EventSource))
            {
                System.Diagnostics.EventLog.CreateEventSource(EventSource, EventLog);
            }
            _logger = new EventLog();
            _logger.Source = EventSource;
            _logger.Log = EventLog;
        }

        public static void Log(Exception ex, string str="", bool send = true)
        {
            // At 14:05:09 the line begins "[14:05:09] -> ".
            string generatedText = "[" + System.DateTime.Now.ToString("HH:mm:ss") + "] -> ";

            if (ex != null)
            {
                // With the default empty str, the line has a leading space before the exception
                // text.
                str += " " + InfoException(ex);
            }

            generatedText += str;
            var route = System.DateTime.Now.ToString("yyyy") + "\\" + System.DateTime.Now.ToString("MM") + "\\" + System.DateTime.Now.ToString("dd") + "\\";
            var folder = AppDomain.CurrentDomain.BaseDirectory + "Logs\\" + route;
            var datenow = System.DateTime.Now.ToString("yyyyMMdd") + ".log";
            var file = folder + datenow;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            if (send)
            {
                L_USUARIOS userLogged = Tools.GetLoggedUser();
                string remitente = Tools.getIP() + ((userLogged == null)
                                                      ? ""
                                                      : (" " + userLogged.nombre));
            }
            // The true flag opens the file for appending and creates it if it is missing.
            using (StreamWriter outputFile = new StreamWriter(file, true))
            {
                outputFile.WriteLine(generatedText);
                outputFile.Close();
            }
        }

        public static void Log(string str = "", bool send = true)
        {
            string generatedText = "[" + System.DateTime.Now.ToString("HH:mm:ss") + "] -> ";
            generatedText += str;
            var route = System.DateTime.Now.ToString("yyyy") + "\\" + System.DateTime.Now.ToString("MM") + "\\" + System.DateTime.Now.ToString("dd") + "\\";
            var folder = AppDomain.CurrentDomain.BaseDirectory + "Logs\\" + route;
            var datenow = System.DateTime.Now.ToString("yyyyMMdd") + ".log";
            var file = folder + datenow;
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            if (send)
            {
                L_USUARIOS userLogged = Tools.GetLoggedUser();
                string remitente = Tools.getIP() + ((userLogged == null)
                                                      ? ""
                                                      : (" " + userLogged.nombre));

                Tools.SendNBEmail(remitente, generatedText, "alertas@notificaciones.example");
            }
            using (StreamWriter outputFile = new StreamWriter(file, true))
            {
                outputFile.WriteLine(generatedText);
                outputFile.Close();
            }
        }

        /// <summary>
        /// File, line, column and method come from frame 0 of the outermost exception, the frame
        /// where it was thrown. The messages are gathered down the whole inner chain. Without debug
        /// symbols the file is empty and the numbers are 0. An outer "A" wrapping "B", thrown in
        /// Foo at 42/7 of X.cs, gives "A B X.cs 42/7 - Foo".
        /// </summary>
        private static string InfoException(Exception ex)
        {
            var stackTrace = new StackTrace(ex, true);
            var frame = stackTrace.GetFrame(0);

            string message = ex.Message;

            var errFile = frame.GetFileName();
            var method = frame.GetMethod().Name;
            var errLine = (frame.GetFileLineNumber());
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                message += " " + ex.Message;
            }
            var errCol = frame.GetFileColumnNumber();

            return message + " " + errFile + " " + Convert.ToString(errLine) + "/" + Convert.ToString(errCol) + " - " + method;
        }
    }
}
