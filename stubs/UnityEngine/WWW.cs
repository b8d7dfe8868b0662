// Stand-in for UnityEngine.WWW (Unity is not available here): a real download through HttpClient; yielding it in a
// coroutine waits until it is done.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();
        private volatile bool _isDone;
        private byte[] _bytes = new byte[0];
        private string _error;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    using (var response = await _client.GetAsync(url))
                    {
                        _bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                            _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    _error = e.Message;
                }
                _isDone = true;
            });
        }

        public string url { get; }

        public bool isDone => _isDone;

        public override bool keepWaiting => !_isDone;

        public string error => _isDone ? _error : null;

        public byte[] bytes => _bytes;

        public string text => Encoding.UTF8.GetString(_bytes);

        /// <summary>
        /// Unity's WWW reports the downloaded fraction while the download runs. Here progress stays
        /// 0 until the download is done, then jumps to 1.
        /// </summary>
        public float progress => _isDone ? 1f : 0f;

        // Width and height come from a PNG header when there is one.
        public Texture2D texture
        {
            get
            {
                int w = 0, h = 0;
                if (_bytes.Length >= 24 && _bytes[1] == 'P' && _bytes[2] == 'N' && _bytes[3] == 'G')
                {
                    w = (_bytes[16] << 24) | (_bytes[17] << 16) | (_bytes[18] << 8) | _bytes[19];
                    h = (_bytes[20] << 24) | (_bytes[21] << 16) | (_bytes[22] << 8) | _bytes[23];
                }
                var tex = new Texture2D(w, h);
                tex.LoadImage(_bytes);
                return tex;
            }
        }

        /// <summary>
        /// This body is empty, so a download that is still running carries on. Unity's Dispose
        /// releases the underlying request.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
