/*
 * Static helpers for files, time, currency, cookies, email and URLs. Both MD5 file-hash methods
 * first poll IsFileLocked until the file can be opened. Cookie parsing runs from
 * GetAllCookiesFromHeader through ConvertCookieHeaderToArrayList to
 * ConvertCookieArraysToCookieCollection. The URL builders read the current user settings and
 * BaseSource.CoreIPs. The two lookup dictionaries are public, mutable static fields shared by
 * every caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;
using Core.CoreUtils;
using Core.DL;

namespace Core.CoreUtils
{
	public static class Utils
	{
		/// <summary>
		/// A file counts as locked only when it exists and opening it with FileMode.Open throws
		/// IOException; a missing file gives false, and other exception types reach the caller.
		/// </summary>
		public static bool IsFileLocked(string FilePath)
		{
			FileStream stream = null;
			string fpath = FilePath;

			if (File.Exists(fpath))
			{
				try
				{
					stream = new FileStream(fpath, FileMode.Open);
				}
				catch (IOException)
				{
					return true;
				}
				finally
				{
					// Closing in finally keeps the probe from holding the file open after the
					// check.
					if (stream != null) stream.Close();
				}

				return false;
			}

			return false;
		}

		
		/// <summary>
		/// Polls up to five times, sleeping 5 seconds before each check, so even an unlocked file
		/// waits at least 5 s, and a file still locked after about 25 s gives null. Any exception,
		/// including a file missing at ReadAllBytes, also gives null.
		/// </summary>
		public static async Task<string> GetMD5HashFromFile(string filename)
		{
			try
			{
				bool fileIsLocked = true;
				int counter = 0;
				while (fileIsLocked && counter < 5)
				{
					counter++;
					// The sleep runs on a pool thread, so the awaiting caller is not blocked
					// during the wait.
					await Task.Factory.StartNew(() =>
					{
						Thread.Sleep(5000);
					});
					fileIsLocked = IsFileLocked(filename);
				}
				if (!fileIsLocked)
				{
					using (var md5CryptoServiceInstance = new MD5CryptoServiceProvider())
					{
						var array = md5CryptoServiceInstance.ComputeHash(File.ReadAllBytes(filename));
						var sb = new StringBuilder();
						for (int i = 0; i < array.Length; i++)
						{
							// Each of the 16 hash bytes becomes two lowercase hex digits, giving a
							// 32-character string.
							sb.Append(array[i].ToString("x2"));
						}
						return sb.ToString();
					}
				}
			}
			catch (Exception)
			{
				return null;
			}
			return null;
		}

		/// <summary>
		/// Same polling and hashing as GetMD5HashFromFile, but each 5-second sleep blocks the
		/// calling thread.
		/// </summary>
		public static string GetMD5HashFromFileSync(string filename)
		{
			try
			{
				var fileIsLocked = true;
				int counter = 0;
				while (fileIsLocked && counter < 5)
				{
					counter++;
					Thread.Sleep(5000);
					fileIsLocked = IsFileLocked(filename);
				}
				if (!fileIsLocked)
				{
					using (var md5CryptoServiceInstance = new MD5CryptoServiceProvider())
					{
						var array = md5CryptoServiceInstance.ComputeHash(File.ReadAllBytes(filename));
						var sb = new StringBuilder();
						for (int i = 0; i < array.Length; i++)
						{
							sb.Append(array[i].ToString("x2"));
						}
						return sb.ToString();
					}
				}
			}
			catch (Exception)
			{
				return null;
			}
			return null;
		}

		public static Dictionary<int,string> IdToIsoNameDictionary = new Dictionary<int, string>
		{
			{ -1, "lkr"},
			{  1, "lkr"},
			{  2, "rub"},
			{  3, "eur"},
			{  4, "lkr"},
			{  5, "mek"},
			{  6, "usd"},
			{  7, "gbp"},
			{  8, "evr"},
			{  9, "toto"},
			{  10, "kkr"},

		};

		/// <summary>
		/// timeShift is in seconds and is added before conversion; for example, timestamp 86400
		/// with shift 3600 gives 1970-01-02 01:00. The result has DateTimeKind.Unspecified.
		/// </summary>
		public static DateTime ConvertFromUnixTimestamp(double timestamp, long timeShift=0)
		{
			var origin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			return origin.AddSeconds(timestamp+timeShift);
		}

		public static long ConvertToUnixTimestamp(DateTime date, long timeShift=0)
		{
			var origin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
			var diff = date - origin;
			// The cast truncates toward zero, so 1.9 seconds past the origin gives 1; dates before
			// 1970 give negative values.
			return (long)diff.TotalSeconds+timeShift;
		}

		public static string GenerateCartTimestamp()
		{
			var timestamp = ConvertToUnixTimestamp(DateTime.UtcNow);
			// Seconds are multiplied by 1000, so the millisecond string always ends in "000".
			return (timestamp * 1000).ToString();
		}

		/// <summary>
		/// Outer keys are lower-case codes and inner keys are numeric ids; id 8 has no entry, so
		/// lookups for it fail.
		/// </summary>
		public static Dictionary<string, Dictionary<long, string>> CurrencesMaping = new Dictionary<string, Dictionary<long, string>>
		{
			{"gel", new Dictionary<long, string>{
				{1, "ლ"},
				{2, "￥"},
				{3, "жалп."},
				{4, "ლ"},
				{5, "$"},
				{6, "£"},
				{7, "€"},
				{9, "ლ"},
				{-1, "ლ"},
			}},
			{"eur", new Dictionary<long, string>{
				{1, "€"},
				{2, "￥"},
				{3, "жалп."},
				{4, "€"},
				{5, "$"},
				{6, "£"},
				{7, "€"},
				{9, "ლ"},
				{-1, "€"},
			}},
			{"gbp", new Dictionary<long, string>{
				{1, "€"},
				{2, "￥"},
				{3, "жалп."},
				{4, "€"},
				{5, "$"},
				{6, "£"},
				{7, "€"},
				{9, "ლ"},
				{-1, "€"},
			}},
		};

		/// <summary>
		/// A null sLangIso3 throws at ToLower instead of returning false.
		/// </summary>
		public static bool TryGetCurrencySymbolByCode(string sLangIso3,long code, out string symbol)
		{
			symbol = "?";
			// The keys are passed through ToLower() to match the lower-case table keys; when the
			// lookup fails, symbol stays "?" and the result is false.
			if (CurrencesMaping.ContainsKey(sLangIso3.ToLower()) && CurrencesMaping[sLangIso3.ToLower()].ContainsKey(code))
			{
				symbol = CurrencesMaping[sLangIso3.ToLower()][code];
				return true;
			}
			return false;
		}



		public static CookieCollection GetAllCookiesFromHeader(string strHeader, string strHost)
		{
			ArrayList al = new ArrayList();
			CookieCollection cc = new CookieCollection();
			// Only an exactly empty header skips parsing and returns an empty collection.
			if (strHeader != string.Empty)
			{
				al = ConvertCookieHeaderToArrayList(strHeader);
				cc = ConvertCookieArraysToCookieCollection(al, strHost);
			}
			return cc;
		}

		/// <summary>
		/// Splitting on commas also cuts Expires dates such as "Wed, 01 Jan", so a piece containing
		/// "expires=" after its first character is rejoined with the next piece. For example, "a=1;
		/// expires=Wed, 01 Jan 2020 GMT, b=2" yields the two entries "a=1; expires=Wed, 01 Jan 2020
		/// GMT" and " b=2".
		/// </summary>
		private static ArrayList ConvertCookieHeaderToArrayList(string strCookHeader)
		{
			strCookHeader = strCookHeader.Replace("Expires=de", "");
			strCookHeader = strCookHeader.Replace("Expires=de", "");
			string[] strCookTemp = strCookHeader.Split(',');
			ArrayList alCookies = new ArrayList();
			int i = 0;
			int n = strCookTemp.Length;
			while (i < n)
			{
				if (strCookTemp[i].IndexOf("expires=", StringComparison.OrdinalIgnoreCase) > 0)
				{
					alCookies.Add(strCookTemp[i] + "," + strCookTemp[i + 1]);
					// This skips the piece that was just joined.
					i = i + 1;
				}
				else
				{
					alCookies.Add(strCookTemp[i]);
				}

				i++;
			}
			return alCookies;
		}

		/// <summary>
		/// The first ';' segment is split at its first '=', so a value may itself contain '='; the
		/// name is trimmed but the value is not. Expires, Secure and other attributes are ignored.
		/// </summary>
		private static CookieCollection ConvertCookieArraysToCookieCollection(ArrayList alCookies, string strHost)
		{
			CookieCollection cc = new CookieCollection();

			string strEachCookie;
			string[] strEachCookParts;
			foreach (string str in alCookies)
			{
				strEachCookie = str.ToString();
				strEachCookParts = strEachCookie.Split(';');
				int intEachCookPartsCount = strEachCookParts.Length;
				Cookie cookie = new Cookie();
				for (int i = 0; i < intEachCookPartsCount; i++)
				{

					string cookNameValue = string.Empty;
					if (i == 0)
					{
						cookNameValue = strEachCookParts[i];
						if (cookNameValue != string.Empty)
						{
							int firstEqual = cookNameValue.IndexOf("=");
							string firstName = cookNameValue.Substring(0, firstEqual).Trim();
							string allValue = cookNameValue.Substring(firstEqual + 1, cookNameValue.Length - (firstEqual + 1));
							cookie.Name = firstName;
							cookie.Value = allValue;
						}
					}
					else if (strEachCookParts[i].IndexOf("path", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						string strPth = strEachCookParts[i];
						if (strPth != string.Empty)
						{
							string[] temp = strPth.Split('=');
							if (temp[1] != string.Empty)
							{
								cookie.Path = temp[1];
							}
							else
							{
								cookie.Path = "/";
							}
						}
					}
					else if (strEachCookParts[i].IndexOf("domain", StringComparison.OrdinalIgnoreCase) >= 0)
					{
						string strDomain = strEachCookParts[i];
						if (strDomain != string.Empty)
						{
							string[] temp = strDomain.Split('=');
							if (temp[1] != string.Empty)
							{
								cookie.Domain = temp[1];
							}
							else
							{
								cookie.Domain = strHost;
							}
						}
					}
				}
				// A Cookie built with the parameterless constructor has empty Path and Domain, so
				// absent attributes default to "/" and strHost.
				if (cookie.Path == string.Empty)
				{
					cookie.Path = "/";
				}
				if (cookie.Domain == string.Empty)
				{
					cookie.Domain = strHost;
				}
				cc.Add(cookie);
				
			}
			return cc;
		}

		public static  bool IsEmailValid(string email)
		{
			if (string.IsNullOrWhiteSpace(email)) return false;
			var match = new Regex("^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\\.[a-zA-Z]{2,4}$").Match(email);
			if (match.Success)
			{
				return true;
			}
			return false;
		}

		public static string GetMainUrl()
		{
			// Falls back to a fixed host name when HostMain is null or empty.
			if (string.IsNullOrEmpty(SettingsManager.CurrentUserSettings.HostMain)) return "games.example";
			return SettingsManager.CurrentUserSettings.HostMain;
		}
		public static string GetMainUrlFormatted(string str, string lng)
		{
			return string.Format("http://{0}/{1}/", GetMainUrl(), str);
		}

		public static string GetIpUrl(string str, string lng)
		{
			// Prefers the first entry of BaseSource.CoreIPs when the list is non-null and
			// non-empty.
			string formatted = string.Format("http://{0}/{1}/", (BaseSource.CoreIPs != null && BaseSource.CoreIPs.Count() > 0) ? BaseSource.CoreIPs[0].Ip : GetMainUrl(), str);
			return formatted + ((formatted.Contains("?") ?"&":"?")) + "lng=" + LanguageMapper.GetLanguageId(lng);
		}

		public static string UppercaseFirst(string s)
		{
			// Check for empty string.
			if (string.IsNullOrEmpty(s))
			{
				return string.Empty;
			}
			char[] chars = s.ToCharArray();
			// Only the first character is changed, using culture-sensitive char.ToUpper; the rest
			// stays as given.
			chars[0] = char.ToUpper(chars[0]);
			return new string(chars);
		}

		/// <summary>
		/// Hashes the UTF-8 bytes of input with the caller's MD5 instance, which the caller creates
		/// and disposes.
		/// </summary>
		public static string GetMd5Hash(MD5 md5Hash, string input)
		{
			byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

			var sBuilder = new StringBuilder();
			for (int i = 0; i < data.Length; i++)
			{
				sBuilder.Append(data[i].ToString("x2"));
			}

			return sBuilder.ToString();
		}

	}
}
