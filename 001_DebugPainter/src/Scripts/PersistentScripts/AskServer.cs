using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Velverix.Utilities;

namespace Velverix.Utilities
{
    /// <summary>
    /// Static front for HTTP calls. Every request runs as a coroutine on one hidden host object,
    /// and callbacks fire once the download finishes, never during the call that starts it.
    /// </summary>
    public class AskServer : MonoBehaviour
    {
        // =============================================================
        // SERVER INSTANCE
        // This makes calling this class easier.
        // =============================================================

        private static AskServer s_instance = null;
        private static AskServer Instance
        {
            get
            {
                if (s_instance == null)
                {
                    // The host is created lazily on first use. DontDestroyOnLoad keeps requests
                    // that are still running alive across scene loads. If the host is destroyed
                    // anyway, Unity's null check makes the next call build a new one.
                    s_instance = new GameObject("AskServer").AddComponent<AskServer>();
                    DontDestroyOnLoad(s_instance.gameObject);
                }
                return s_instance;
            }
        }

        // =============================================================
        // PROPERTIES
        // =============================================================

        // The server/api to ask as url.
        public static string BaseUrl
        { get; set; }

        // Basic Http authorization username. (Case Sensitive)
        public static string Username
        { get; set; }

        // Basic Http authorization password. (Case Sensitive)
        public static string Password
        { get; set; }

        // =============================================================
        // CLASSES
        // =============================================================

        private struct RequestData
        {
            public string m_url;
            public bool m_includeLogin;

            public RequestData(string url, bool includeLogin)
            {
                m_url = url;
                m_includeLogin = includeLogin;
            }
        }

        // =============================================================
        // FUNCTIONS INTERNAL
        //  used publically
        // =============================================================

        private static string GetFullURL(string targetUrl)
        {
            // Append '/' to work url, if not already done.
            string fullURL = BaseUrl;
            // BaseUrl must be set first, because a null value throws here. A slash is added only
            // when the base ends in neither '/' nor '\\', so "api" + "game_settings" gives
            // "api/game_settings". An empty base returns targetUrl unchanged.
            if (fullURL.Length > 0 && fullURL[fullURL.Length - 1] != '/' && fullURL[fullURL.Length - 1] != '\\')
            {
                fullURL += "/";
            }
            return fullURL + targetUrl;
        }

        /// <summary>
        /// Chooses the request kind. With no form and no login it is a plain GET. Any form, or a
        /// login, makes it a POST with the form data.
        /// </summary>
        private static WWW CreateWWWCall(string url, WWWForm form, bool includeLogin)
        {
            // Attach auth header
            if (includeLogin && form == null)
            {
                // The auth header can only travel with posted data, so a login forces an empty
                // form and turns the request into a POST.
                form = new WWWForm();
            }

            WWW www = null;

            if (form != null)
            {
                // adding random value to http data to make sure we don't got a cached data back
                form.AddField("cache", Mathf.FloorToInt(UnityEngine.Random.value * 1000000000));

                if (includeLogin)
                {
                    // These are the form's own headers, which include its content type, so the
                    // server can still parse the body once Authorization is added.
                    var headers = form.headers;
                    // Basic auth is Base64 of ASCII "Username:Password". A null part adds nothing
                    // to the string, and non-ASCII characters do not survive the ASCII encoding.
                    headers["Authorization"] = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(Username + ":" + Password));
                    www = new WWW(url, form.data, headers);
                }
                else
                {
                    www = new WWW(url, form);
                }
            }
            else
            {
                www = new WWW(url);
            }

            return www;
        }

        /// <summary>
        /// Returns true for any transport or HTTP error. With no onError the error goes nowhere,
        /// unlike the JSON paths, which fall back to Debug.LogError.
        /// </summary>
        private static bool CheckForErrors(WWW www, System.Action<string> onError)
        {
            // Check for a error response!
            if (!string.IsNullOrEmpty(www.error))
            {
                if (onError != null)
                {
                    onError("(Velverix) RequestJSON: Error response from: " + www.url + ", error: " + www.error);
                }
                return true;
            }
            return false;
        }

