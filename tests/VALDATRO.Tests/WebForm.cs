using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;

namespace VALDATRO.Tests
{
    // A page of the host site (stubs/HostSite/start.sh) as a browser holds it: posting back sends its fields.
    internal sealed class WebForm
    {
        internal const string Site = "http://127.0.0.1:8380/";
        internal static readonly HttpClient Client = new HttpClient();
        private readonly string url;

        internal WebForm(string page)
        {
            this.url = Site + page;
            this.Html = Client.GetStringAsync(this.url).Result;
        }

        internal string Html { get; private set; }

        // The form field name of the control whose id ends the name, or of the button with that text.
        internal string Name(string idOrText)
        {
            return Regex.Match(this.Html, "name=\"((?:[^\"]*\\$)?" + idOrText + ")\"|name=\"([^\"]+)\" value=\"" + idOrText + "\"").Groups.Cast<Group>().Skip(1).First(g => g.Success).Value;
        }

        internal WebForm Click(string buttonText)
        {
            return this.Submit(new Dictionary<string, string> { { this.Name(buttonText), buttonText } });
        }

        internal WebForm Select(string id, string value)
        {
            return this.Submit(new Dictionary<string, string> { { this.Name(id), value }, { "__EVENTTARGET", this.Name(id) } });
        }

        internal WebForm Submit(IDictionary<string, string> values, string fileName = null, string fileContent = null)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match hidden in Regex.Matches(this.Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                fields[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            }
            foreach (Match select in Regex.Matches(this.Html, "<select name=\"([^\"]+)\"[\\s\\S]*?</select>"))
            {
                fields[select.Groups[1].Value] = WebUtility.HtmlDecode(Regex.Match(select.Value, "<option selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value);
            }
            foreach (Match textArea in Regex.Matches(this.Html, "<textarea name=\"([^\"]+)\"[^>]*>\\n?([\\s\\S]*?)</textarea>"))
            {
                fields[textArea.Groups[1].Value] = WebUtility.HtmlDecode(textArea.Groups[2].Value);
            }
            MultipartFormDataContent form = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in fields)
            {
                form.Add(new StringContent(values.ContainsKey(field.Key) ? values[field.Key] : field.Value), field.Key);
            }
            foreach (KeyValuePair<string, string> value in values)
            {
                if (!fields.ContainsKey(value.Key))
                {
                    form.Add(new StringContent(value.Value), value.Key);
                }
            }
            if (fileName != null)
            {
                // As a browser sends it: an empty part with an empty file name when no file is chosen.
                ByteArrayContent file = new ByteArrayContent(Encoding.UTF8.GetBytes(fileContent));
                // The file part's name and file name are quoted by hand because
                // ContentDispositionHeaderValue writes them as given, and the server matches the
                // part by the File1 input's full name.
                file.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"" + this.Name("File1") + "\"", FileName = "\"" + fileName + "\"" };
                form.Add(file);
            }
            HttpResponseMessage response = Client.PostAsync(this.url, form).Result;
            this.Html = response.Content.ReadAsStringAsync().Result;
            return this;
        }
    }
}
