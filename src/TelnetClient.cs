/*
 * Runs a line-oriented telnet session on port 23. Connect logs in by waiting for the login and
 * password prompts, and Execute sends one command and returns its output. All reads go through
 * ReadTo, which collects received ASCII text in a shared buffer and hands out text up to a regex
 * match. Text received beyond a match is kept for the next read, so calls must follow the order of
 * the unit's replies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace cinema_series3_upgrade
{
    internal class TelnetClient
    {
        private String _host;
        private String _username;
        private String _password;

        private TcpClient _tcpClient;
        private NetworkStream _stream;
        private StreamWriter _writeStream;
        private StringBuilder _response = new StringBuilder();

        /// <summary>
        /// These patterns end in a trailing space and $, so they match only when the prompt is the
        /// last text received so far.
        /// </summary>
        private const string LOGIN_PATTERN = ".*login: $";
        private const string PASSWORD_PATTERN = ".*password: $";
        /// <summary>
        /// Used both to detect the end of command output and, in Execute, to cut the prompt off the
        /// returned text.
        /// </summary>
        private const string PROMPT_PATTERN = @"[\w-_]* [/\w]*> $";

        public TelnetClient(string host, string username, string password)
        {
            this._host = host;
            this._username = username;
            this._password = password;
        }

        public void Connect()
        {
            // Blocks until connected. Each Send adds CRLF, and each step waits for the unit's
            // matching prompt before sending the next reply.
            this._tcpClient = new TcpClient(_host, 23);
            this._stream = _tcpClient.GetStream();
            _writeStream = new StreamWriter(_stream);
            this.ReadTo(TelnetClient.LOGIN_PATTERN);
            this.Send(_username);
            this.ReadTo(TelnetClient.PASSWORD_PATTERN);
            this.Send(_password);
            this.ReadToPrompt();
        }

        /// <summary>
        /// The command echo is consumed first, matched as the command's literal text.
        /// </summary>
        public String Execute(string command)
        {
            this.Send(command);
            // Text buffered before the echo is discarded together with it.
            this.ReadTo(Regex.Escape(command) + "\r\n");
            string result = this.ReadToPrompt();
            var regex = new Regex(TelnetClient.PROMPT_PATTERN);
            var match = regex.Match(result);
            // ReadToPrompt returns text that ends with the prompt, so cutting at the match leaves
            // only the command output.
            if (match.Success)
            {
                result = result.Substring(0, match.Index);
            }
            return result;
        }

        public string ReadToPrompt()
        {
            return this.ReadTo(TelnetClient.PROMPT_PATTERN);
        }

        /// <summary>
        /// Returns text up to and including the first match and keeps the rest buffered for the
        /// next call. If the stream closes before a match or a read fails, it throws an IOException.
        /// </summary>
        public string ReadTo(string pattern)
        {
            try
            {
                var regex = new Regex(pattern);
                // Leftover text from an earlier call is searched first, so a match that has
                // already arrived needs no socket read.
                var match = regex.Match(_response.ToString());
                if (match.Success)
                {
                    // Example: with the buffer ls\r\nfile\r\n and the pattern ls\r\n, size is 0 +
                    // 4, so ls\r\n is returned and file\r\n stays buffered.
                    int size = match.Index + match.Length;
                    String result = _response.ToString().Substring(0, size);
                    _response = _response.Remove(0, size);
                    return result;
                }
                        
                Byte[] buffer = new Byte[1024];
                int bytesRead = 0;
                // Read blocks until data arrives, and 0 means the peer closed, which ends the loop
                // and leads to the throw below. The whole buffer is searched again after each
                // chunk, so a match split across chunks is still found.
                while (0 < (bytesRead = _stream.Read(buffer, 0, buffer.Length)))
                {
                    // Decoding as ASCII turns any byte above 127 into a question mark.
                    String line = System.Text.Encoding.ASCII.GetString(buffer, 0, bytesRead);
                    Console.WriteLine(line);
                    _response.Append(line);
                    
                    match = regex.Match(_response.ToString());
                    if (match.Success)
                    {
                        int size = match.Index + match.Length;
                        String result = _response.ToString().Substring(0, size);
                        _response = _response.Remove(0, size);
                        return result;
                    }
                }

            }
            catch (Exception e)
            {
                // Every failure here, whether from the socket or the regex, is wrapped in an
                // IOException, so callers such as Reboot can catch a single type.
                throw new IOException($"Telnet read from {this._host} failed: {e.Message}", e);
            }
            throw new IOException($"{this._host} closed the telnet connection");
        }

        public void Send(string text)
        {
            _writeStream.Write(text);
            _writeStream.Write("\r\n");
            // Flushing at once delivers the complete line without waiting for more writes.
            _writeStream.Flush();
        }

        internal void Close()
        {
            // The null check lets Close run before Connect or after a connect that failed in the
            // TcpClient constructor.
            this._tcpClient?.Close();
        }
    }
}