        private static void HandleJSONResponse(WWW www, object json, System.Action<Dictionary<string, object>> onResponse, System.Action<string> onError)
        {
            // Convert string result to a json dictionary and call call back!
            // If any other object is parsed -  error.
            Dictionary<string, object> dict = json as Dictionary<string, object>;

            // Only a top-level JSON object is accepted. An array, a bare value or text that fails
            // to parse lands here, and the raw body goes into the message.
            if (dict == null)
            {
                string error = "(Velverix) RequestJSON: Invalid JSON from: " + www.url + ", error: " + www.text;

                if (onError != null)
                {
                    onError(error);
                }
                else
                {
                    Debug.LogError(error);
                }
                return;
            }

            // Check for error string inside json object
            if (dict.ContainsKey("error"))
            {
                string error = "(Velverix) RequestJSON: Error response from: " + www.url + ", error: " + dict["error"].ToString();

                if (onError != null)
                {
                    onError(error);
                }
                else
                {
                    Debug.LogError(error);
                }
                return;
            }

            if (onResponse != null)
            {
                onResponse(dict);
            }
        }

        /// <summary>
        /// Form layout for lists: "arrayCount" plus one "json&lt;i&gt;" field per item. For two
        /// items that is arrayCount=2, json0, json1. An empty list sends only arrayCount=0.
        /// </summary>
        private static WWWForm CreateWWWForm<T>(List<T> dataList, System.Action<string> onError)
        {
            // Prepare the form, add array count for serialization
            WWWForm form = new WWWForm();
            form.AddField("arrayCount", dataList.Count);

            // Prepare to convert data to a table.
            Dictionary<string, object> table = null;

            // Convert data to table and serialize it as json.
            for (int i = 0; i < dataList.Count; i++)
            {
                // One item that cannot be converted aborts the whole form. The caller gets null,
                // and nothing is sent.
                if (!ExtractTable(dataList[i], out table, onError))
                {
                    return null;
                }
                form.AddField("json" + i, Velverix.Utilities.MiniJSON.Json.Serialize(table));
            }

            return form;
        }

        private static WWWForm CreateWWWForm<T>(T data, System.Action<string> onError)
        {
            // Prepare to convert data to a table.
            Dictionary<string, object> table = null;

            // Convert T to a table
            if (!ExtractTable(data, out table, onError))
            {
                return null;
            }

            // Serialize to a json table and attach it to a form.
            WWWForm form = new WWWForm();
            form.AddField("json", Velverix.Utilities.MiniJSON.Json.Serialize(table));

            return form;
        }

        private static bool ExtractTable<T>(T data, out Dictionary<string, object> table, System.Action<string> onError)
        {
            // Recreate table(have to do this with out) and convert data to it.
            table = new Dictionary<string, object>();
            // The table made on the line before is replaced by the out argument here. On failure
            // the error is reported once and the caller must not send.
            if (!DataFiller.ToDictionary(data, out table, false))
            {
                string error = "(Velverix) Failed to convert data of type: " + typeof(T) + " to table!";

                if (onError != null)
                {
                    onError(error);
                }
                else
                {
                    Debug.LogError(error);
                }
                return false;
            }
            return true;
        }

        // =============================================================
        // ROUTINES INTERNAL
        //  used publically
        // =============================================================

        private static IEnumerator RequestJSONRoutine(string targetUrl, WWWForm form, bool includeLogin, System.Action<Dictionary<string, object>> onResponse, System.Action<string> onError)
        {
            // Perform the web request
            var www = CreateWWWCall(GetFullURL(targetUrl), form, includeLogin);
            yield return www;

            if (CheckForErrors(www, onError))
            {
                yield break;
            }

            // Serailize the result to a Dictionary<string, object> - all other types require more error handling
            HandleJSONResponse(www, Velverix.Utilities.MiniJSON.Json.Deserialize(www.text), onResponse, onError);
        }

