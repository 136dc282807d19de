/*
 * Collects log messages into an in-memory list, draws an IMGUI console and report dialogs, and can
 * mail, save or copy that log. One component instance is created lazily by Instance and configured
 * by the static Initialize and InitializeEMail. The static Log helpers write only when that
 * instance exists. For crash detection, continuous logging stores its session file path under a
 * PlayerPrefs key that only CloseLogging removes. Finding that key at the next start means the
 * last session skipped OnDestroy and OnApplicationQuit. A second key, set while paused, marks an
 * exit from the background as normal.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

namespace Velverix.Utilities
{
    public class Logger : MonoBehaviour
    {
        public enum EConsoleButtonAnchor
        {
            TopLeft = 0,
            TopRight,
            BottomRight,
            BottomLeft,
        }

        /// <summary>
        /// Global settings written by Initialize. ContinuousLogging must be set before the instance
        /// is created, because Awake reads it during AddComponent.
        /// </summary>
        public static bool ShowGUI = true;
        public static bool SaveCompleteLog = true;
        public static bool SaveAllStackTraces = false;
        public static bool ContinuousLogging = false;
        /// <summary>
        /// Upper bound on kept messages; it applies only when SaveCompleteLog is false.
        /// </summary>
        public static int MaxMessages = 100;

        private static Logger s_instance = null;
        /// <summary>
        /// PlayerPrefs key holding the previous session's continuous log path; finding it at
        /// startup is the crash signal.
        /// </summary>
        private static string ContinuousLoggingKey = "velverix_continuous_logging";
        /// <summary>
        /// PlayerPrefs key that is present while the application is paused. Found together with the
        /// logging key, it means the previous session counts as having ended normally.
        /// </summary>
        private static string ApplicationPauseKey = "velverix_continuous_pause";
        /// <summary>
        /// Pixel sizes for the IMGUI buttons and console; Setup replaces them with values relative
        /// to the screen.
        /// </summary>
        private static float ButtonHeight  = 20f;
        private static float ConsoleHeight = 300f; // We expand the console based on resolution
        private static float ButtonWidth   = 50f; 

        private EConsoleButtonAnchor m_buttonAnchor        = EConsoleButtonAnchor.BottomLeft;

        private bool m_guiIsOpened         = false;
        private bool m_showReportWindow    = false;

        /// <summary>
        /// Mail settings. The report and e-mail buttons are drawn only once a Mailer is assigned.
        /// </summary>
        private Mailer m_mailer            = null;
        private string m_from              = null; 
        private string m_to                = null;
        /// <summary>
        /// Text shown in the report window. It is compared against m_defaultOptionalMessage to tell
        /// whether the user typed anything.
        /// </summary>
        private string m_optionalMessage   = "Add Optional Message";
        private string m_defaultOptionalMessage = "Add Optional Message";

        private Vector2 m_scrollPosition    = Vector2.zero;
        private List<LogMessage> m_messages = new List<LogMessage>();

        /// <summary>
        /// Path of the previous session's log file. It is read back when a crash is detected and
        /// cleared after Dismiss or Report.
        /// </summary>
        private string m_crashLogFilePath       = null;
        private string m_crashLogToShow         = null;
        /// <summary>
        /// Line count plus padding, used to size the crash log's scroll content.
        /// </summary>
        private int m_numberOfLinesInCrashLog   = 0;
        private Vector2 m_crashLogScroll        = Vector2.zero;
        private bool m_lastTimeCrash            = false;
        /// <summary>
        /// Instance flag for an active continuous log file. The static ContinuousLogging is only
        /// the request read at startup, and it is also cleared when a write fails.
        /// </summary>
        private bool m_continuousLogging        = false;
        private string m_continuousLoggingFile  = string.Empty;
        private bool m_isShowingCrashLog        = false;

        public static bool HasInstance { get { return s_instance != null;} }

        public static Logger Instance
        {
            get
            {
                // Adding the component runs Awake immediately, so StartLogging sees the static
                // settings as they stand at this moment.
                if( s_instance == null)
                {
                    s_instance = new GameObject("(Velverix)Logger").AddComponent<Logger>();
                }
                return s_instance;
            }
        }

        public List<LogMessage> Messages
        {
            // Returns a copy, so callers cannot alter the stored list.
            get { return new List<LogMessage>(m_messages); }
        }

        public EConsoleButtonAnchor ButtonAnchor
        {
            get { return m_buttonAnchor; }
            set { m_buttonAnchor = value; }
        }

        public bool MailIsInitialized
        {
            get { return m_mailer != null; }
        }

        public Mailer Mailer
        {
            get { return m_mailer; }
            set { m_mailer = value; }
        }

        public string From
        {
            get { return m_from; }
            set { m_from = value; }
        }

        public string To
        {
            get { return m_to; }
            set { m_to = value; }
        }

        /// <summary>
        /// Scales the UI to the screen. For example, at 1920x1080 the button becomes 192x54 and the
        /// console 324 pixels high.
        /// </summary>
        public void Setup()
        {
            ButtonHeight = Screen.height * 0.05f;
            ConsoleHeight = Screen.height * 0.3f;
            ButtonWidth = Screen.width * 0.1f;
        }

        /// <summary>
        /// Ends a continuous logging session. Deleting the key marks the session as not crashed,
        /// and the file is removed. File errors are ignored so shutdown can continue.
        /// </summary>
        private void CloseLogging()
        {
            if (PlayerPrefs.HasKey(ContinuousLoggingKey))
            {
                PlayerPrefs.DeleteKey(ContinuousLoggingKey);
                PlayerPrefs.Save();

                // Remove file
                try
                {
                    if (File.Exists(m_continuousLoggingFile))
                    {
                        File.Delete(m_continuousLoggingFile);
                    }
                }
                catch {}
            }
        }

        private void Awake()
        {
            StartLogging();
        }

        private void StartLogging()
        {
            // The key is left over from an earlier session that never reached CloseLogging.
            if (PlayerPrefs.HasKey(ContinuousLoggingKey))
            {
                /* We've already been here */
                m_crashLogFilePath = PlayerPrefs.GetString(ContinuousLoggingKey);
                // Removed right away so the same leftover is not read again on a later start.
                PlayerPrefs.DeleteKey(ContinuousLoggingKey);

                /* We're checking if a crash happened or not */
                if (PlayerPrefs.HasKey(ApplicationPauseKey))
                {
                    // The earlier session ended while paused. That does not count as a crash, so
                    // its log file is discarded.
                    PlayerPrefs.DeleteKey(ApplicationPauseKey);
                    m_lastTimeCrash = false;

                    try
                    {
                        if (File.Exists(m_crashLogFilePath))
                        {
                            File.Delete(m_crashLogFilePath);
                        }
                    }
                    catch {}
                }
                else
                {
                    // No pause marker means the earlier session stopped while running. The crash
                    // report window then opens, and m_crashLogFilePath is kept for reading.
                    m_lastTimeCrash = true;
                }

                PlayerPrefs.Save();
            }


            if (ContinuousLogging)
            {
                // Each session gets a new file, named by its start time, under persistentDataPath.
                // Its path is saved and flushed at once, so a crash later in this session leaves
                // the file for the next start to find.
                m_continuousLoggingFile = Application.persistentDataPath + "/Continuous_Logging_Session_" + DateTime.Now.ToString("yyyyddM-HH-mm-ss") + ".txt";
                m_continuousLogging = true;
                PlayerPrefs.SetString(ContinuousLoggingKey, m_continuousLoggingFile);
                PlayerPrefs.Save();
                m_optionalMessage = "Whoa! Seems like you experienced a crash! We would greatly appreciate if you sent us the crash log. If you want, you can delete this message and tell us what happened in great detail.";
            }
        }

        private void OnEnable() 
        {
            // While the component is enabled, every Unity log message goes to OnUnityLog;
            // OnDisable removes the callback.
            Application.RegisterLogCallback(OnUnityLog);
        }

        private void OnDisable()
        {
            Application.RegisterLogCallback(null);
        }

        private void OnDestroy()
        {
            CloseLogging();
        }

        private void Start()
        {
            Debug.Log("Build Version:" + ApplicationEx.BuildVersion());
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // If paused, there it is a chance of crashing
            // NOTE: We assume that BacgroundMode is DISABLED in game settings
            if (pauseStatus)
            {
                // Saved at once so the marker survives if the process ends while in the
                // background; StartLogging then treats that exit as normal.
                PlayerPrefs.SetInt(ApplicationPauseKey, 1);
                PlayerPrefs.Save();
            }
            else if (PlayerPrefs.HasKey(ApplicationPauseKey))
            {
                PlayerPrefs.DeleteKey(ApplicationPauseKey);
                PlayerPrefs.Save();
            }
        }

        private void OnApplicationQuit()
        {
            CloseLogging();
        }

        private void OnGUI()
        {
            // A crash in the last session forces the dialog to show even when ShowGUI is off.
            if (ShowGUI || m_lastTimeCrash)
            {
                if (m_lastTimeCrash)
                {
                    ShowReportWindow(true);
                }
                else if (m_showReportWindow)
                {
                    ShowReportWindow();
                }
                else if (!m_guiIsOpened)
                {
                    // The default placement is bottom-left; each other anchor changes only the
                    // coordinates that differ from it.
                    Rect openLoggerRect = new Rect(0f, /* Y */Screen.height - ButtonHeight, ButtonWidth, ButtonHeight);
                    if ( m_buttonAnchor == EConsoleButtonAnchor.BottomRight )
                    {
                        openLoggerRect.x = Screen.width - ButtonWidth;
                    }
                    else if( m_buttonAnchor == EConsoleButtonAnchor.TopLeft )
                    {
                        openLoggerRect.x = 0f;
                        openLoggerRect.y = 0f;
                    }
                    else  if ( m_buttonAnchor == EConsoleButtonAnchor.TopRight ) 
                    {
                        openLoggerRect.x = Screen.width - ButtonWidth;
                        openLoggerRect.y = 0;
                    }

                    if (GUI.Button(openLoggerRect, "Debug"))
                    {
                        m_guiIsOpened = true;
                        m_scrollPosition = Vector2.zero;
                    }
                }
                else
                {

                    // When bottom-anchored, the close button sits directly above the console area.
                    // For example, with height 1080, button 54 and console 324, its y is 702.
                    Rect closeLoggerRect = new Rect(0f, /* Y */Screen.height - (ButtonHeight + ConsoleHeight), ButtonWidth, ButtonHeight);
                    if (m_buttonAnchor == EConsoleButtonAnchor.BottomRight)
                    {
                        closeLoggerRect.x = Screen.width - ButtonWidth;
                    }
                    else if (m_buttonAnchor == EConsoleButtonAnchor.TopLeft)
                    {
                        closeLoggerRect.x = 0f;
                        closeLoggerRect.y = 0f;
                    }
                    else if (m_buttonAnchor == EConsoleButtonAnchor.TopRight)
                    {
                        closeLoggerRect.x = Screen.width - ButtonWidth;
                        closeLoggerRect.y = 0;
                    }

                    if (GUI.Button(closeLoggerRect, "Hide"))
                    {
                        m_guiIsOpened = false;
                    }
                }

                // The console still draws under the crash dialog, because that dialog does not set
                // m_showReportWindow. ShowLogGUI itself draws only while the console is open.
                if (!m_showReportWindow)
                {
                    ShowLogGUI();
                }
            }
        }

        private void ShowReportWindow(bool reportCrash = false)
        {
            // While the crash log is open, it replaces the report dialog until Back is pressed.
            if (m_isShowingCrashLog)
            {
                ShowCrashLog();
                return;
            }

            float windowWidth   = (Screen.width * 0.5f);
            float windowHeight  = (Screen.height * 0.5f);
            // A half-screen window centered on the screen. BeginArea makes later rects relative to
            // it, so x and y are reset to 0 for the background box.
            Rect reportWindow = new Rect(Screen.width * 0.25f, Screen.height * 0.25f, windowWidth, windowHeight);
            GUILayout.BeginArea(reportWindow);
            reportWindow.x = 0f;
            reportWindow.y = 0f;
            float componentOffsetY = 10f;
            if (reportCrash)
            {
                GUI.Box(reportWindow, "Report crash");
            }
            else
            {
                GUI.Box(reportWindow, "Report log");
            }

            componentOffsetY += windowHeight * 0.05f;

            m_optionalMessage = GUI.TextArea(new Rect(windowWidth * 0.05f, componentOffsetY, windowWidth * 0.9f , windowHeight * 0.7f ), m_optionalMessage);
            componentOffsetY += windowHeight * 0.8f;

            // The buttons split the bottom row evenly. For example, a 960-pixel window gives three
            // 320-pixel buttons for a crash (Dismiss, Crash log, Report) or two 480-pixel ones
            // otherwise.
            float numButtons  = reportCrash ? 3 : 2;
            float buttonWidth = windowWidth / numButtons;

            Rect dismissButton = new Rect(0f, windowHeight - ButtonHeight, buttonWidth, ButtonHeight);
            // Dismiss drops the crash report and deletes the previous session's file.
            if (GUI.Button(dismissButton, "Dismiss"))
            {
                m_showReportWindow = false;
                m_lastTimeCrash = false;
                try
                {
                    if (File.Exists(m_crashLogFilePath))
                    {
                        File.Delete(m_crashLogFilePath);
                    }
                }
                catch{}
                m_crashLogFilePath = null;
            }

            dismissButton.x += buttonWidth;

            if (reportCrash) 
            {
                if (GUI.Button(dismissButton, "Crash log"))
                {
                    m_isShowingCrashLog = true;
                    m_crashLogScroll = Vector2.zero;
                    // Load file contents
                    m_crashLogToShow = GetCompleteCrashLog();
                    // Two extra lines of height keep the last lines of the log inside the scroll
                    // content.
                    m_numberOfLinesInCrashLog = m_crashLogToShow.Split('\n').Length + 2;
                }
                dismissButton.x += buttonWidth;
            }

            // The && short-circuits, so without a Mailer the Report button is not drawn at all and
            // its slot stays empty.
            if (MailIsInitialized && GUI.Button(dismissButton, "Report"))
            {
                m_optionalMessage = m_optionalMessage.Trim();
                // Blank or untouched text is sent without a message, so the default subject is
                // used.
                if (m_optionalMessage == string.Empty || m_optionalMessage == m_defaultOptionalMessage)
                {
                    // For a crash report, the file is read here, before m_crashLogFilePath is
                    // cleared below. Swapping those steps would send the read-error text instead
                    // of the log.
                    OnSendMailClick(reportCrash);
                }
                else
                {
                    OnSendMailClick(reportCrash, m_optionalMessage);
                }
                m_showReportWindow = false;
                m_lastTimeCrash = false;
                m_crashLogFilePath = null;
            }

            GUILayout.EndArea();
        }

        private void ShowCrashLog()
        {
            float windowWidth   = (Screen.width * 0.5f);
            float windowHeight  = (Screen.height * 0.5f);
            Rect reportWindow = new Rect(Screen.width * 0.25f, Screen.height * 0.25f, windowWidth, windowHeight);
            GUILayout.BeginArea(reportWindow);
            reportWindow.x = 0f;
            reportWindow.y = 0f;
            float componentOffsetY = 10f;

            GUI.Box(reportWindow, "Crash log");
            componentOffsetY += windowHeight * 0.05f;
            // The content height follows the line count. For example, 50 lines at an 18-pixel line
            // height make a 900-pixel scroll area.
            float requiredSize = m_numberOfLinesInCrashLog * GUI.skin.label.lineHeight;
            m_crashLogScroll = GUI.BeginScrollView( new Rect(windowWidth * 0.05f, componentOffsetY, windowWidth * 0.9f, windowHeight * 0.7f), m_crashLogScroll, new Rect(windowWidth * 0.05f, componentOffsetY, windowWidth * 0.8f, requiredSize) );
            GUI.Label( new Rect(windowWidth * 0.05f, componentOffsetY, windowWidth * 0.8f, requiredSize), m_crashLogToShow);
            GUI.EndScrollView();

            componentOffsetY += windowHeight * 0.8f;

            Rect dismissButton = new Rect(0f, windowHeight - ButtonHeight, windowWidth, ButtonHeight);
            if (GUI.Button(dismissButton, "Back"))
            {
                m_isShowingCrashLog = false;
                m_crashLogToShow = null;
                m_numberOfLinesInCrashLog = 0;
            }

            GUILayout.EndArea();
        }

        private void ShowLogGUI()
        {
            if (m_guiIsOpened)
            {
                // Start background
                Rect logRect = new Rect(0f, /* Y */Screen.height - ConsoleHeight, Screen.width, ConsoleHeight);
                GUILayout.BeginArea(logRect);
                logRect.x = 0f;
                logRect.y = 0f;
                GUI.Box(logRect, string.Empty);
                // End background
                // Start messages list
                m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);
                if (m_messages.Count > 0)
                {
                    // Shows the newest messages first.
                    for (int i = m_messages.Count - 1; i >= 0; --i)
                    {
                        LogMessage message = m_messages[i];
                        GUI.color = GetMessageColor(message.MessageType);
                        GUILayout.Label("<" + message.LogTime + "> " + message.Message);
                    }

                    // Resets the tint so later GUI elements are not drawn in the last message's
                    // color.
                    GUI.color = Color.white;
                }
                GUILayout.EndScrollView();
                // End messages list

                // Start Send Mail Button
                GUILayout.BeginHorizontal();
                if (MailIsInitialized)
                {
                    if (GUILayout.Button("E-mail the log", GUILayout.Height(ButtonHeight)))
                    {
                        OnSendMailClick();
                    }

                    if (GUILayout.Button("Report", GUILayout.Height(ButtonHeight)))
                    {
                        OnReportClick();
                    }
                }
                if (GUILayout.Button("Save log to device", GUILayout.Height(ButtonHeight)))
                {
                    SaveLogToDevice();
                }
                GUILayout.EndHorizontal();
                // End Send Mail Button

                GUILayout.EndArea();
            }
        }

        private void OnSendMailClick(bool isCrashLog = false, string optionalMessage = null)
        {
            SendLogAsMail(isCrashLog, optionalMessage);
        }

        private void OnReportClick()
        {
            m_optionalMessage = m_defaultOptionalMessage;
            m_showReportWindow = true;
        }

        private void OnUnityLog(string logString, string stackTrace, LogType logType)
        {
            // Plain log messages from Unity are not captured here.
            if ( logType != LogType.Log )
            {
                // Other types are passed to Log along with Unity's stack trace. Messages sent
                // through the static Log helper call the instance Log directly, so they are not
                // filtered here.
                Log(logString, logType, stackTrace);
            }
        }

        public void SendLogAsMail(bool isCrashLog = false, string optionalMessage = null)
        {
            if (!MailIsInitialized)
            {
                Debug.LogError("(Velverix) Utilities - Mail feature in logger is not initialized!");
                return;
            }

            // Default subject. A non-null optional message replaces it with the tagged body built
            // by GetOptionalMessageBody.
            string subject = "Debug log from " + m_from + ", date:" + DateTime.Now.ToString();
            if (optionalMessage != null)
            {
                subject = GetOptionalMessageBody(optionalMessage);
            }

            // A crash report sends the previous session's file contents instead of the in-memory
            // list.
            string log = isCrashLog ? GetCompleteCrashLog() : GetCompleteLog();

            // The attachment name combines the time and the build version, prefixed with CRASH_
            // for crash reports.
            string attachmentName = "log_" + DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss") + "_" + ApplicationEx.BuildVersion() + ".txt";
            if (isCrashLog)
            {
                attachmentName = "CRASH_" + attachmentName;
            }

            string logName = isCrashLog ? "UNITY_CRASH_LOG - " : "UNITY_DEBUG_LOG - ";

            Mailer.SendEmail(m_from, m_to, logName + attachmentName, subject, attachmentName, log, "application/octet-stream");
        }

        public void Log (string message, LogType messageType, string stackTrace = null)
        {
            // Empty input is dropped so no blank entries are stored.
            if (message == null || message == string.Empty)
            {
                return;
            }

            // Types other than plain logs are prefixed by their upper-cased name; for example, a
            // Warning with text "x" is stored as "WARNING:x".
            if (messageType != LogType.Log)
            {
                message = messageType.ToString().ToUpper() + ":" + message;
            }

            LogMessage logMessage = new LogMessage();
            logMessage.Message = message;
            logMessage.MessageType = messageType;
            logMessage.LogTime = DateTime.Now.ToString();
            logMessage.StackTrace = string.Empty;

            if (stackTrace != null && stackTrace != string.Empty)
            {   
                /* NOTE:
                 * We want to remove unneccesary stacktraces to avoid huge logfiles
                 */
                if (messageType == LogType.Exception || messageType == LogType.Error || SaveAllStackTraces)
                {
                    logMessage.StackTrace = stackTrace;
                }
            }

            // Store, then mirror to the session file, then trim. The file receives every message
            // even when CleanLog drops it from memory afterwards.
            m_messages.Add(logMessage);

            if(m_continuousLogging)
            {
                ContinuousLog(logMessage);
            }

            CleanLog();
        }

        /// <summary>
        /// The file is opened in append mode for each message and the writer is disposed, which
        /// flushes every entry. The file therefore holds everything logged up to a crash, in the
        /// same format as GetCompleteLog.
        /// </summary>
        private void ContinuousLog(LogMessage message)
        {
            try
            {
                using (StreamWriter writer = File.AppendText(m_continuousLoggingFile))
                {
                    writer.WriteLine("<" + message.LogTime + "> " + message.Message);

                    if (message.StackTrace != null && message.StackTrace != string.Empty)
                    {
                        writer.WriteLine("\t<STACKTRACE>");
                        string[] lines = message.StackTrace.Split('\n');
                        foreach (string line in lines)
                        {
                            if (line != string.Empty)
                            {
                                writer.WriteLine("\t\t" + line);
                            }
                        }
                        writer.WriteLine("\t</STACKTRACE>");
                    }
                    
                }
            }
            catch (Exception e)
            {
                // A write failure turns continuous logging off for the rest of the run.
                // CloseLogging then removes the key and the file, so the next start does not
                // report a crash.
                ContinuousLogging = false;
                m_continuousLogging = false;
                Debug.LogError("(Velverix)Utilities - Error when using continuous logging. Disabling feature... - message:" + e.Message);
                CloseLogging();
            }
        }

        private void CleanLog()
        {
            // By default the whole history is kept.
            if (SaveCompleteLog)
            {
                return;
            }

            /* We'll never reach this state unless SaveCompleteLog is set to false in Logger  */
            int numberOfMessagesToRemove = m_messages.Count - MaxMessages;
            numberOfMessagesToRemove = Math.Max(numberOfMessagesToRemove, 0);
            for (int i = 0; i < numberOfMessagesToRemove; ++i)
            {
                // Guards against a negative MaxMessages. For example, MaxMessages -5 with 3
                // messages asks for 8 removals, but the loop stops after 3.
                if (m_messages.Count == 0)
                {
                    break;
                }
                m_messages.RemoveAt(0);
            }
        }

        private void SaveLogToDevice()
        {
            // Writes a timestamped file under persistentDataPath. The outcome is itself added to
            // the log through the static helpers.
            string filePath = Application.persistentDataPath + "/log_" + DateTime.Now.ToString("yyyy-dd-M--HH-mm-ss") + ".txt";

            try
            {
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    writer.WriteLine(GetCompleteLog());
                }
                Log("Successfully saved log file to:" + filePath + "!");
            }
            catch ( Exception e )
            {
                LogError("Failed to save log file to:" + filePath + "! error: " + e.Message);
            }
        }

        private void CopyLogToClipboard()
        {
            // Uses the IMGUI TextEditor state object of the current keyboard control to place the
            // full log on the system clipboard by selecting all and copying.
            TextEditor tEditor = GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl) as TextEditor;  
            using (StringWriter stringWriter = new StringWriter()) 
            { 
                tEditor.content = new GUIContent(GetCompleteLog());
                tEditor.SelectAll();
                tEditor.Copy();
            }  
        }

        /// <summary>
        /// Wraps each non-empty line in MESSAGE tags with tab indentation. For example, "a\n\nb"
        /// becomes an opening tag, "\t\ta", "\t\tb" and a closing tag; null yields an empty string.
        /// </summary>
        private string GetOptionalMessageBody(string optionalPrefix)
        {
            string body = string.Empty;
            if (optionalPrefix != null)
            {
                body += "\t<MESSAGE>\n";
                string[] lines = optionalPrefix.Split('\n');
                foreach (string line in lines)
                {
                    if (line != string.Empty)
                    {
                        body += "\t\t" + line + "\n";
                    }
                }
                body += "\t</MESSAGE>\n";
            }

            return body;
        }

        /// <summary>
        /// A plain-text dump in stored order: one "&lt;time&gt; message" line per entry. Any stack
        /// trace follows as indented non-empty lines between STACKTRACE tags.
        /// </summary>
        private string GetCompleteLog()
        {
            string body = string.Empty;

            foreach (LogMessage message in m_messages)
            {
                body += "<" + message.LogTime + "> " + message.Message + "\n";
                if (message.StackTrace != null && message.StackTrace != string.Empty)
                {
                    body += "\t<STACKTRACE>\n";
                    string[] lines = message.StackTrace.Split('\n');
                    foreach (string line in lines)
                    {
                        if (line != string.Empty)
                        {
                            body += "\t\t" + line + "\n";
                        }
                    }
                    body += "\t</STACKTRACE>\n";
                }
            }

            return body;
        }

        /// <summary>
        /// Any read error, including a null path after Dismiss or Report, is returned as text, so
        /// callers always get a string.
        /// </summary>
        private string GetCompleteCrashLog()
        {
            string body = string.Empty;
            try
            {

                using (StreamReader reader = new StreamReader(m_crashLogFilePath))
                {
                    body = reader.ReadToEnd();
                }

            }catch(Exception e)
            {
                body = "Failed to load file:" + m_crashLogFilePath + ", error:" + e.Message.ToString();
            }
            return body;
        }

        /// <summary>
        /// Error, Assert and Exception show red, Warning shows yellow, and everything else shows
        /// white.
        /// </summary>
        private Color GetMessageColor(LogType messageType)
        {
            switch(messageType)
            {
                case LogType.Error:
                    return Color.red;

                case LogType.Warning:
                    return Color.yellow;

                case LogType.Log:
                    return Color.white;

                case LogType.Assert:
                    return Color.red;

                case LogType.Exception:
                    return Color.red;
            }

            return Color.white;
        }

        /// <summary>
        /// The static settings are written on every call, but sizing, anchor and DontDestroyOnLoad
        /// apply only when this call creates the instance. The settings are assigned before
        /// Instance is touched, so Awake starts continuous logging with them.
        /// </summary>
        public static void Initialize(EConsoleButtonAnchor buttonAnchor = EConsoleButtonAnchor.BottomLeft, bool continuousLogging = false, bool saveCompleteLog = true, bool showGUI = true, bool saveAllStackTraces = false, bool dontDestroyOnLoad = true)
        {
            ContinuousLogging   = continuousLogging;
            SaveCompleteLog     = saveCompleteLog;
            ShowGUI             = showGUI;
            SaveAllStackTraces  = saveAllStackTraces;

            if (!HasInstance)
            {
                Instance.Setup();
                Instance.ButtonAnchor = buttonAnchor;

                if (dontDestroyOnLoad)
                {
                    DontDestroyOnLoad(s_instance.gameObject);
                }
            }
        }

        /// <summary>
        /// The logger must already exist; the method returns false when it does not or when any
        /// argument is null. The Mailer object is created once, and later calls only re-initialize
        /// it and replace the from and to addresses.
        /// </summary>
        public static bool InitializeEMail(string url, string from, string to, bool dontDestroyOnLoad = true)
        {
            if (url == null || from == null || to == null || !HasInstance)
            {
                Debug.LogError("(Velverix) Utilities - Failed to initialize mail feature in Logger!");
                return false;
            }

            if (Logger.Instance.Mailer == null)
            {
                GameObject mailer = new GameObject("(Velverix)E-Mailer");
                Logger.Instance.Mailer = mailer.AddComponent<Mailer>();
                if (dontDestroyOnLoad)
                {
                    DontDestroyOnLoad(mailer);
                }
            }

            Logger.Instance.Mailer.Initialize(url);
            Logger.Instance.From = from;
            Logger.Instance.To = to;

            return true;
        }
            
        /// <summary>
        /// Destroying the object triggers OnDestroy, which runs CloseLogging, so a deliberate
        /// shutdown is not later read as a crash.
        /// </summary>
        public static void Shutdown()
        {
            if (s_instance != null)
            {
                Destroy(s_instance.gameObject);
            }
        }

        /// <summary>
        /// The static helpers never create the logger; without an instance, messages are discarded.
        /// </summary>
        public static void Log(string message)
        {
            if (HasInstance)
            {
                Instance.Log(message, LogType.Log);
            }
        }

        public static void LogError(string message)
        {
            if (HasInstance)
            {
                Instance.Log(message, LogType.Error);
            }
        }

        public static void LogException(Exception ex)
        {
            if (ex == null)
            {
                return;
            }

            if (HasInstance)
            {
                // Records only the exception's message, with no stack trace.
                Instance.Log(ex.Message, LogType.Exception);
            }
        }

        public static void LogWarning(string message)
        {
            if (HasInstance)
            {
                Instance.Log(message, LogType.Warning);
            }
        }

        /// <summary>
        /// Returns a copy of the messages, or null when no logger exists.
        /// </summary>
        public static List<LogMessage> GetLog()
        {
            if (HasInstance)
            {
                return Instance.Messages;
            }

            return null;
        }
    }
}
