// Stand-in de UnityEngine.Networking (UnityWebRequest): envía HTTP real con HttpClient.
// Como Unity: 2xx → Success; error HTTP → ProtocolError con el cuerpo; sin respuesta → ConnectionError y texto vacío.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private static readonly HttpClient cliente = new HttpClient();
        private readonly Dictionary<string, string> cabeceras = new Dictionary<string, string>();

        public string url;
        public string method;
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string nombre, string valor)
        {
            cabeceras[nombre] = valor;
        }

        /// <summary>
        /// Unity refuses to send the same request twice, but here each call sends it again and
        /// overwrites result, error and the downloaded data.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation { tarea = Enviar() };
        }

        private async Task Enviar()
        {
            var mensaje = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler != null)
                mensaje.Content = new ByteArrayContent(uploadHandler.data);
            foreach (var cabecera in cabeceras)
            {
                if (!mensaje.Headers.TryAddWithoutValidation(cabecera.Key, cabecera.Value))
                    mensaje.Content?.Headers.TryAddWithoutValidation(cabecera.Key, cabecera.Value);
            }
            try
            {
                HttpResponseMessage respuesta = await cliente.SendAsync(mensaje);
                byte[] datos = await respuesta.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null)
                    downloadHandler.data = datos;
                result = respuesta.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                error = respuesta.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)respuesta.StatusCode + " " + respuesta.ReasonPhrase;
            }
            catch (HttpRequestException)
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host";
            }
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity's Dispose frees the request's native resources
        /// and, by default, its upload and download handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task tarea;
        public override bool isDone => tarea.IsCompleted;
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] datos)
        {
            data = datos;
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
