// Stand-in for Unity's UnityEngine.WWW (engine, not rebuilt): a plain path or file:// URL reads the file, http(s) makes a real
// HTTP GET in the background; `yield return www` waits until it is done. The setting URL_REWRITE ("fromPrefix=toPrefix",
// several separated by ';') rewrites the URL first, so a fixed address in the game can reach a server on this machine.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly string m_Url;
        private readonly CancellationTokenSource m_Cancel;
        private volatile bool m_Done;
        private byte[] m_Bytes;
        private string m_Error;
        private string m_Text;

        public WWW(string url)
        {
            m_Url = Rewrite(url ?? "");
            string target = m_Url;
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                m_Cancel = new CancellationTokenSource();
                CancellationToken token = m_Cancel.Token;
                // The request runs on the thread pool; the game only sees it finish by polling isDone.
                Task.Run(() => Fetch(target, token));
            }
            else
            {
                // As in the engine, a file is never read by the time the constructor returns: done on a later frame.
                Stubs.Loop.Later(0f, () => ReadFile(target));
            }
        }

        /// <summary>Applies the URL_REWRITE setting: the first "from=to" pair whose from-prefix matches.</summary>
        public static string Rewrite(string url)
        {
            // By default the settings server the game names is looked for on this machine (stubs/settings_server.py).
            string rules = Stubs.Settings.Get("URL_REWRITE", "http://www.settings-host.example/=http://127.0.0.1:8765/");
            if (string.IsNullOrEmpty(rules)) return url;
            foreach (string rule in rules.Split(';'))
            {
                int eq = rule.IndexOf('=');
                if (eq <= 0) continue;
                string from = rule.Substring(0, eq).Trim();
                string to = rule.Substring(eq + 1).Trim();
                if (from.Length > 0 && url.StartsWith(from, StringComparison.OrdinalIgnoreCase))
                    return to + url.Substring(from.Length);
            }
            return url;
        }

        private void ReadFile(string target)
        {
            string path = target;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try { path = new Uri(path).LocalPath; }
                catch (UriFormatException) { path = Uri.UnescapeDataString(path.Substring(7)); }
            }
            try
            {
                if (File.Exists(path)) m_Bytes = File.ReadAllBytes(path);
                else m_Error = "not found";
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            m_Done = true;
        }

        private async Task Fetch(string target, CancellationToken token)
        {
            byte[] bytes = null;
            string error = null;
            try
            {
                using (HttpResponseMessage resp = await client.GetAsync(target, token).ConfigureAwait(false))
                {
                    bytes = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode)
                        error = ((int)resp.StatusCode) + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                error = token.IsCancellationRequested ? "aborted" : "timed out";
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            m_Bytes = bytes;
            m_Error = error;
            m_Done = true;
        }

        /// <summary>Null on success, else what went wrong.</summary>
        public string error { get { return m_Done ? m_Error : null; } }

        public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }

        public string text
        {
            get
            {
                if (!m_Done || m_Bytes == null) return "";
                if (m_Text == null)
                {
                    m_Text = new UTF8Encoding(false).GetString(m_Bytes);
                    if (m_Text.Length > 0 && m_Text[0] == '\uFEFF') m_Text = m_Text.Substring(1);
                }
                return m_Text;
            }
        }

        public override bool keepWaiting { get { return !m_Done; } }

        public void Dispose()
        {
            if (m_Cancel != null && !m_Done) m_Cancel.Cancel();
        }
    }
}
