// Stand-in for the Unity engine's WWW and WWWForm. The request is made at once, in the constructor, with
// HttpClient (which honours http_proxy); a url that is a file path or file:// reads that file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine {
	public class WWW {
		public string text { get; }
		public string error { get; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
		byte[] bytes = new byte[0];

		public WWW (string url) : this(url, (byte[])null) { }
		public WWW (string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW (string url, byte[] postData, Hashtable headers = null) {
			try {
				if (url.StartsWith("file://") || !url.Contains("://")) bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
				else error = Request(url, postData, headers);
			} catch (Exception e) {
				error = e.Message;
			}
			text = Encoding.UTF8.GetString(bytes);
		}

		string Request (string url, byte[] postData, Hashtable headers) {
			using HttpClient client = new HttpClient();
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) request.Content = new ByteArrayContent(postData);
			foreach (DictionaryEntry h in headers ?? new Hashtable())
				if (!request.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value)) request.Content?.Headers.TryAddWithoutValidation((string)h.Key, (string)h.Value);
			HttpResponseMessage response = client.Send(request);
			bytes = response.Content.ReadAsByteArrayAsync().Result;
			foreach (var h in response.Headers.Concat(response.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
			return response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
		}

		// Sized from the PNG header of the body; null when the body is no PNG.
		public Texture2D textureNonReadable {
			get {
				// Only PNG is recognised, so a JPEG body gives null here, while Unity decodes JPEG
				// as well. No pixels are loaded, only the width and height.
				if (bytes.Length < 24 || Encoding.ASCII.GetString(bytes, 1, 3) != "PNG") return null;
				return new Texture2D(BigEndian(16), BigEndian(20));
			}
		}
		int BigEndian (int at) { return bytes[at] << 24 | bytes[at + 1] << 16 | bytes[at + 2] << 8 | bytes[at + 3]; }
	}

	public class WWWForm {
		List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField (string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); } }
		public Hashtable headers { get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}
}