        /// <summary>
        /// The response counts as a list when it is an empty array or its first element is an
        /// object. Otherwise it goes through the single-object checks below.
        /// </summary>
        private static IEnumerator RequestJSONRoutine(string targetUrl, WWWForm form, bool includeLogin, System.Action<List<Dictionary<string, object>>> onResponse, System.Action<string> onError)
        {
            // Perform the web request
            var www = CreateWWWCall(GetFullURL(targetUrl), form, includeLogin);
            yield return www;

            if (CheckForErrors(www, onError))
            {
                yield break;
            }

            // Check the result
            object json = Velverix.Utilities.MiniJSON.Json.Deserialize(www.text);
            IList listEntry = json as IList;
            Dictionary<string, object> dictionaryEntry = listEntry != null ? (listEntry.Count > 0 ? listEntry[0] as Dictionary<string, object> : null) : null;

            // Verify if work results in a valid json list result
            if (listEntry != null && (listEntry.Count == 0 || dictionaryEntry != null))
            {
                // This is a valid list result. Create a list of Dictionary items
                List<Dictionary<string, object>> resultList = new List<Dictionary<string, object>>();

                if (listEntry.Count > 0)
                {
                    // Add the first dictionary we found.
                    resultList.Add(dictionaryEntry);

                    // Convert every other list entry to a Dictionary<string, object>
                    for (int i = 1; i < listEntry.Count; i++)
                    {
                        // Later entries that are not objects are logged and skipped, so the list
                        // can hold fewer rows than the array. Only the first entry decides the
                        // response shape.
                        dictionaryEntry = listEntry[i] as Dictionary<string, object>;
                        if (dictionaryEntry != null)
                        {
                            resultList.Add(dictionaryEntry);
                        }
                        else
                        {
                            Debug.LogError("(Velverix) Failed to convert list entry to Dictionary data! Index: " + i);
                        }
                    }
                }

                // Response from the request!
                if (onResponse != null)
                {
                    onResponse(resultList);
                }
                yield break;
            }

            // If send as a single entry assume it's a table result.
            HandleJSONResponse(www, Velverix.Utilities.MiniJSON.Json.Deserialize(www.text),
                delegate (Dictionary<string, object> table)
                {
                    string error = "(Velverix) RequestJSON got Table result from Array request. Use RequestJSON(Dictionary<string, object>) or change web response.";
                    if (onError != null)
                    {
                        onError(error);
                    }
                    else
                    {
                        Debug.LogError(error);
                    }
                }, onError);
        }

        /// <summary>
        /// If targetTexture is given, the image is loaded into it and that same texture is
        /// returned. Otherwise the texture created by the download is returned.
        /// </summary>
        private static IEnumerator RequestImageRoutine(string targetUrl, WWWForm form, bool includeLogin, Texture2D targetTexture, System.Action<Texture2D> onResponse, System.Action<string> onError = null)
        {
            // Perform web request.
            var www = CreateWWWCall(GetFullURL(targetUrl), form, includeLogin);
            yield return www;

            if (CheckForErrors(www, onError))
            {
                yield break;
            }

            // Validate if we have a image.
            if (www.texture == null)
            {
                string error = "(Velverix) RequestImage passed base error check, but still no texture.";

                if (onError != null)
                {
                    onError(error);
                }
                else
                {
                    Debug.LogError(error);
                }
                yield break;
            }

            // if possible, static allocate, else dynamic allocate.
            if (targetTexture != null)
            {
                www.LoadImageIntoTexture(targetTexture);
            }

            if (onResponse != null)
            {
                onResponse(targetTexture != null ? targetTexture : www.texture);
            }
        }

        // =============================================================
        // FUNCTIONS PUBLIC: REQUEST
        // =============================================================
        public static void RequestImage(string targetUrl, WWWForm form, bool includeLogin, Texture2D targetTexture, System.Action<Texture2D> onResponse, System.Action<string> onError = null)
        {
            Instance.StartCoroutine(RequestImageRoutine(targetUrl, form, includeLogin, targetTexture, onResponse, onError));
        }

        // The game's settings rows (game_settings) from the server.
        public static void GetGameSettings(System.Action<List<object>> onResponse, System.Action<string> onError = null)
        {
            // A GET without login. Each row is handed on as an object, so callers must cast rows
            // back to Dictionary<string, object>.
            Request("game_settings", false, (List<Dictionary<string, object>> rows) => onResponse(rows.ConvertAll(row => (object)row)), onError);
        }

