/*
 * Checks that a logged exception makes the crash reporter mail the log file and device details
 * over SMTP. A local server on a background thread speaks enough SMTP with STARTTLS to receive a
 * message, using a fresh self-signed certificate trusted only during the test. The test boots the
 * services pointed at it, logs an error and an exception, and polls until a message arrives. It
 * then decodes the attachment and body and checks that a second exception soon after opens no new
 * connection.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;
using Stopwatch = System.Diagnostics.Stopwatch;

public class CrashReportTests : Host
{
    /// <summary>An SMTP server on 127.0.0.1 offering STARTTLS with a self-signed certificate; keeps each message's DATA.</summary>
    private sealed class SmtpListener : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system choose a free port, which Port reads back after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly X509Certificate2 _certificate;
        public string Message;
        /// <summary>
        /// Written by the server thread and read by the test thread, so it is incremented with
        /// Interlocked.
        /// </summary>
        public int Connections;

        public SmtpListener(X509Certificate2 certificate)
        {
            _certificate = certificate;
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        private void Serve()
        {
            // The accept loop ends only through an exception, such as the one AcceptTcpClient
            // throws when Dispose stops the listener; the empty handler below swallows it.
            try
            {
                while (true)
                {
                    using var client = _listener.AcceptTcpClient();
                    Interlocked.Increment(ref Connections);
                    client.ReceiveTimeout = 10000;
                    Stream stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    void Reply(string text)
                    {
                        var bytes = Encoding.ASCII.GetBytes(text + "\r\n");
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    Reply("220 localhost ESMTP");
                    for (string line; (line = reader.ReadLine()) != null;)
                    {
                        if (line.StartsWith("EHLO"))
                            Reply(stream is SslStream ? "250 localhost" : "250-localhost\r\n250 STARTTLS");
                        else if (line == "STARTTLS")
                        {
                            Reply("220 Go ahead");
                            // After the 220 reply, the same connection is wrapped in TLS, and a
                            // new reader is built over the TLS stream so that later commands are
                            // read through it.
                            var tls = new SslStream(stream);
                            tls.AuthenticateAsServer(_certificate);
                            stream = tls;
                            reader = new StreamReader(stream, Encoding.ASCII);
                        }
                        else if (line == "DATA")
                        {
                            Reply("354 End with .");
                            var data = new StringBuilder();
                            // Lines are collected until the lone dot that ends DATA. Message is
                            // set only once the data is complete, which is what the test polls
                            // for.
                            for (string d; (d = reader.ReadLine()) != ".";)
                                data.AppendLine(d);
                            Message = data.ToString();
                            Reply("250 Queued");
                        }
                        else if (line == "QUIT")
                        {
                            Reply("221 Bye");
                            break;
                        }
                        else
                            Reply("250 OK");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose() => _listener.Stop();
    }

    private static X509Certificate2 SelfSigned()
    {
        using var key = RSA.Create(2048);
        var request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddIpAddress(IPAddress.Loopback);
        request.CertificateExtensions.Add(names.Build());
        return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
    }

    // The tracker forces SSL and accepts only certificates without policy errors, so the test's certificate is
    // trusted for the current user while the test runs.
    [Fact]
    public void AnExceptionMailsTheLogFileWithTheDeviceInfo()
    {
        using var certificate = SelfSigned();
        // Only the public certificate is exported into the root store, and the finally block
        // removes it even when the test fails.
        using var trusted = X509CertificateLoader.LoadCertificate(certificate.Export(X509ContentType.Cert));
        using var roots = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        roots.Open(OpenFlags.ReadWrite);
        roots.Add(trusted);
        try
        {
            Mail(certificate);
        }
        finally
        {
            roots.Remove(trusted);
        }
    }

    private void Mail(X509Certificate2 certificate)
    {
        using var smtp = new SmtpListener(certificate);
        ContextLayout.Services("127.0.0.1", smtp.Port);
        EngineLoop.Boot();
        EngineLoop.Step();
        Debug.LogError("Orb counter went negative");
        Debug.LogException(new InvalidOperationException("Boss routine lost its target"));
        var clock = Stopwatch.StartNew();
        // The mail does not arrive at once, so the engine keeps stepping for up to ten seconds
        // until the server has stored a message.
        while (smtp.Message == null && clock.Elapsed < TimeSpan.FromSeconds(10))
        {
            EngineLoop.Step();
            Thread.Sleep(5);
        }
        Assert.NotNull(smtp.Message);

        string log = File.ReadAllText(Path.Combine(DataPath, "LogFileTemp.txt"));
        Assert.Contains("Orb counter went negative", log);
        Assert.Contains("Boss routine lost its target", log);
        // The message is split at MIME boundary lines. Content picks the part containing a given
        // header text and returns what follows the blank line after its headers.
        var parts = smtp.Message.Split("\n--");
        string Content(string header)
        {
            var part = Array.Find(parts, p => p.Contains(header));
            return part.Substring(part.IndexOf("\n\n") + 2);
        }
        Assert.Equal(log, Encoding.UTF8.GetString(Convert.FromBase64String(Content("name=LogFileTemp.txt"))));
        // The plain-text body is quoted-printable: soft line breaks (= at a line end) are dropped,
        // and each =XX becomes its character again.
        string body = Regex.Replace(Content("text/plain").Replace("=\n", ""), "=([0-9A-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        Assert.Contains("Device Name: " + SystemInfo.deviceName + "\n", body);
        Assert.Contains("Edited After Build: False\n", body);

        Debug.LogException(new InvalidOperationException("A second crash within ten minutes"));
        EngineLoop.Run(1f);
        Thread.Sleep(200);
        // A second exception shortly after the first must not open another SMTP connection; the
        // short sleep gives the server time to accept one if it were made.
        Assert.Equal(1, smtp.Connections);
    }
}
