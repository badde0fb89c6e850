// Stands in for UV.Url: a URL string that query parameters can be added to.
using System;

namespace UV
{
    public class Url
    {
        string url;

        public Url(string url)
        {
            this.url = url;
        }

        public void AddField(string name, string value)
        {
            url += (url.Contains('?') ? "&" : "?") + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value ?? string.Empty);
        }

        public override string ToString()
        {
            return url;
        }

        public static implicit operator Url(string url)
        {
            return new Url(url);
        }

        public static implicit operator string(Url url)
        {
            return url.url;
        }
    }
}