        // Stores the game's colour settings (JSON) on the server.
        public static void SetColorSettings(string json, System.Action<bool> onDone, System.Action<string> onError = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("colors", json);
            // The login forces a POST with Basic auth. onDone(true) fires only on a successful
            // object response whose content is ignored. On failure only onError runs, so onDone is
            // never called with false.
            Request("color_settings", form, true, (Dictionary<string, object> response) => onDone(true), onError);
        }

        public static void Request(string targetUrl, WWWForm form, bool includeLogin, System.Action<Dictionary<string, object>> onResponse, System.Action<string> onError = null)
        {
            Instance.StartCoroutine(RequestJSONRoutine(targetUrl, form, includeLogin, onResponse, onError));
        }

        public static void Request(string targetUrl, bool includeLogin, System.Action<Dictionary<string, object>> onResponse, System.Action<string> onError = null)
        {
            Instance.StartCoroutine(RequestJSONRoutine(targetUrl, null, includeLogin, onResponse, onError));
        }

        public static void Request(string targetUrl, WWWForm form, bool includeLogin, System.Action<List<Dictionary<string, object>>> onResponse, System.Action<string> onError = null)
        {
            Instance.StartCoroutine(RequestJSONRoutine(targetUrl, form, includeLogin, onResponse, onError));
        }

        public static void Request(string targetUrl, bool includeLogin, System.Action<List<Dictionary<string, object>>> onResponse, System.Action<string> onError = null)
        {
            Instance.StartCoroutine(RequestJSONRoutine(targetUrl, null, includeLogin, onResponse, onError));
        }

        // Call for a Dictionary<string, object> result but send a T data object.
        public static void Request<T>(string targetUrl, T data, bool includeLogin, System.Action<Dictionary<string, object>> onResponse, System.Action<string> onError = null) where T : new()
        {
            // If the data cannot be converted, no request is made and the error has already been
            // reported.
            WWWForm form = CreateWWWForm<T>(data, onError);
            if (form != null)
            {
                Request(targetUrl, form, includeLogin, onResponse, onError);
            }
        }

        // Call for a Dictionary<string, object> result but without sending data.
        public static void Request<T>(string targetUrl, bool includeLogin, System.Action<Dictionary<string, object>> onResponse, System.Action<string> onError = null) where T : new()
        {
            // The cast picks the overload that takes a WWWForm. T plays no part in this call.
            Request(targetUrl, (WWWForm)null, includeLogin, onResponse, onError);
        }

        // Call for a List<Dictionary<string, object>> result but send a T data object.
        public static void Request<T>(string targetUrl, T data, bool includeLogin, System.Action<List<Dictionary<string, object>>> onResponse, System.Action<string> onError = null) where T : new()
        {
            WWWForm form = CreateWWWForm<T>(data, onError);
            if (form != null)
            {
                Request(targetUrl, form, includeLogin, onResponse, onError);
            }
        }

        // Call for a List<Dictionary<string, object>> result but without sending data.
        public static void Request<T>(string targetUrl, bool includeLogin, System.Action<List<Dictionary<string, object>>> onResponse, System.Action<string> onError = null) where T : new()
        {
            Request(targetUrl, (WWWForm)null, includeLogin, onResponse, onError);
        }

        // Call for a Dictionary<string, object> result, but send a List<T> data object.
        public static void Request<T>(string targetUrl, List<T> dataList, bool includeLogin, System.Action<Dictionary<string, object>> onResponse, System.Action<string> onError = null) where T : new()
        {
            WWWForm form = CreateWWWForm<T>(dataList, onError);
            if (form != null)
            {
                Request(targetUrl, form, includeLogin, onResponse, onError);
            }
        }

        // Call for a List<Dictionary<string, object>> result, but send a List<T> data object.
        public static void Request<T>(string targetUrl, List<T> dataList, bool includeLogin, System.Action<List<Dictionary<string, object>>> onResponse, System.Action<string> onError = null) where T : new()
        {
            WWWForm form = CreateWWWForm<T>(dataList, onError);
            if (form != null)
            {
                Request(targetUrl, form, includeLogin, onResponse, onError);
            }
        }

