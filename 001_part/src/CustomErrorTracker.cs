/*
 * Collects error and exception messages from Unity's log callback and emails them, with device
 * details in the body and the collected text as an attached file. Errors only queue. An exception
 * also queues and, if _delayInSeconds have passed since the last send, starts a coroutine. The
 * coroutine writes both lists to a temp file, sends the file over SMTP with SSL, waits for
 * completion and then clears both lists. Credentials are built once in OnEnable from the
 * serialized sender fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Newtonsoft.Json;
using System.Net.Mail;
using System.Net;

public class CustomErrorTracker : Singleton<CustomErrorTracker>
{
    [SerializeField]
    private string _smtpAddress = "smtp.gmail.com";

    [SerializeField]
    private int _smtpPort = 587;

    [SerializeField]
    private string _targetEmail;

    [SerializeField]
    private string _fromEmail;

    [SerializeField]
    private string _subject;

    [SerializeField]
    private string _fromPass;

    /// <summary>
    /// Minimum gap between emails; with the default 600, at most one send starts every ten minutes.
    /// </summary>
    [SerializeField]
    private float _delayInSeconds = 600;

    /// <summary>
    /// _lastSendTime starts at DateTime's default, far in the past, so the first exception sends at
    /// once.
    /// </summary>
    DateTime _lastSendTime;
    DateTime _lastErrorTime;

    /// <summary>
    /// Accepts a server certificate only when SSL validation reported no policy errors.
    /// </summary>
    System.Net.Security.RemoteCertificateValidationCallback _callback = delegate (object s, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
    };

    ICredentialsByHost _credentials;

    bool CanSendMessage
    {
        get { return (DateTime.UtcNow - _lastSendTime.ToUniversalTime()).TotalSeconds > _delayInSeconds; }
    }

    bool CanSendMessageOnError
    {
        get { return (DateTime.UtcNow - _lastErrorTime.ToUniversalTime()).TotalSeconds > _delayInSeconds; }
    }

    List<LogMessage> _logErrorList = new List<LogMessage>();
    List<LogMessage> _logExceptionList = new List<LogMessage>();


    string LogFile
    {
        get { return Application.persistentDataPath + "/LogFileTemp.txt"; }
    }

    void OnEnable()
    {
        _lastErrorTime = DateTime.UtcNow;
        _credentials = new System.Net.NetworkCredential(_fromEmail, _fromPass);
        // Subscribing here and unsubscribing in OnDisable keeps the handler from running while the
        // component is disabled.
        Application.logMessageReceived += HandleException;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleException;
        _logErrorList.Clear();
    }

    [InspectorButton]
    public void ForceException()
    {
        throw new ApplicationException("testing a applicationException for debug");
    }

    [InspectorButton]
    public void ForceDebugLogError()
    {
        Debug.LogError("Testing a crazy log error :D ");
    }

    void HandleException(string log, string stackTrace, LogType type)
    {
        switch (type)
        {
            case LogType.Error:
                GenerateLogMessage(log, stackTrace, type);
                break;
            case LogType.Assert:
                break;
            case LogType.Warning:
                break;
            case LogType.Log:
                break;
            case LogType.Exception:
                GenerateLogMessage(log, stackTrace, type);
                // The timestamp is set before the coroutine starts, so exceptions logged within
                // the next _delayInSeconds only queue, even while this send is still running.
                if (CanSendMessage)
                {
                    _lastSendTime = DateTime.UtcNow;
                    SendEmailMessage();
                }
                break;
            default:
                break;
        }
    }

    void SendEmailMessage()
    {
        string errorMessage = GenerateMessageFromLogList(_logErrorList);
        string exceptionMessage = GenerateMessageFromLogList(_logExceptionList);
        StartSendEmailLogic(errorMessage, exceptionMessage);
    }

    void StartSendEmailLogic(string errorMessage, string exceptionMessage)
    {
        StartCoroutine(SendEmailCoroutine(errorMessage, exceptionMessage));
    }

    IEnumerator SendEmailCoroutine(string errorMessage, string exceptionMessage)
    {
        // Deleting first matters because the writer below opens in append mode, so the file then
        // holds only this batch.
        if (File.Exists(LogFile) && File.Exists(LogFile))
            File.Delete(LogFile);

        StreamWriter writer = new StreamWriter(LogFile, true);

        // Polled once per frame with yield return null, so the coroutine waits without blocking
        // the frame; the writer is closed before the file is attached.
        Task t = writer.WriteAsync(errorMessage + exceptionMessage);
        while (!t.IsCompleted)
            yield return null;

        writer.Close();

        MailMessage mail = BuildEmail();
        SmtpClient smtpServer = BuildSMTP();

        mail.Attachments.Add(new Attachment(LogFile));

        string token = "send email token";
        bool sentEmail = false;
        // SendAsync returns immediately; this flag, set by SendCompleted, is what lets the loop
        // below resume the coroutine.
        smtpServer.SendCompleted += (object sender, AsyncCompletedEventArgs args) =>
        {
            sentEmail = true;
        };

        smtpServer.SendAsync(mail, token);

        while (!sentEmail)
            yield return null;

        // The lists are cleared only after SendCompleted has fired.
        _logErrorList.Clear();
        _logExceptionList.Clear();

        Debug.Log("Custom Error Track Sent");
    }

    string GenerateMessageFromLogList(List<LogMessage> list)
    {
        // Returns null for an empty list; in the concatenation in SendEmailCoroutine a null reads
        // as an empty string.
        if (!list.Any())
            return null;

        StringBuilder builder = new StringBuilder();

        foreach (LogMessage log in list)
        {
            builder.Append(log.ExtractString());
        }

        return builder.ToString();
    }

    private MailMessage BuildEmail()
    {
        MailMessage mail = new MailMessage
        {
            From = new MailAddress(_fromEmail)
        };

        mail.To.Add(_targetEmail);

        mail.Subject = _subject;
        mail.Body = GenerateDeviceInfo();
        return mail;
    }

    string GenerateDeviceInfo()
    {
        StringBuilder builder = new StringBuilder();

        builder.Append("Operating System: ");
        builder.AppendLine(SystemInfo.operatingSystem.ToString());

        builder.Append("Device Name: ");
        builder.AppendLine(SystemInfo.deviceName);

        builder.Append("Device Type: ");
        builder.AppendLine(SystemInfo.deviceType.ToString());

        builder.Append("Device Model: ");
        builder.AppendLine(SystemInfo.deviceModel);

        builder.Append("CPU Type: ");
        builder.AppendLine(SystemInfo.processorType);

        builder.Append("CPU Count: ");
        builder.AppendLine(SystemInfo.processorCount.ToString());

        builder.Append("System Memory: ");
        // systemMemorySize is in megabytes; casting to long before multiplying keeps 8192 MB,
        // which is 8,589,934,592 bytes, from overflowing int.
        builder.AppendLine(SRFileUtil.GetBytesReadable((long)SystemInfo.systemMemorySize * 1024 * 1024));

        builder.Append("Edited After Build: ");
        // Application.genuine is false when the build was altered after it was made, so this line
        // prints True in that case.
        builder.AppendLine((!Application.genuine).ToString());

        builder.Append("Device Version: ");
        builder.AppendLine(Application.version);

        return builder.ToString();
    }

    private SmtpClient BuildSMTP()
    {
        SmtpClient smtpServer = new SmtpClient(_smtpAddress)
        {
            Port = _smtpPort,
            Credentials = _credentials,
            EnableSsl = true
        };

        // The callback is set on the process-wide ServicePointManager, so it applies to other
        // connections too, not only this client.
        ServicePointManager.ServerCertificateValidationCallback = _callback;

        return smtpServer;
    }

    /// <summary>
    /// Only Error and Exception entries are kept, each in its own list; other log types are
    /// dropped.
    /// </summary>
    void GenerateLogMessage(string log, string stackTrace, LogType type)
    {
        switch (type)
        {
            case LogType.Error:
                _logErrorList.Add(new LogMessage()
                {
                    Log = log,
                    StackTrace = stackTrace,
                    Type = type
                });
                break;
            case LogType.Exception:
                _logExceptionList.Add(new LogMessage()
                {
                    Log = log,
                    StackTrace = stackTrace,
                    Type = type
                });
                break;
            default:
                break;
        }
    }
}
