/*
 * Sends a mail by posting its fields as a form to the url given to Initialize, then logs whether
 * the request failed.
 */
using UnityEngine;
using System.Collections;

namespace Velverix.Utilities
{
    // Sends Logger's mails by posting them as a form to the mail service at the given url.
    public class Mailer : MonoBehaviour
    {
        private string m_url = null;

        public void Initialize(string url)
        {
            // Must be called before SendEmail; the url is used as given.
            m_url = url;
        }

        public void SendEmail(string from, string to, string subject, string body, string attachmentName, string attachment, string mimeType)
        {
            WWWForm form = new WWWForm();
            form.AddField("from", from);
            form.AddField("to", to);
            form.AddField("subject", subject);
            form.AddField("body", body);
            form.AddField("attachmentName", attachmentName);
            form.AddField("attachment", attachment);
            form.AddField("mimeType", mimeType);

            // The request runs as a coroutine on this component, so it stops if the object is
            // destroyed or deactivated before it finishes.
            StartCoroutine(SendRoutine(new WWW(m_url, form)));
        }

        private IEnumerator SendRoutine(WWW www)
        {
            yield return www;

            // Only a request error is logged as a failure. There is no retry.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("(Velverix) Utilities - Failed to send mail to: " + www.url + ", error: " + www.error);
            }
            else
            {
                Debug.Log("(Velverix) Utilities - Mail sent to: " + www.url);
            }
        }
    }
}