        // Call for a T output data object, and get the response as a table.
        public static void Request<T>(string targetUrl, WWWForm form, bool includeLogin, System.Action<T> onResponse, System.Action<string> onError = null) where T : new()
        {
            // onResponse runs only when the table fills a new T. A fill failure goes to onError,
            // or to the log when there is none.
            Request(targetUrl, form, includeLogin,
                delegate (Dictionary<string, object> table)
            {
                T data = new T();
                if (DataFiller.Fill(data, table))
                {
                    onResponse(data);
                }
                else
                {
                    string error = "(Velverix) Request<T>(Object) failed to fill object of type: " + data.GetType().ToString();
                    if (onError != null)
                    {
                        onError(error);
                    }
                    else
                    {
                        Debug.LogError(error);
                    }
                }
            }, onError);
        }

        // Call for a T output data object, but without sending data.
        public static void Request<T>(string targetUrl, bool includeLogin, System.Action<T> onResponse, System.Action<string> onError = null) where T : new()
        {
            Request<T>(targetUrl, (WWWForm)null, includeLogin, onResponse, onError);
        }

        // Call for a List<T> output data object, but pass trough work data.
        public static void Request<T>(string targetUrl, WWWForm form, bool includeLogin, System.Action<List<T>> onResponse, System.Action<string> onError = null) where T : new()
        {
            // One row that fails to fill discards the whole list, and onResponse is not called.
            Request(targetUrl, form, includeLogin,
                delegate (List<Dictionary<string, object>> arrayData)
                {
                    List<T> dataList = new List<T>();
                    for (int i = 0; i < arrayData.Count; i++)
                    {
                        T data = new T();
                        if (DataFiller.Fill(data, arrayData[i]))
                        {
                            dataList.Add(data);
                        }
                        else
                        {
                            // Failure back out.
                            string error = "(Velverix) Request<T>(List) failed to fill object of type: " + data.GetType().ToString();
                            if (onError != null)
                            {
                                onError(error);
                            }
                            else
                            {
                                Debug.LogError(error);
                            }
                            return;
                        }
                    }
                    onResponse(dataList);
                }, onError);
        }

        // Call for a List<T> output data object and do not send any output data.
        public static void Request<T>(string targetUrl, bool includeLogin, System.Action<List<T>> onResponse, System.Action<string> onError = null) where T : new()
        {
            Request<T>(targetUrl, (WWWForm)null, includeLogin, onResponse, onError);
        }

        // Call for a R output data object, but send a T input data object.
        public static void Request<T, R>(string targetUrl, T data, bool includeLogin, System.Action<R> onResponse, System.Action<string> onError = null) where T : new() where R : new()
        {
            WWWForm form = CreateWWWForm(data, onError);
            if (form != null)
            {
                Request<R>(targetUrl, form, includeLogin, onResponse, onError);
            }
        }

        // Call for a List<R> output data object, but send a T input data object.
        public static void Request<T, R>(string targetUrl, T data, bool includeLogin, System.Action<List<R>> onResponse, System.Action<string> onError = null) where T : new() where R : new()
        {
            WWWForm form = CreateWWWForm(data, onError);
            if (form != null)
            {
                Request<R>(targetUrl, form, includeLogin, onResponse, onError);
            }
        }

        // Call for a R output data object, but send a List<T> input data object.
        public static void Request<T, R>(string targetUrl, List<T> data, bool includeLogin, System.Action<R> onResponse, System.Action<string> onError = null) where T : new() where R : new()
        {
            // Because data is a List<T>, overload resolution picks the list form builder, so the
            // body carries arrayCount and json<i> fields rather than a single "json" field.
            WWWForm form = CreateWWWForm(data, onError);
            if (form != null)
            {
                Request<R>(targetUrl, form, includeLogin, onResponse, onError);
            }
        }

        // Call for a List<R> output data object, but send a List T input data object.
        public static void Request<T, R>(string targetUrl, List<T> data, bool includeLogin, System.Action<List<R>> onResponse, System.Action<string> onError = null) where T : new() where R : new()
        {
            WWWForm form = CreateWWWForm(data, onError);
            if (form != null)
            {
                Request<R>(targetUrl, form, includeLogin, onResponse, onError);
            }
        }
    }
}
