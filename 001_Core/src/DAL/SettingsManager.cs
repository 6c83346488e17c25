/*
 * Reads and updates a user's settings through a user-settings data source and turns the dictionary
 * replies into settings objects and update results. The two public async methods go through the
 * single shared instance built by the static constructor. GetUserSettingsTaskAsync hands its reply
 * to ParseSettingsReply, which defers to ParseUserSettings. UpdateUserSettingsTaskAsync hands its
 * reply to ParseUpdateReply. ParseUserSettings is public and static, so callers can also use it on
 * any parsed JSON dictionary. Both private parsers catch exceptions, log them and record them on
 * the call arguments as a parse error instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Core.BL.Managers;

namespace Core.DAL
{
	/// <summary>
	/// Callers reach this class through its static methods; the protected constructor keeps other
	/// code from creating instances, apart from subclasses.
	/// </summary>
	public class SettingsManager
	{
		/// <summary>
		/// Data source used by the static methods for both the read and the update call; it is set
		/// once in the constructor.
		/// </summary>
		private DL.UserSettingsSource dataSource;
		/// <summary>
		/// The shared instance behind the static methods, created once by the static constructor
		/// before any static member is used.
		/// </summary>
		protected static SettingsManager _me;
		static SettingsManager()
		{
			_me = new SettingsManager();
		}
		protected SettingsManager()
		{
			this.dataSource = new DL.UserSettingsSource();
		}

		/// <summary>
		/// Fills a settings object from a reply dictionary; every field is optional, and a key that
		/// is absent or fails its HasOptionalAttribute check leaves that field as it was.
		/// Exceptions raised here are not caught, so they reach the caller; fields assigned before
		/// the exception keep their new values.
		/// </summary>
		public static Core.BL.Managers.SettingsManager.GeneralSettings ParseUserSettings(Dictionary<string, object> json)
		{
			// The result starts from the current user settings rather than a fresh object, so
			// anything the reply leaves out keeps its current value.
			Core.BL.Managers.SettingsManager.GeneralSettings r = Core.BL.Managers.SettingsManager.CurrentUserSettings;
			if (BaseParser.HasOptionalAttribute(json, CObjSInTeEd.G<string>(", HnXTcY$Ai cEOIbI\0Jfo.IDQJ2XwRO"), typeof(long), CObjSInTeEd.G<string>("\0.VJYnH6.A+Vd")))
			{
				long num;
				// The modify date is parsed from the value's text with TryParse, so a value that
				// does not parse as a long leaves ModifyDate unchanged instead of throwing.
				if (long.TryParse(json[CObjSInTeEd.G<string>(", HnXTcY$Ai cEOIbI\0Jfo.IDQJ2XwRO")].ToString(), out num))
				{
					r.ModifyDate = num;
				}
			}
			// The three favorites sums sit in a nested dictionary; when that section is missing,
			// all three keep their current values.
			if (BaseParser.HasOptionalAttribute(json, CObjSInTeEd.G<string>("$(.Jc-HjvIB%\0X.bhCF3J U}L{pJ"), typeof(Dictionary<string, object>), CObjSInTeEd.G<string>("{awqtDZtMOQ$Q64/-IcDLSV\0##lC2nFyBbKFEP}OH^nU|")))
			{
				Dictionary<string, object> dictionary = json[CObjSInTeEd.G<string>("$(.Jc-HjvIB%\0X.bhCF3J U}L{pJ")] as Dictionary<string, object>;
				if (BaseParser.HasOptionalAttribute(dictionary, CObjSInTeEd.G<string>("#*Ex.\0HL;|1oI\0W5\0{[O"), typeof(double), CObjSInTeEd.G<string>("0EHQfOZsMP4MMXI\0IH1/F>lX_")))
				{
					r.FavoritesSum1 = new double?(Convert.ToDouble(dictionary[CObjSInTeEd.G<string>("#*Ex.\0HL;|1oI\0W5\0{[O")]));
				}
				if (BaseParser.HasOptionalAttribute(dictionary, CObjSInTeEd.G<string>("&/Ed-\0Jj~7<n#P<\0Q[G"), typeof(double), CObjSInTeEd.G<string>("0EHQfOZsMP4MMXI\0IH1/F>lX_")))
				{
					r.FavoritesSum2 = new double?(Convert.ToDouble(dictionary[CObjSInTeEd.G<string>("&/Ed-\0Jj~7<n#P<\0Q[G")]));
				}
				if (BaseParser.HasOptionalAttribute(dictionary, CObjSInTeEd.G<string>("\"+Ib*\0Hj{9d|[I\0]KE"), typeof(double), CObjSInTeEd.G<string>("0EHQfOZsMP4MMXI\0IH1/F>lX_")))
				{
					r.FavoritesSum3 = new double?(Convert.ToDouble(dictionary[CObjSInTeEd.G<string>("\"+Ib*\0Hj{9d|[I\0]KE")]));
				}
			}
			// Each app-setting key below is written only if CurrentAppSettings already contains
			// it, so reply keys that are not already known are ignored and no new entries are
			// added.
			if (BaseParser.HasOptionalAttribute(json, CObjSInTeEd.G<string>("V^\nX-&-0R2\0dH\0D%GPTWO\\-u1ubw}c_"), typeof(Dictionary<string, object>), CObjSInTeEd.G<string>("wWC@\nI]ZC^EntUEvx\\KowR-m;q`m\0x#wp]\\wS")))
			{
				Dictionary<string, object> dictionary2 = json[CObjSInTeEd.G<string>("V^\nX-&-0R2\0dH\0D%GPTWO\\-u1ubw}c_")] as Dictionary<string, object>;
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("\0W^k$'g8Nel\0G?>1,URWNd\\"), typeof(long), CObjSInTeEd.G<string>("\0W^k$'g8Nel\0G?>1,URWNd\\")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("\0W^k$'g8Nel\0G?>1,URWNd\\")))
					{
						// Flags of this kind store a bool that is true only for exactly 1: a reply
						// value of 1 gives true, while 0 or 2 give false.
						r.CurrentAppSettings[CObjSInTeEd.G<string>("\0W^k$'g8Nel\0G?>1,URWNd\\")] = (long)dictionary2[CObjSInTeEd.G<string>("\0W^k$'g8Nel\0G?>1,URWNd\\")] == 1L;
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("\0lKc(d)^Ue=SD9\\FKIlgV_J"), typeof(long), CObjSInTeEd.G<string>("\0lKc(d)^Ue=SD9\\FKIlgV_J")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("\0lKc(d)^Ue=SD9\\FKIlgV_J")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("\0lKc(d)^Ue=SD9\\FKIlgV_J")] = (long)dictionary2[CObjSInTeEd.G<string>("\0lKc(d)^Ue=SD9\\FKIlgV_J")] == 1L;
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("\0dR[$$SLGvS8?/"), typeof(long), CObjSInTeEd.G<string>("\0dR[$$SLGvS8?/")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("\0dR[$$SLGvS8?/")))
					{
						// This flag is also gated on BaseSource.CanUseWebSocket: a reply of 1
						// stores false while CanUseWebSocket is false. Two later keys follow the
						// same rule.
						r.CurrentAppSettings[CObjSInTeEd.G<string>("\0dR[$$SLGvS8?/")] = ((long)dictionary2[CObjSInTeEd.G<string>("\0dR[$$SLGvS8?/")] == 1L && DL.BaseSource.CanUseWebSocket);
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("! ob9W\0Z_T4]r~ULWJ"), typeof(long), CObjSInTeEd.G<string>("! ob9W\0Z_T4]r~ULWJ")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("! ob9W\0Z_T4]r~ULWJ")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("! ob9W\0Z_T4]r~ULWJ")] = (long)dictionary2[CObjSInTeEd.G<string>("! ob9W\0Z_T4]r~ULWJ")] == 1L;
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("\0W`W}AcSRUVq1h;"), typeof(long), CObjSInTeEd.G<string>("\0W`W}AcSRUVq1h;")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("\0W`W}AcSRUVq1h;")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("\0W`W}AcSRUVq1h;")] = (long)dictionary2[CObjSInTeEd.G<string>("\0W`W}AcSRUVq1h;")] == 1L;
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("\0|H]<0y,N.b@p}!d>"), typeof(long), CObjSInTeEd.G<string>("\0|H]<0y,N.b@p}!d>")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("\0|H]<0y,N.b@p}!d>")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("\0|H]<0y,N.b@p}!d>")] = (long)dictionary2[CObjSInTeEd.G<string>("\0|H]<0y,N.b@p}!d>")] == 1L;
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("\0K<S!Py|\0|J#p|Ll\u007f}"), typeof(long), CObjSInTeEd.G<string>("\0K<S!Py|\0|J#p|Ll\u007f}")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("\0K<S!Py|\0|J#p|Ll\u007f}")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("\0K<S!Py|\0|J#p|Ll\u007f}")] = (long)dictionary2[CObjSInTeEd.G<string>("\0K<S!Py|\0|J#p|Ll\u007f}")] == 1L;
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("\0nz`&l\u007f\\/]E3Ycear{myL"), typeof(long), CObjSInTeEd.G<string>("\0nz`&l\u007f\\/]E3Ycear{myL")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("\0nz`&l\u007f\\/]E3Ycear{myL")))
					{
						// Settings of this kind keep the raw long instead of comparing it with 1,
						// so a reply of 5 is stored as 5.
						r.CurrentAppSettings[CObjSInTeEd.G<string>("\0nz`&l\u007f\\/]E3Ycear{myL")] = (long)dictionary2[CObjSInTeEd.G<string>("\0nz`&l\u007f\\/]E3Ycear{myL")];
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("#<n7D>_#Ejp*PmyZw"), typeof(long), CObjSInTeEd.G<string>("#<n7D>_#Ejp*PmyZw")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("#<n7D>_#Ejp*PmyZw")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("#<n7D>_#Ejp*PmyZw")] = (long)dictionary2[CObjSInTeEd.G<string>("#<n7D>_#Ejp*PmyZw")];
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("'9$*\u007f_MhA}aYl}oxQBIESfM!Y"), typeof(long), CObjSInTeEd.G<string>("'9$*\u007f_MhA}aYl}oxQBIESfM!Y")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("'9$*\u007f_MhA}aYl}oxQBIESfM!Y")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("'9$*\u007f_MhA}aYl}oxQBIESfM!Y")] = (long)dictionary2[CObjSInTeEd.G<string>("'9$*\u007f_MhA}aYl}oxQBIESfM!Y")];
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("/84!t^~Dh\0O=Z/m~\\_CLBH#Gx"), typeof(long), CObjSInTeEd.G<string>("/84!t^~Dh\0O=Z/m~\\_CLBH#Gx")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("/84!t^~Dh\0O=Z/m~\\_CLBH#Gx")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("/84!t^~Dh\0O=Z/m~\\_CLBH#Gx")] = (long)dictionary2[CObjSInTeEd.G<string>("/84!t^~Dh\0O=Z/m~\\_CLBH#Gx")];
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("\"=\u007fzf{oCkkV{]+mjx["), typeof(long), CObjSInTeEd.G<string>("\"=\u007fzf{oCkkV{]+mjx[")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("\"=\u007fzf{oCkkV{]+mjx[")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("\"=\u007fzf{oCkkV{]+mjx[")] = (long)dictionary2[CObjSInTeEd.G<string>("\"=\u007fzf{oCkkV{]+mjx[")] == 1L;
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("&:d$`j3_f[,,]p!r`'f~f"), typeof(long), CObjSInTeEd.G<string>("&:d$`j3_f[,,]p!r`'f~f")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("&:d$`j3_f[,,]p!r`'f~f")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("&:d$`j3_f[,,]p!r`'f~f")] = (long)dictionary2[CObjSInTeEd.G<string>("&:d$`j3_f[,,]p!r`'f~f")] == 1L;
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("!7[dXx`Ol%N{N\nP/G7na"), typeof(long), CObjSInTeEd.G<string>("!7[dXx`Ol%N{N\nP/G7na")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("!7[dXx`Ol%N{N\nP/G7na")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("!7[dXx`Ol%N{N\nP/G7na")] = (long)dictionary2[CObjSInTeEd.G<string>("!7[dXx`Ol%N{N\nP/G7na")];
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("<ojow{o1u~}w=,${[r_~"), typeof(long), CObjSInTeEd.G<string>("<ojow{o1u~}w=,${[r_~")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("<ojow{o1u~}w=,${[r_~")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("<ojow{o1u~}w=,${[r_~")] = (long)dictionary2[CObjSInTeEd.G<string>("<ojow{o1u~}w=,${[r_~")];
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("5(r?-{\0Q\b2w8r7}uwq"), typeof(long), CObjSInTeEd.G<string>("5(r?-{\0Q\b2w8r7}uwq")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("5(r?-{\0Q\b2w8r7}uwq")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("5(r?-{\0Q\b2w8r7}uwq")] = ((long)dictionary2[CObjSInTeEd.G<string>("5(r?-{\0Q\b2w8r7}uwq")] == 1L && DL.BaseSource.CanUseWebSocket);
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("\u007f]^Jk[I5}Yj}fd#qtR"), typeof(long), CObjSInTeEd.G<string>("\u007f]^Jk[I5}Yj}fd#qtR")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("\u007f]^Jk[I5}Yj}fd#qtR")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("\u007f]^Jk[I5}Yj}fd#qtR")] = ((long)dictionary2[CObjSInTeEd.G<string>("\u007f]^Jk[I5}Yj}fd#qtR")] == 1L && DL.BaseSource.CanUseWebSocket);
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("\u007f\0x|k<`"), typeof(long), CObjSInTeEd.G<string>("\u007f\0x|k<`")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("\u007f\0x|k<`")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("\u007f\0x|k<`")] = (long)dictionary2[CObjSInTeEd.G<string>("\u007f\0x|k<`")];
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("\u007fK\u007f|s\\-kgF[;eji"), typeof(long), CObjSInTeEd.G<string>("\u007fK\u007f|s\\-kgF[;eji")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("\u007fK\u007f|s\\-kgF[;eji")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("\u007fK\u007f|s\\-kgF[;eji")] = (long)dictionary2[CObjSInTeEd.G<string>("\u007fK\u007f|s\\-kgF[;eji")];
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("La^+-a0im+N\u007fI\u007f"), typeof(long), CObjSInTeEd.G<string>("La^+-a0im+N\u007fI\u007f")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("La^+-a0im+N\u007fI\u007f")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("La^+-a0im+N\u007fI\u007f")] = (long)dictionary2[CObjSInTeEd.G<string>("La^+-a0im+N\u007fI\u007f")];
					}
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("4a{k}.}$\u007fJ3 yc~"), typeof(long), CObjSInTeEd.G<string>("4a{k}.}$\u007fJ3 yc~")))
				{
					if (r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("4a{k}.}$\u007fJ3 yc~")))
					{
						r.CurrentAppSettings[CObjSInTeEd.G<string>("4a{k}.}$\u007fJ3 yc~")] = (long)dictionary2[CObjSInTeEd.G<string>("4a{k}.}$\u007fJ3 yc~")];
					}
				}
				// The two host strings are not checked against CurrentAppSettings; they go
				// straight to their own properties whenever present.
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("( th}ui'g\u007fq!}~i-"), typeof(string), CObjSInTeEd.G<string>("( th}ui'g\u007fq!}~i-")))
				{
					r.HostMain = Convert.ToString(dictionary2[CObjSInTeEd.G<string>("( th}ui'g\u007fq!}~i-")]);
				}
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("!+odyMt@q!b~Nfs"), typeof(string), CObjSInTeEd.G<string>("!+odyMt@q!b~Nfs")))
				{
					r.HostHelpdesk = Convert.ToString(dictionary2[CObjSInTeEd.G<string>("!+odyMt@q!b~Nfs")]);
				}
				// The presence check and the ContainsKey check are merged into one condition here,
				// but they behave the same as the nested form above.
				if (BaseParser.HasOptionalAttribute(dictionary2, CObjSInTeEd.G<string>("q}$ffy}g{O1OF+a3h2L0uuk{OsaE/V"), typeof(long), CObjSInTeEd.G<string>("q}$ffy}g{O1OF+a3h2L0uuk{OsaE/V")) && r.CurrentAppSettings.ContainsKey(CObjSInTeEd.G<string>("q}$ffy}g{O1OF+a3h2L0uuk{OsaE/V")))
				{
					r.CurrentAppSettings[CObjSInTeEd.G<string>("q}$ffy}g{O1OF+a3h2L0uuk{OsaE/V")] = (long)dictionary2[CObjSInTeEd.G<string>("q}$ffy}g{O1OF+a3h2L0uuk{OsaE/V")];
				}
			}
			return r;
		}

		/// <summary>
		/// Builds the update result from an update call's reply. Its status starts as Error and is
		/// replaced only when the reply parses.
		/// </summary>
		private Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs ParseUpdateReply(DL.ApiCallCompletedEventArgs args)
		{
			// The error is taken from args when this object is built, so a parse error assigned to
			// args.Error later does not appear in this object.
			Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs updateUserSettingEventArgs = new Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs(Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs.UpdateStatus.Error, null, args.Error);
			try
			{
				if (args.Error == null)
				{
					// The status key is checked with CheckAttribute, while the message below is
					// optional and read with HasOptionalAttribute.
					BaseParser.CheckAttribute(args.Reply, CObjSInTeEd.G<string>("@+xjUC+1=E\0"), typeof(long), CObjSInTeEd.G<string>("VNquq[OZF~rT"));
					// The long is cast straight to UpdateStatus, so a number with no matching enum
					// member still becomes that number as a status.
					updateUserSettingEventArgs.Status = (Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs.UpdateStatus)((long)args.Reply[CObjSInTeEd.G<string>("@+xjUC+1=E\0")]);
					if (BaseParser.HasOptionalAttribute(args.Reply, CObjSInTeEd.G<string>("\\^q'Q'%\\;}\"R!"), typeof(string), CObjSInTeEd.G<string>("VNquq[OZF~rT")))
					{
						updateUserSettingEventArgs.Message = Convert.ToString(args.Reply[CObjSInTeEd.G<string>("\\^q'Q'%\\;}\"R!")]);
					}
				}
			}
			catch (Exception ex)
			{
				// If parsing fails after the status was set, for example while reading the
				// message, the returned object keeps the parsed status. Otherwise it keeps Error.
				Logging.Error(ex.Message);
				// The failure is reported to the caller only through args, replacing its null
				// Error with a parse error built from the request URL and the exception message.
				args.Error = new DL.CallError(DL.CallError.ErrorTypes.Parse, (long)BL.ParseErrorCodes.MessageStructureError, args.Url, ex.Message, null, null);
			}
			return updateUserSettingEventArgs;
		}

		/// <summary>
		/// Returns null when the call already failed or the reply could not be parsed; in the
		/// second case args.Error holds the parse error afterwards.
		/// </summary>
		private Core.BL.Managers.SettingsManager.GeneralSettings ParseSettingsReply(DL.ApiCallCompletedEventArgs args)
		{
			Core.BL.Managers.SettingsManager.GeneralSettings result = null;
			try
			{
				if (args.Error == null)
				{
					// Exceptions from ParseUserSettings land in the catch below, but settings
					// fields it assigned before failing stay changed.
					result = SettingsManager.ParseUserSettings(args.Reply);
				}
			}
			catch (Exception ex)
			{
				Logging.Error(ex.Message);
				args.Error = new DL.CallError(DL.CallError.ErrorTypes.Parse, (long)BL.ParseErrorCodes.MessageStructureError, args.Url, ex.Message, null, null);
			}
			return result;
		}

		/// <summary>
		/// Sends the settings JSON with the access token through the shared data source and turns
		/// the reply into an update result. Call failures come back inside the result, not as
		/// exceptions from the parsing step.
		/// </summary>
		public static async Task<Core.BL.Managers.SettingsManager.UpdateUserSettingEventArgs> UpdateUserSettingsTaskAsync(CancellationToken token, string accessToken, string json)
		{
			SettingsManager manager = SettingsManager._me;
			// The reply is parsed only after the awaited call completes.
			DL.ApiCallCompletedEventArgs reply = await SettingsManager._me.dataSource.UpdateUserSettingsTask(token, accessToken, json);
			return manager.ParseUpdateReply(reply);
		}

		/// <summary>
		/// Requests settings through the shared data source, passing md and the optional access
		/// token. The result is null when the call or the parse failed, and the failure detail
		/// stays on the reply arguments, which are not returned to the caller.
		/// </summary>
		public static async Task<Core.BL.Managers.SettingsManager.GeneralSettings> GetUserSettingsTaskAsync(CancellationToken token, long md, string accessToken = null)
		{
			SettingsManager manager = SettingsManager._me;
			DL.ApiCallCompletedEventArgs reply = await SettingsManager._me.dataSource.GetUserSettingsTask(token, md, accessToken);
			return manager.ParseSettingsReply(reply);
		}
	}
}
