// Stands in for BestHTTP's HTTPRequest: a real HTTP request over System.Net.Http whose callbacks run on the frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public class HTTPRequest
    {
        List<KeyValuePair<string, string>> fields;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
            : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            CurrentUri = uri;
            MethodType = methodType;
            Callback = callback;
            State = HTTPRequestStates.Initial;
            StreamFragmentSize = 4 * 1024;
        }

        public Uri Uri { get; }

        // The address the answer came from, after any redirect.
        public Uri CurrentUri { get; private set; }

        public HTTPMethods MethodType { get; }

        public OnRequestFinishedDelegate Callback { get; set; }

        public OnDownloadProgressDelegate OnProgress { get; set; }

        public object Tag { get; set; }

        public HTTPRequestStates State { get; private set; }

        public Exception Exception { get; private set; }

        public HTTPResponse Response { get; private set; }

        // Nothing is cached by this stand-in, so the flag changes nothing.
        public bool DisableCache { get; set; }

        public bool UseStreaming { get; set; }

        public int StreamFragmentSize { get; set; }

        public bool EnableTimoutForStreaming { get; set; }

        public void AddField(string fieldName, string value)
        {
            (fields ??= new List<KeyValuePair<string, string>>()).Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void SetHeader(string name, string value)
        {
            headers[name] = value;
        }

        public HTTPRequest Send()
        {
            HTTPUpdateDelegator updater = HTTPUpdateDelegator.Get();
            State = HTTPRequestStates.Queued;
            Task.Run(() => Run(updater));
            return this;
        }

        HttpRequestMessage BuildMessage()
        {
            // Every method other than Post and Put is sent as GET in this stub, whereas BestHTTP
            // also sends Head, Delete and Patch as such.
            HttpMethod method = MethodType == HTTPMethods.Post ? HttpMethod.Post : MethodType == HTTPMethods.Put ? HttpMethod.Put : HttpMethod.Get;
            HttpRequestMessage message = new HttpRequestMessage(method, Uri);
            // Fields go as a url-encoded form, whose Content-Type wins over one given to SetHeader, as the real library's form does.
            if (fields != null)
            {
                message.Content = new FormUrlEncodedContent(fields);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return message;
        }

        async Task Run(HTTPUpdateDelegator updater)
        {
            using CancellationTokenSource timeout = new CancellationTokenSource();
            if (!UseStreaming || EnableTimoutForStreaming)
            {
                timeout.CancelAfter(HTTPManager.RequestTimeout);
            }
            try
            {
                using HttpRequestMessage message = BuildMessage();
                using HttpResponseMessage answer = await HTTPManager.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, timeout.Token);
                Uri finalUri = answer.RequestMessage?.RequestUri ?? Uri;
                HTTPResponse response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase);
                long length = answer.Content.Headers.ContentLength ?? -1;
                using Stream body = await answer.Content.ReadAsStreamAsync(timeout.Token);
                MemoryStream whole = UseStreaming ? null : new MemoryStream();
                int fragmentSize = Math.Max(1, StreamFragmentSize);
                byte[] fragment = new byte[UseStreaming ? fragmentSize : 16 * 1024];
                int filled = 0;
                long downloaded = 0;
                int read;
                while ((read = await body.ReadAsync(fragment, filled, fragment.Length - filled, timeout.Token)) > 0)
                {
                    downloaded += read;
                    long soFar = downloaded;
                    updater.Post(() => Guard(() => OnProgress?.Invoke(this, soFar, length >= 0 ? length : soFar)));
                    if (!UseStreaming)
                    {
                        whole.Write(fragment, 0, read);
                        continue;
                    }
                    filled += read;
                    if (filled == fragment.Length)
                    {
                        byte[] full = fragment;
                        fragment = new byte[fragmentSize];
                        filled = 0;
                        updater.Post(() =>
                        {
                            response.AddStreamedFragment(full);
                            Response = response;
                            State = HTTPRequestStates.Processing;
                            CallCallback(response);
                        });
                    }
                }
                byte[] last = filled > 0 ? fragment[..filled] : null;
                updater.Post(() =>
                {
                    CurrentUri = finalUri;
                    if (UseStreaming)
                    {
                        if (last != null)
                        {
                            response.AddStreamedFragment(last);
                        }
                        response.IsStreamingFinished = true;
                    }
                    else
                    {
                        response.Data = whole.ToArray();
                    }
                    Finish(HTTPRequestStates.Finished, response, null);
                });
            }
            catch (OperationCanceledException) when (timeout.IsCancellationRequested)
            {
                updater.Post(() => Finish(HTTPRequestStates.TimedOut, null, null));
            }
            catch (Exception e) when (e is OperationCanceledException || e.InnerException is TimeoutException)
            {
                updater.Post(() => Finish(HTTPRequestStates.ConnectionTimedOut, null, null));
            }
            catch (Exception e)
            {
                updater.Post(() => Finish(HTTPRequestStates.Error, null, e));
            }
        }

        void Finish(HTTPRequestStates state, HTTPResponse response, Exception exception)
        {
            State = state;
            Exception = exception;
            if (response != null)
            {
                Response = response;
            }
            CallCallback(response);
        }

        void CallCallback(HTTPResponse response)
        {
            Guard(() => Callback?.Invoke(this, response));
        }

        // As in the real library, an exception thrown by a callback is logged and goes no further.
        static void Guard(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
