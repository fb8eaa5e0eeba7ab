/*
 * Encrypted PlayerPrefs: each value is written as text, encrypted with AES under a random IV, and
 * kept in PlayerPrefs under its own key as base64. Reading decrypts it back; a missing key, or one
 * that does not hold an encrypted value of the asked type, gives the default passed in.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class NoMathEncryption
	{
	private static readonly byte[] sKey = SHA256.HashData(Encoding.UTF8.GetBytes("NoMathEncryption"));

	public static int GetInt(string inKey, int inDefault)
		{
		int aValue;
		return int.TryParse(Decrypt(inKey, "i"), NumberStyles.Integer, CultureInfo.InvariantCulture, out aValue) ? aValue : inDefault;
		}

	public static float GetFloat(string inKey, float inDefault)
		{
		float aValue;
		return float.TryParse(Decrypt(inKey, "f"), NumberStyles.Float, CultureInfo.InvariantCulture, out aValue) ? aValue : inDefault;
		}

	public static string GetString(string inKey, string inDefault)
		{
		string aValue = Decrypt(inKey, "s");
		return aValue != null ? aValue : inDefault;
		}

	public static void SetInt(string inKey, int inValue)
		{
		Encrypt(inKey, "i", inValue.ToString(CultureInfo.InvariantCulture));
		}

	public static void SetFloat(string inKey, float inValue)
		{
		Encrypt(inKey, "f", inValue.ToString("R", CultureInfo.InvariantCulture));
		}

	public static void SetString(string inKey, string inValue)
		{
		Encrypt(inKey, "s", inValue);
		}

	/// <summary>
	/// The type letter goes in front of the text, so a value is only read back as the type it was
	/// written as.
	/// </summary>
	private static void Encrypt(string inKey, string inType, string inText)
		{
		using(Aes aAes = Aes.Create())
			{
			aAes.Key = sKey;
			aAes.GenerateIV();
			byte[] aCipher = aAes.EncryptCbc(Encoding.UTF8.GetBytes(inType + ":" + inText), aAes.IV);
			byte[] aData = new byte[aAes.IV.Length + aCipher.Length];
			aAes.IV.CopyTo(aData, 0);
			aCipher.CopyTo(aData, aAes.IV.Length);
			PlayerPrefs.SetString(inKey, Convert.ToBase64String(aData));
			}
		}

	private static string Decrypt(string inKey, string inType)
		{
		string aStored = PlayerPrefs.GetString(inKey, "");
		if(aStored == "")
			{
			return null;
			}
		try
			{
			byte[] aData = Convert.FromBase64String(aStored);
			using(Aes aAes = Aes.Create())
				{
				aAes.Key = sKey;
				byte[] aIV = new byte[16];
				Array.Copy(aData, aIV, 16);
				string aText = Encoding.UTF8.GetString(aAes.DecryptCbc(new ReadOnlySpan<byte>(aData, 16, aData.Length - 16), aIV));
				return aText.StartsWith(inType + ":") ? aText.Substring(inType.Length + 1) : null;
				}
			}
		catch(Exception)
			{
			return null;
			}
		}
	}
