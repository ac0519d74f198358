// Stand-in for the Unity engine's web requests (UnityEngine.Networking) over HttpClient; a
// texture download is decoded by StbImageSharp.
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        internal readonly byte[] data;
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] bytes) => data = bytes;
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            ImageResult image = ImageResult.FromMemory(bytes, ColorComponents.RedGreenBlueAlpha);
            var pixels = new Color32[image.Width * image.Height];
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    int i = (y * image.Width + x) * 4;
                    // Unity's rows run bottom-up.
                    pixels[(image.Height - 1 - y) * image.Width + x] =
                        new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            texture = new Texture2D(image.Width, image.Height);
            texture.SetPixels32(pixels);
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly string url, method;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private Task task;
        public UploadHandlerRaw uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => task != null && task.IsCompleted;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        /// <summary>
        /// Headers are only stored. Send passes on Content-Type alone, and only when there is an
        /// upload body. Unity sends every header that was set.
        /// </summary>
        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            task = Send();
            return new UnityWebRequestAsyncOperation { doneCheck = () => isDone };
        }

        private async Task Send()
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                {
                    request.Content = new ByteArrayContent(uploadHandler.data);
                    if (headers.TryGetValue("Content-Type", out string type)) request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                }
                HttpResponseMessage response = await client.SendAsync(request);
                responseCode = (long)response.StatusCode;
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                // The body reaches the download handler only on success. Unity also fills it for
                // an error response, so a failed request's downloadHandler.text stays empty here.
                if (response.IsSuccessStatusCode) downloadHandler?.Receive(body);
                else error = "HTTP/1.1 " + responseCode;
            }
            catch (System.Exception e)
            {
                error = e.Message;
            }
        }
    }
}
