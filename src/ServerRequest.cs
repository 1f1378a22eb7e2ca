/*
 * Base of every server call. A subclass sets _url to a relative path, calls InitializeParams to
 * prefix the shared root and create the parameter table, and then adds parameters. GetPostData
 * turns those parameters into a signed form body.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using Procurios.Public;
using UnityEngine;

public abstract class ServerRequest {
	public static string WEB_SUFFIX = "/";
	public static string WEB_PREFIX = "http://";
	public bool Blockable {
		get { return _blockable; }
	}

	protected bool _blockable = false;

	public static string INIT_SERVER_ROOT;

	public static string CURRENT_SERVER_ROOT;

	public string subUrl;

	/// <summary>
	/// Shared by all requests; md5 resets the builder before each use.
	/// </summary>
	private static MD5 __md5Hasher = new MD5CryptoServiceProvider();
	private static StringBuilder __stringBuilder = new StringBuilder();
	protected string _url;
	protected Hashtable _parameters;
	protected string _encodeSalt;

	public abstract ServerResponse GetResponseInstance();

	virtual protected void InitializeParams() {
		subUrl = _url;
		// The root is read now, so a later change of root does not affect this request.
		_url = CURRENT_SERVER_ROOT + _url;
		_encodeSalt = ServerMethods.DATA_SALT;
		_parameters = new Hashtable();
	}

	virtual public byte[] GetPostData() {
		WWWForm postData = new WWWForm();
		Debug.Log("Sending JSON to server: " + _url);
		string jsonBase64Str = jsonAndBase64(_parameters);
		postData.AddField(RequestKeys.FORM_PARAMS_KEY, jsonBase64Str);
		// The signature is the MD5 of the Base64 text plus the data salt, so any change to the
		// parameters changes it.
		postData.AddField(RequestKeys.FORM_SNSIG_KEY, md5(jsonBase64Str + ServerMethods.DATA_SALT));
		return postData.data;
	}

	protected string jsonAndBase64(Hashtable sourceParams) {
		string jsonString = JSON.JsonEncode(sourceParams);
		return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(jsonString));
	}

	protected string md5(string source) {
		byte[] data = __md5Hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(source));
		__stringBuilder.Length = 0;
		for (int i = 0; i < data.Length; i++) {
			// Two lowercase hex digits per byte, so 16 bytes become 32 characters.
			__stringBuilder.Append(data[i].ToString("x2"));
		}
		return __stringBuilder.ToString();
	}

	public string GetUrl() {
		return _url;
	}

}
