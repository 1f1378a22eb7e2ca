/*
 * Shared constants for server calls: social network codes, the two salts used in request
 * signatures, and the path of the guest login file.
 */
using UnityEngine;

public class ServerMethods {
	public const string FB_KEY_VALUE = "fb";
	public const string VK_KEY_VALUE = "vk";
	public const string OK_KEY_VALUE = "ok";
	public const string MM_KEY_VALUE = "mm";

	public const string AUTH_SALT = "AUTH_SALT_PLACEHOLDER";
	public const string DATA_SALT = "DATA_SALT_PLACEHOLDER";

	/// <summary>
	/// A path under persistent data, written for guests by LoginResponse and read by LoginRequest.
	/// </summary>
	public static string GetLoginFileName() {
		return Application.persistentDataPath + "/loginData";
	}

	public static string GetSNStringValue(SocialType sn) {
		switch (sn) {
		case SocialType.FB:
			return FB_KEY_VALUE;
		case SocialType.VK:
			return VK_KEY_VALUE;
		case SocialType.OK:
			return OK_KEY_VALUE;
		case SocialType.MM:
			return MM_KEY_VALUE;
		default:
			return string.Empty;
		}
	}
}
