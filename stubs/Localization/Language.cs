// Stand-in for the localization plug-in: string tables loaded from Resources/Languages/<CODE>.txt
// ("key=value" lines, "\n" for a line break); a missing key returns the key itself.
using System;
using System.Collections.Generic;
using System.IO;

public enum LanguageCode
{
	AA, AB, AE, AF, AK, AM, AN, AR, AS, AV, AY, AZ, BA, BE, BG, BH, BI, BM, BN, BO, BR, BS, CA, CE, CH, CO, CR, CS, CU, CV, CY,
	DA, DE, DV, DZ, EE, EL, EN, EO, ES, ET, EU, FA, FF, FI, FJ, FO, FR, FY, GA, GD, GL, GN, GU, GV, HA, HE, HI, HO, HR, HT, HU,
	HY, HZ, IA, ID, IE, IG, II, IK, IO, IS, IT, IU, JA, JV, KA, KG, KI, KJ, KK, KL, KM, KN, KO, KR, KS, KU, KV, KW, KY, LA, LB,
	LG, LI, LN, LO, LT, LU, LV, MG, MH, MI, MK, ML, MN, MR, MS, MT, MY, NA, NB, ND, NE, NG, NL, NN, NO, NR, NV, NY, OC, OJ, OM,
	OR, OS, PA, PI, PL, PS, PT, QU, RM, RN, RO, RU, RW, SA, SC, SD, SE, SG, SI, SK, SL, SM, SN, SO, SQ, SR, SS, ST, SU, SV, SW,
	TA, TE, TG, TH, TI, TK, TL, TN, TO, TR, TS, TT, TW, TY, UG, UK, UR, UZ, VE, VI, VO, WA, WO, XH, YI, YO, ZA, ZH, ZU
}

public static class Language
{
	static LanguageCode s_current = LanguageCode.EN;
	static Dictionary<string, string> s_table;

	public static LanguageCode CurrentLanguage() => s_current;

	public static void SwitchLanguage(LanguageCode code)
	{
		s_current = code;
		s_table = null;
	}

	public static string Get(string key)
	{
		if (null == s_table)
			s_table = Load(s_current);
		return null != key && s_table.TryGetValue(key, out string text) ? text : key;
	}

	static Dictionary<string, string> Load(LanguageCode code)
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Languages", code + ".txt");
		if (File.Exists(path))
		{
			foreach (string line in File.ReadAllLines(path))
			{
				int eq = line.IndexOf('=');
				if (eq > 0)
					table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
			}
		}
		return table;
	}
}
