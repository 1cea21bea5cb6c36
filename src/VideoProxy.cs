namespace MediaPortal.GUI.ShowTimesGUI
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Local HTTP proxy: a URL rewritten by GetProxyUrl is served on localhost, fetched from the
    /// real host with provider-specific headers, and streamed back to the client.
    /// </summary>
    public class VideoProxy
    {
        private HttpListener listener;
        /// <summary>
        /// Size in bytes of the copy buffer allocated for each request.
        /// </summary>
        private Int32 _buffer = 1024;
        private ShowTimesGUI.Provider _provider;
        private Int32 _port = 0;

        public VideoProxy(ShowTimesGUI.Provider provider)
        {
            _provider = provider;
        }

        public Int32 Port
        {
            get { return _port; }
            set
            {
                _port = value;
            }
        }

        public Int32 Buffer
        {
            get { return _buffer; }
            set { _buffer = value; }
        }

        public Boolean Started
        {
            get
            {
                return listener != null && listener.IsListening;
            }
        }

        public void Start()
        {
            // A listener from an earlier Start is closed first, so only one listener is left open.
            if (listener != null)
                listener.Close();

            // Start the listener to listen to requests
            listener = new HttpListener();
            // A port of 0 means take the first free port from 46000 up. The chosen port is kept
            // for later Start calls and for GetProxyUrl.
            if (_port == 0)
                _port = getAvailablePort();

            String prefixes = String.Format("http://localhost:{0}/", _port);

            // A failure to add the prefix or to start is swallowed, and Started then reports
            // false.
            try
            {
                listener.Prefixes.Add(prefixes);
                listener.Start();
                listener.BeginGetContext(listenerCallback, listener);
            }
            catch (Exception)
            {
                // if already exists, just ignore
            }
        }

        public void Stop()
        {
            if (listener != null && listener.IsListening)
                listener.Close();
        }

        public String GetProxyUrl(String url)
        {
            // strip the leading http://
            return "http://localhost:" + _port.ToString() + "/" + url.Remove(0, 7);
        }

        private void listenerCallback(IAsyncResult result)
        {
            HttpListener listener = (HttpListener)result.AsyncState;
            if (listener != null && listener.IsListening)
            {
                // The next BeginGetContext is posted before this request is handled, so a long
                // stream does not hold back other clients.
                listener.BeginGetContext(listenerCallback, listener);
                HttpListenerContext context = listener.EndGetContext(result);
                processRequest(context);
            }
        }

        private void processRequest(HttpListenerContext context)
        {
            // The context could be null under some conditions like our stop listener method is executing
            if (context == null)
                return;

            HttpListenerRequest request = context.Request;

            String[] requestPath = request.Url.AbsoluteUri.Remove(0, 7).Split('/');
            String url = "http://" + requestPath[1] + "/";

            for (Int32 i = 2; i < requestPath.Length; i++)
                url += requestPath[i] + "/";

            // Removes the slash added after the last segment.
            url = url.Remove(url.Length - 1, 1 );

            // a request with no host to forward to is refused
            Uri target;
            if (!Uri.TryCreate(url, UriKind.Absolute, out target))
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                return;
            }

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(target);

            // Copy headers, except Host.
            foreach (String key in request.Headers.AllKeys)
            {
                try
                {
                    // Failures are skipped one header at a time, so a restricted header that
                    // HttpWebRequest rejects through Headers.Add does not stop the request.
                    webRequest.Headers.Add(key, request.Headers[key]);
                }
                catch (Exception)
                {
                    // catch a ArgumentException here, but dunno why which result of wrong adding the useragent header...
                }
            }

            // do a switch per webprovider so we can adjust used useragents etc. for different providers?!
            switch (_provider)
            {
                // This is set after the header copy, so it overrides the client's User-Agent.
                case ShowTimesGUI.Provider.Apple:
                    {
                        // required for those streams!
                        webRequest.UserAgent = "QuickTime/7.6.4";
                        break;
                    }
            }

            HttpWebResponse webResponse = null;
            HttpListenerResponse clientResponse = context.Response;
            try
            {
                webResponse = (HttpWebResponse)webRequest.GetResponse();

                // Copy headers.
                foreach (String key in webResponse.Headers.AllKeys)
                {
                    try
                    {
                        clientResponse.AddHeader(key, webResponse.GetResponseHeader(key));
                    }
                    catch (Exception)
                    {
                        // catch a ArgumentException here, dunno why which result of wrong adding the useragent header...
                    }
                }

                clientResponse.StatusCode = (Int32)webResponse.StatusCode;
                clientResponse.ContentType = webResponse.ContentType;
                // an upstream answer with no length (-1) is sent on chunked
                if (webResponse.ContentLength >= 0)
                    clientResponse.ContentLength64 = webResponse.ContentLength;
                clientResponse.ProtocolVersion = webResponse.ProtocolVersion;
                clientResponse.KeepAlive = true;
            }
            catch (WebException wex)
            {
                // an error status is passed on, a missing response is handled below
                if (wex.Response != null)
                {
                    clientResponse.StatusCode = (Int32)((HttpWebResponse)wex.Response).StatusCode;
                    wex.Response.Close();
                    clientResponse.Close();
                    return;
                }
            }

            // This is also reached when GetResponse threw without a response, which leaves
            // webResponse null; the client then gets 404.
            if (!webRequest.HaveResponse || webResponse == null)
            {
                clientResponse.StatusCode = 404;
                clientResponse.Close();
                return;
            }

            Stream webResponseStream = webResponse.GetResponseStream();
            Stream clientResponseStream = context.Response.OutputStream;

            // Copies in chunks of _buffer bytes until Read returns 0.
            Byte[] buffer = new Byte[_buffer];
            Int32 read;
            try
            {
                while ((read = webResponseStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    try
                    {
                        clientResponseStream.Write(buffer, 0, read);
                    }
                    catch (HttpListenerException hlex)
                    {
                        // Whatever the error code, the copy stops here.
                        switch (hlex.ErrorCode)
                        {
                            // The I/O operation has been aborted because of either a thread exit or an application request
                            case 64:
                            case 1229:
                                // we should ignore this one?!
                                break;
                            default:
                                break;
                        }
                        break;
                    }
                    catch (Exception)
                    {
                        // the client can take no more, so stop reading
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // the upstream stream broke off, so the client must not take what it got for the whole
                clientResponse.Abort();
            }

            // Upstream is closed on every path after the copy, including after an Abort.
            webResponseStream.Close();
            webResponse.Close();

            // Closing can throw once the client has gone or the response was aborted; that is
            // ignored.
            try
            {
                clientResponseStream.Flush();
                clientResponseStream.Close();
                clientResponse.Close();
            }
            catch (Exception)
            {
                // ignore
            }
        }

        /// <summary>
        /// Returns the lowest port from 46000 up that no active TCP connection, TCP listener or UDP
        /// listener uses, or 0 when all are taken. Another process can still take the port before
        /// the listener binds.
        /// </summary>
        public static Int32 getAvailablePort()
        {
            List<Int32> ports = new List<Int32>();
            IPEndPoint[] ep;

            IPGlobalProperties properties = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] connections = properties.GetActiveTcpConnections();
            ports.AddRange(from n in connections where n.LocalEndPoint.Port >= 46000 select n.LocalEndPoint.Port);

            ep = properties.GetActiveTcpListeners();
            ports.AddRange(from n in ep where n.Port >= 46000 select n.Port);

            ep = properties.GetActiveUdpListeners();
            ports.AddRange(from n in ep where n.Port >= 46000 select n.Port);

            ports.Sort();

            // ushort.MaxValue itself, 65535, is never tried.
            for (Int32 i = 46000; i < ushort.MaxValue; i++)
            {
                if (!ports.Contains(i))
                    return i;
            }

            return 0;
        }
    }
}
