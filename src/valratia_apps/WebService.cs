/*
 * Two paths share one HttpClient and one disposal token. The blocking methods call invoke directly
 * on the caller's thread, so failures and cancellation surface as exceptions there. The XxxAsync
 * methods go through invokeAsync. It registers a cancellation source in _pending under the
 * userState key and runs the same invoke on the thread pool. It then drops and disposes that
 * source and hands result, error and cancel flag to a lambda that builds the matching
 * WebServiceCompletedEventArgs and raises the event. _pending is touched only under a lock on
 * itself, by invokeAsync and CancelAsync.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

namespace ARC.valratia_apps
{
    /// <summary>
    /// Client of the cloud web service over the plain HTTP-POST binding. Each operation POSTs its
    /// arguments as form fields (application/x-www-form-urlencoded; an array as one field per item,
    /// bools as true/false, enums by name) to &lt;cloud base&gt;/WS/WebService.asmx/&lt;Operation&gt;
    /// and reads the XML-serialised result, whose root element is named after the result type
    /// (&lt;boolean&gt;, &lt;string&gt;, &lt;ArrayOfInt&gt;, &lt;EZBuilderFileInfoV4&gt;...), all in the
    /// XML namespace http://tempuri.org/. A failed call answers with a non-success status and its
    /// message as plain text. The cloud base is the CloudAddress setting.
    /// XxxAsync runs in the background and raises XxxCompleted on the caller's
    /// SynchronizationContext (on the thread pool when there is none). CancelAsync(userState) makes
    /// the calls started with that userState report Cancelled; Dispose cancels every call still
    /// running.
    /// </summary>
    public class WebService : IDisposable
    {
        /// <summary>
        /// Given to XmlSerializer as the default namespace, so the result's root and child elements
        /// are matched only in this namespace; a reply in another namespace fails to deserialize
        /// and is reported like any other error.
        /// </summary>
        const string NAMESPACE = "http://tempuri.org/";

        /// <summary>
        /// Shared by every call. After Dispose, a new call fails when it tries to send, because the
        /// client is disposed.
        /// </summary>
        readonly HttpClient _client = new HttpClient();
        /// <summary>
        /// Its token goes straight to the blocking calls and is linked into each async call's own
        /// source, so one Cancel in Dispose reaches both kinds.
        /// </summary>
        readonly CancellationTokenSource _disposed = new CancellationTokenSource();
        /// <summary>
        /// A list rather than a dictionary because several running calls may share one userState,
        /// null included. An entry lives from the start of its async call until its background work
        /// finishes.
        /// </summary>
        readonly List<KeyValuePair<object, CancellationTokenSource>> _pending = new List<KeyValuePair<object, CancellationTokenSource>>();

        public event AddUserV2CompletedEventHandler AddUserV2Completed;
        public event GetCountryListCompletedEventHandler GetCountryListCompleted;
        public event GetEZBuilderCategoryListCompletedEventHandler GetEZBuilderCategoryListCompleted;
        public event GetEZBuilderCustomerListV2CompletedEventHandler GetEZBuilderCustomerListV2Completed;
        public event GetEZBuilderFileInfoV4CompletedEventHandler GetEZBuilderFileInfoV4Completed;
        public event GetEZBuilderFileListV4CompletedEventHandler GetEZBuilderFileListV4Completed;
        public event GetServoProfileListV2CompletedEventHandler GetServoProfileListV2Completed;
        public event GetWebAuthGuidCompletedEventHandler GetWebAuthGuidCompleted;
        public event VerifyUserV2CompletedEventHandler VerifyUserV2Completed;

        /// <summary>
        /// Blocks until the reply is read; a failed call throws its Exception here instead of
        /// reporting through an event.
        /// </summary>
        public EZBuilderServoProfile[] GetServoProfileListV2(string authGuid)
        {
            return invoke<EZBuilderServoProfile[]>("GetServoProfileListV2", _disposed.Token, ("authGuid", authGuid));
        }

        /// <summary>
        /// The id goes out in invariant culture, so id 12 is sent as the field id=12.
        /// </summary>
        public string GetServoProfileV2(string authGuid, int id)
        {
            return invoke<string>("GetServoProfileV2", _disposed.Token, ("authGuid", authGuid), ("id", id));
        }

        /// <summary>
        /// With no handler attached to AddUserV2Completed, the result is dropped; the same holds
        /// for every XxxAsync method.
        /// </summary>
        public void AddUserV2Async(string email, string fullName, string password, int countryId, string username, object userState)
        {
            invokeAsync<string>("AddUserV2", userState, (r, e, c) => AddUserV2Completed?.Invoke(this, new AddUserV2CompletedEventArgs(r, e, c, userState)),
                ("email", email), ("fullName", fullName), ("password", password), ("countryId", countryId), ("username", username));
        }

        public void GetCountryListAsync(object userState)
        {
            invokeAsync<CountryCls[]>("GetCountryList", userState, (r, e, c) => GetCountryListCompleted?.Invoke(this, new GetCountryListCompletedEventArgs(r, e, c, userState)));
        }

        public void GetEZBuilderCategoryListAsync(object userState)
        {
            invokeAsync<EZBuilderCategoryInfo[]>("GetEZBuilderCategoryList", userState, (r, e, c) => GetEZBuilderCategoryListCompleted?.Invoke(this, new GetEZBuilderCategoryListCompletedEventArgs(r, e, c, userState)));
        }

        public void GetEZBuilderCustomerListV2Async(string authGuid, object userState)
        {
            invokeAsync<EZBuilderCustomerV3[]>("GetEZBuilderCustomerListV2", userState, (r, e, c) => GetEZBuilderCustomerListV2Completed?.Invoke(this, new GetEZBuilderCustomerListV2CompletedEventArgs(r, e, c, userState)),
                ("authGuid", authGuid));
        }

        public void GetEZBuilderFileInfoV4Async(string authGuid, int id, object userState)
        {
            invokeAsync<EZBuilderFileInfoV4>("GetEZBuilderFileInfoV4", userState, (r, e, c) => GetEZBuilderFileInfoV4Completed?.Invoke(this, new GetEZBuilderFileInfoV4CompletedEventArgs(r, e, c, userState)),
                ("authGuid", authGuid), ("id", id));
        }

        /// <summary>
        /// categoryIds {3, 7} becomes two fields, categoryIds=3 and categoryIds=7; an empty array
        /// sends no categoryIds field at all. sortType Downloads is sent as the text Downloads.
        /// </summary>
        public void GetEZBuilderFileListV4Async(string authGuid, int[] categoryIds, bool publicOnly, FileSortTypeEnum sortType, FileSortDirectionEnum sortDirection, int customerId, string searchText, bool isCertified, bool isRevolution, bool isMobile, object userState)
        {
            invokeAsync<int[]>("GetEZBuilderFileListV4", userState, (r, e, c) => GetEZBuilderFileListV4Completed?.Invoke(this, new GetEZBuilderFileListV4CompletedEventArgs(r, e, c, userState)),
                ("authGuid", authGuid), ("categoryIds", categoryIds), ("publicOnly", publicOnly), ("sortType", sortType), ("sortDirection", sortDirection),
                ("customerId", customerId), ("searchText", searchText), ("isCertified", isCertified), ("isRevolution", isRevolution), ("isMobile", isMobile));
        }

        public void GetServoProfileListV2Async(string authGuid, object userState)
        {
            invokeAsync<EZBuilderServoProfile[]>("GetServoProfileListV2", userState, (r, e, c) => GetServoProfileListV2Completed?.Invoke(this, new GetServoProfileListV2CompletedEventArgs(r, e, c, userState)),
                ("authGuid", authGuid));
        }

        /// <summary>
        /// The call is keyed under a null userState, so only CancelAsync(null) reaches it, and that
        /// also cancels every other running call started with null.
        /// </summary>
        public void GetWebAuthGuidAsync(string email, string password)
        {
            invokeAsync<string>("GetWebAuthGuid", null, (r, e, c) => GetWebAuthGuidCompleted?.Invoke(this, new GetWebAuthGuidCompletedEventArgs(r, e, c, null)),
                ("email", email), ("password", password));
        }

        /// <summary>
        /// Uses a null userState, which shares the null key with GetWebAuthGuidAsync.
        /// </summary>
        public void VerifyUserV2Async(string authGuid)
        {
            VerifyUserV2Async(authGuid, null);
        }

        public void VerifyUserV2Async(string authGuid, object userState)
        {
            invokeAsync<bool>("VerifyUserV2", userState, (r, e, c) => VerifyUserV2Completed?.Invoke(this, new VerifyUserV2CompletedEventArgs(r, e, c, userState)),
                ("authGuid", authGuid));
        }

        /// <summary>
        /// Keys are compared with object.Equals, so equal strings or boxed numbers match even when
        /// they are different instances. An unknown key does nothing. Cancel only requests a stop;
        /// the call still raises its Completed event, with Cancelled set.
        /// </summary>
        public void CancelAsync(object userState)
        {
            lock (_pending)
                foreach (var call in _pending)
                    if (Equals(call.Key, userState))
                        call.Value.Cancel();
        }

        /// <summary>
        /// Cancels before disposing the client, so running async calls see a cancelled token and
        /// report Cancelled rather than a disposal error.
        /// </summary>
        public void Dispose()
        {
            _disposed.Cancel();
            _client.Dispose();
        }

        /// <summary>
        /// Shared by both paths: it builds the form, POSTs it, and either throws or returns the
        /// deserialised T on the calling thread.
        /// </summary>
        T invoke<T>(string operation, CancellationToken token, params (string Name, object Value)[] fields)
        {
            var form = new List<KeyValuePair<string, string>>();
            // A null value is not an Array, so it is sent as one field with empty text, because
            // Convert.ToString gives string.Empty for null. Bools use XmlConvert to send
            // true/false, where Convert would give True/False. Everything else is formatted in
            // invariant culture so numbers do not depend on the device locale.
            foreach (var field in fields)
                foreach (object value in field.Value is Array array ? array : new[] { field.Value })
                    form.Add(new KeyValuePair<string, string>(field.Name, value is bool b ? XmlConvert.ToString(b) : Convert.ToString(value, CultureInfo.InvariantCulture)));

            // The setting is read on every call, so a change applies to the next request.
            // TrimEnd('/') makes a base with or without a trailing slash give the same URL.
            string url = Common.GetRegistryEntry(Constants.RegistryKeys.CloudAddress, "https://admin.cloudservice.example").TrimEnd('/') + "/WS/WebService.asmx/" + operation;

            // The token is passed to both sending and reading, so a cancel or Dispose can
            // interrupt either step with an OperationCanceledException.
            using (var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form) })
            using (var response = _client.Send(request, token))
            using (var stream = response.Content.ReadAsStream(token))
            {
                if (!response.IsSuccessStatusCode)
                {
                    // The error body is read as plain text and trimmed. If nothing is left, the
                    // message falls back to the status code and reason, for example "500 Internal
                    // Server Error".
                    string message = new StreamReader(stream).ReadToEnd().Trim();
                    throw new Exception(message != string.Empty ? message : (int)response.StatusCode + " " + response.ReasonPhrase);
                }

                // A new serializer is built per call. A root element that does not match T, for
                // example <string> where bool is expected, throws InvalidOperationException.
                return (T)new XmlSerializer(typeof(T), NAMESPACE).Deserialize(stream);
            }
        }

        /// <summary>
        /// Returns at once. The completed callback receives (result, error, cancelled) and is
        /// responsible for raising the right event.
        /// </summary>
        void invokeAsync<T>(string operation, object userState, Action<T, Exception, bool> completed, params (string, object)[] fields)
        {
            // The linked source is cancelled either by CancelAsync for this entry or by Dispose.
            // It is added before the task starts, so CancelAsync issued right after the XxxAsync
            // call returns already finds it.
            var call = new KeyValuePair<object, CancellationTokenSource>(userState, CancellationTokenSource.CreateLinkedTokenSource(_disposed.Token));
            lock (_pending)
                _pending.Add(call);

            // Captures the caller's SynchronizationContext for the Completed event.
            AsyncOperation asyncOperation = AsyncOperationManager.CreateOperation(userState);

            // invoke blocks one pool thread for the whole request and reply.
            Task.Run(() =>
            {
                // On failure, cancellation or a deserialization error, result stays default(T).
                // Handlers never see it, because Result throws in those cases.
                T result = default(T);
                Exception error = null;
                try
                {
                    // Every exception is caught, including OperationCanceledException from a
                    // cancelled token, so nothing escapes the task.
                    result = invoke<T>(operation, call.Value.Token, fields);
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                // The entry is removed under the lock before the source is disposed, so
                // CancelAsync never calls Cancel on a disposed source.
                lock (_pending)
                    _pending.Remove(call);
                // If cancellation was requested at any point, the call counts as cancelled even
                // when invoke had already succeeded. The error is then passed as null, so
                // Cancelled is set with no Error.
                bool cancelled = call.Value.IsCancellationRequested;
                // Disposing also detaches the link from _disposed, so finished calls leave nothing
                // registered on it.
                call.Value.Dispose();

                // Posts the callback to the context captured at the start, or the thread pool when
                // there was none, and ends the AsyncOperation; the event is raised there.
                asyncOperation.PostOperationCompleted(_ => completed(result, cancelled ? null : error, cancelled), null);
            });
        }
    }

    /// <summary>
    /// Result throws, as AsyncCompletedEventArgs does, when the call failed or was cancelled.
    /// </summary>
    public class WebServiceCompletedEventArgs<T>(T result, Exception error, bool cancelled, object userState) : AsyncCompletedEventArgs(error, cancelled, userState)
    {
        public T Result
        {
            get
            {
                // When Error is set this throws a TargetInvocationException with the error as its
                // inner exception; when only Cancelled is set it throws InvalidOperationException.
                // Handlers should check Error and Cancelled first.
                RaiseExceptionIfNecessary();
                return result;
            }
        }
    }

    /// <summary>
    /// Each class only fixes T for one operation and forwards its arguments; AddUserV2 and
    /// GetWebAuthGuid both carry a string.
    /// </summary>
    public class AddUserV2CompletedEventArgs(string result, Exception error, bool cancelled, object userState) : WebServiceCompletedEventArgs<string>(result, error, cancelled, userState);
    public class GetCountryListCompletedEventArgs(CountryCls[] result, Exception error, bool cancelled, object userState) : WebServiceCompletedEventArgs<CountryCls[]>(result, error, cancelled, userState);
    public class GetEZBuilderCategoryListCompletedEventArgs(EZBuilderCategoryInfo[] result, Exception error, bool cancelled, object userState) : WebServiceCompletedEventArgs<EZBuilderCategoryInfo[]>(result, error, cancelled, userState);
    public class GetEZBuilderCustomerListV2CompletedEventArgs(EZBuilderCustomerV3[] result, Exception error, bool cancelled, object userState) : WebServiceCompletedEventArgs<EZBuilderCustomerV3[]>(result, error, cancelled, userState);
    public class GetEZBuilderFileInfoV4CompletedEventArgs(EZBuilderFileInfoV4 result, Exception error, bool cancelled, object userState) : WebServiceCompletedEventArgs<EZBuilderFileInfoV4>(result, error, cancelled, userState);
    public class GetEZBuilderFileListV4CompletedEventArgs(int[] result, Exception error, bool cancelled, object userState) : WebServiceCompletedEventArgs<int[]>(result, error, cancelled, userState);
    public class GetServoProfileListV2CompletedEventArgs(EZBuilderServoProfile[] result, Exception error, bool cancelled, object userState) : WebServiceCompletedEventArgs<EZBuilderServoProfile[]>(result, error, cancelled, userState);
    public class GetWebAuthGuidCompletedEventArgs(string result, Exception error, bool cancelled, object userState) : WebServiceCompletedEventArgs<string>(result, error, cancelled, userState);
    public class VerifyUserV2CompletedEventArgs(bool result, Exception error, bool cancelled, object userState) : WebServiceCompletedEventArgs<bool>(result, error, cancelled, userState);

    /// <summary>
    /// Handlers receive the WebService as sender and run on the thread chosen when their call
    /// started.
    /// </summary>
    public delegate void AddUserV2CompletedEventHandler(object sender, AddUserV2CompletedEventArgs e);
    public delegate void GetCountryListCompletedEventHandler(object sender, GetCountryListCompletedEventArgs e);
    public delegate void GetEZBuilderCategoryListCompletedEventHandler(object sender, GetEZBuilderCategoryListCompletedEventArgs e);
    public delegate void GetEZBuilderCustomerListV2CompletedEventHandler(object sender, GetEZBuilderCustomerListV2CompletedEventArgs e);
    public delegate void GetEZBuilderFileInfoV4CompletedEventHandler(object sender, GetEZBuilderFileInfoV4CompletedEventArgs e);
    public delegate void GetEZBuilderFileListV4CompletedEventHandler(object sender, GetEZBuilderFileListV4CompletedEventArgs e);
    public delegate void GetServoProfileListV2CompletedEventHandler(object sender, GetServoProfileListV2CompletedEventArgs e);
    public delegate void GetWebAuthGuidCompletedEventHandler(object sender, GetWebAuthGuidCompletedEventArgs e);
    public delegate void VerifyUserV2CompletedEventHandler(object sender, VerifyUserV2CompletedEventArgs e);
}
