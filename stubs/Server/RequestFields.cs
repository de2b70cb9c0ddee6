// Stand-in for the servers' request parsing: reads the fields a script sends, whatever way the
// engine's web-request stand-in encodes its form (application/x-www-form-urlencoded,
// multipart/form-data or a JSON object), merged with the fields of the query string.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;

namespace LabServer
{
    public static class RequestFields
    {
        public static Dictionary<string, string> Read(HttpListenerRequest request)
        {
            var fields = new Dictionary<string, string>(StringComparer.Ordinal);

            AddUrlEncoded(fields, request.Url.Query.TrimStart('?'));

            if (!request.HasEntityBody)
            {
                return fields;
            }

            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }

            var contentType = request.ContentType ?? "";
            var mediaType = contentType.Split(';')[0].Trim().ToLowerInvariant();

            if (mediaType == "multipart/form-data")
            {
                AddMultipart(fields, body, Parameter(contentType, "boundary"));
            }
            else if (mediaType == "application/json" || mediaType.EndsWith("+json", StringComparison.Ordinal))
            {
                AddJson(fields, body);
            }
            else
            {
                // Unity's WWWForm without files posts url-encoded; an unlabelled body is read the same way.
                AddUrlEncoded(fields, Encoding.UTF8.GetString(body));
            }

            return fields;
        }

        public static string Get(Dictionary<string, string> fields, string name)
        {
            return fields.TryGetValue(name, out var value) ? value : null;
        }

        private static void AddUrlEncoded(Dictionary<string, string> fields, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            foreach (var pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var name = equals < 0 ? pair : pair.Substring(0, equals);
                var value = equals < 0 ? "" : pair.Substring(equals + 1);
                fields[WebUtility.UrlDecode(name)] = WebUtility.UrlDecode(value);
            }
        }

        private static void AddJson(Dictionary<string, string> fields, byte[] body)
        {
            using var document = JsonDocument.Parse(body);
            if (document.RootElement.ValueKind != JsonValueKind.Object)
            {
                return;
            }

            foreach (var property in document.RootElement.EnumerateObject())
            {
                fields[property.Name] = property.Value.ValueKind == JsonValueKind.String
                    ? property.Value.GetString()
                    : property.Value.GetRawText();
            }
        }

        private static void AddMultipart(Dictionary<string, string> fields, byte[] body, string boundary)
        {
            if (string.IsNullOrEmpty(boundary))
            {
                return;
            }

            // Form fields are text; Latin-1 keeps every byte, so the parts can be cut as strings and
            // their values turned back into bytes to be read as UTF-8.
            var latin1 = Encoding.Latin1;
            var text = latin1.GetString(body);
            var delimiter = "--" + boundary;

            foreach (var rawPart in text.Split(delimiter))
            {
                var part = rawPart;
                if (part.StartsWith("--", StringComparison.Ordinal))
                {
                    break;
                }

                if (part.StartsWith("\r\n", StringComparison.Ordinal))
                {
                    part = part.Substring(2);
                }

                if (part.EndsWith("\r\n", StringComparison.Ordinal))
                {
                    part = part.Substring(0, part.Length - 2);
                }

                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0)
                {
                    continue;
                }

                string name = null;
                foreach (var header in part.Substring(0, headerEnd).Split("\r\n"))
                {
                    if (header.StartsWith("Content-Disposition:", StringComparison.OrdinalIgnoreCase))
                    {
                        name = Parameter(header, "name");
                    }
                }

                if (name == null)
                {
                    continue;
                }

                var value = part.Substring(headerEnd + 4);
                fields[name] = Encoding.UTF8.GetString(latin1.GetBytes(value));
            }
        }

        /// <summary>Reads `name=value` or `name="value"` from a header such as Content-Type.</summary>
        private static string Parameter(string header, string name)
        {
            foreach (var piece in header.Split(';'))
            {
                var trimmed = piece.Trim();
                if (!trimmed.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var value = trimmed.Substring(name.Length + 1);
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                {
                    value = value.Substring(1, value.Length - 2);
                }

                return value;
            }

            return null;
        }
    }
}
