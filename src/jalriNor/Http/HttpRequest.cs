/*
 * Plain data containers for an HTTP exchange, with no sending logic of their own: HttpRequest
 * gathers the target, credentials, body, upload path and the callbacks to run on completion, and
 * HttpResponse holds the reply as text, bytes, a JSON object or a Unity form. RequestCompleteType
 * and RequestMethod are enum choices carried on the request. Each dictionary property wraps a
 * private field that starts empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace jalriNor.Http
{
	//POST请求结束的操作
	public delegate void RespDelegate(System.Net.HttpWebResponse resp);

	//POST请求结束的操作
	public delegate void RequestCompletedDelegate(object result);

	public enum RequestCompleteType
	{ 
		StringType,
		BinaryType,
		WWW_JsonType,
		JsonType,
	}

	public enum RequestMethod
	{ 
		Get,
		Post,
	}

	//请求的封装类
	public class HttpRequest
	{
		public string ip;
		public string uri;

		RequestMethod method_;
		public RequestMethod method
		{ 
			get
			{
				return method_;
			}
			set
			{ 
				method_ = value;
			}
		}

		public string serverName;
		public int port;
		public string userName;
		public string password;

		public RequestCompleteType completeType;
		//主要用于上传图片
		public string filePath;
		public bool isSavedFile;
		public bool isSavedFileGivenPath;

		public string reqString;

		public RequestCompletedDelegate requestDelegate;
		public RespDelegate respDelegate;

		/// <summary>
		/// The setter stores the given dictionary reference rather than copying it, so later
		/// changes by the caller show through. The same holds for headers_ and forms_.
		/// </summary>
		Dictionary<string, string> cookies_ = new Dictionary<string, string>();
		public Dictionary<string, string> cookies
		{ 
			get
			{
				return cookies_;
			}
			set
			{ 
				cookies_ = value;
			}
		}

		Dictionary<string, string> headers_ = new Dictionary<string, string>();
		public Dictionary<string, string> headers
		{ 
			get
			{
				return headers_;
			}
			set
			{ 
				headers_ = value;
			}
		}

		Dictionary<string, string> forms_ = new Dictionary<string, string>();
		public Dictionary<string, string> forms
		{ 
			get
			{
				return forms_;
			}
			set
			{ 
				forms_ = value;
			}
		}

	}
	//回应的封装类
	public class HttpResponse
	{
		public string respString;

		/// <summary>
		/// Uses the same empty-at-start, replace-on-set pattern as the request's dictionaries.
		/// </summary>
		Dictionary<string, string> cookies_ = new Dictionary<string, string>();
		public Dictionary<string, string> cookies
		{ 
			get
			{
				return cookies_;
			}
			set
			{ 
				cookies_ = value;
			}
		}

		Dictionary<string, string> headers_ = new Dictionary<string, string>();
		public Dictionary<string, string> headers
		{ 
			get
			{
				return headers_;
			}
			set
			{ 
				headers_ = value;
			}
		}

		Dictionary<string, string> forms_ = new Dictionary<string, string>();
		public Dictionary<string, string> forms
		{ 
			get
			{
				return forms_;
			}
			set
			{ 
				forms_ = value;
			}
		}
		public byte[] binaries;

		/// <summary>
		/// Typed as object, so readers must cast it to whatever the JSON was parsed into.
		/// </summary>
		public System.Object jsonData;

		public WWWForm formFromServer;
	}

}
