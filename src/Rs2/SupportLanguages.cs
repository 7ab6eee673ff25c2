/*
 * Maps language names to the Code enum by exact, case-sensitive match against the enum member
 * names, with Unknown serving as the no-match result that isSupported and getLanguages both rely
 * on.
 */
using System;
using System.Collections.Generic;

namespace Rs2 {
	public static class SupportLanguages {
		public enum Code {
			Unknown = -1,
			Korean = 0,
			English,
			Japanese,
		}

		public static SupportLanguages.Code defaultLanguage { get { return SupportLanguages.Code.Korean; } }

		/// <summary>
		/// Passing "Unknown" itself resolves to Unknown, so it reports false, as do null and
		/// "english".
		/// </summary>
		public static bool isSupported(string lang) {
			return (SupportLanguages.getCode(lang) != SupportLanguages.Code.Unknown) ? true : false;
		}

		/// <summary>
		/// The returned names are the enum identifiers, such as "Korean", which getCode accepts
		/// back unchanged.
		/// </summary>
		public static List<string> getLanguages() {
			List<string> list = new List<string>();
			Array enums = Enum.GetValues(typeof(SupportLanguages.Code));
			for (int i = 0, iEnd = enums.Length; i < iEnd; ++i) {
				object e = enums.GetValue(i);
				if((SupportLanguages.Code)e != SupportLanguages.Code.Unknown) {
					list.Add(e.ToString());
				}
			}
			return list;
		}

		public static SupportLanguages.Code getCode(string lang) {
			Array enums = Enum.GetValues(typeof(SupportLanguages.Code));
			for (int i = 0, iEnd = enums.Length; i < iEnd; ++i) {
				object eLang = enums.GetValue(i);
				if (lang == eLang.ToString()) {
					return (SupportLanguages.Code)eLang;
				}
			}
			return SupportLanguages.Code.Unknown;
		}
	}
}
