/*
 * Turns numeric country IDs into flag sprite values, and flag values into English display names.
 * The ID path runs through GetCountryFlag first, which offsets the ID by 2000 and falls back to
 * the USA flag, then through the flag-to-name switch, so an unknown ID ends up named "United
 * States of America". A flag value with no case in the switch produces an empty string. No state
 * is kept; each call is an independent lookup.
 */
using System;

public class CountryDatas
{
	/// <summary>
	/// Two-step lookup: for example, ID 0, or any ID whose offset value is not a defined sprite,
	/// resolves to flag_usa and so to "United States of America". Unknown IDs therefore never yield
	/// an empty string, but a known ID whose sprite has no case in the switch still does.
	/// </summary>
	public static string GetCountryName(int countryID)
	{
		return GetCountryName (GetCountryFlag (countryID));
	}

	/// <summary>
	/// Country flags sit in the sprite enum at 2000 plus the country ID. ID 5 tests value 2005,
	/// returning it if the enum defines that value and flag_usa otherwise. Enum.IsDefined matches
	/// only exact member values, so gaps in the numbering fall back too.
	/// </summary>
	public static ZZSpriteData.eZZSprite GetCountryFlag(int countryID)
	{
		int idx = (2000 + countryID);

		// ID 0 is rejected even if value 2000 is a defined member, so 0 behaves as no country. The
		// check runs before the cast, so the cast never produces an undefined enum value.
		if (Enum.IsDefined (typeof(ZZSpriteData.eZZSprite), idx) && countryID != 0)
		{
			return (ZZSpriteData.eZZSprite)idx;
		}

		// Shared fallback for zero and for IDs without a sprite; a caller cannot tell a real USA
		// ID from a missing one by this return value alone.
		return ZZSpriteData.eZZSprite.flag_usa;
	}

	/// <summary>
	/// Maps each flag sprite to an English display name, one case per flag. The compiler rejects
	/// duplicate case labels, so each flag has at most one name, and case order has no effect on
	/// the result. A flag missing from the switch, including any non-flag sprite passed in, leaves
	/// returnStr empty.
	/// </summary>
	public static string GetCountryName(ZZSpriteData.eZZSprite flag)
	{
		// Stays empty for unmatched flags, which is the only way this method signals an unknown
		// value; it neither throws nor returns null.
		string returnStr = string.Empty;
		switch (flag)
		{
		// Cases are sorted neither by code nor by name, so search for the flag value rather than
		// scanning when adding or editing an entry.
		case ZZSpriteData.eZZSprite.flag_mex:
			returnStr = "Mexico";
			break;
		case ZZSpriteData.eZZSprite.flag_cze:
			returnStr = "Czechia ";
			break;
		case ZZSpriteData.eZZSprite.flag_guy:
			returnStr = "Guyana";
			break;
		case ZZSpriteData.eZZSprite.flag_uzb:
			returnStr = "Uzbekistan";
			break;
		case ZZSpriteData.eZZSprite.flag_grl:
			returnStr = "Greenland";
			break;
		case ZZSpriteData.eZZSprite.flag_tuv:
			returnStr = "Tuvalu";
			break;
		case ZZSpriteData.eZZSprite.flag_asm:
			returnStr = "American Samoa";
			break;
		case ZZSpriteData.eZZSprite.flag_kaz:
			returnStr = "Kazakhstan";
			break;
		case ZZSpriteData.eZZSprite.flag_mlt:
			returnStr = "Malta";
			break;
		case ZZSpriteData.eZZSprite.flag_mmr:
			returnStr = "Myanmar";
			break;
		case ZZSpriteData.eZZSprite.flag_gib:
			returnStr = "Gibraltar";
			break;
		case ZZSpriteData.eZZSprite.flag_ago:
			returnStr = "Angola";
			break;
		case ZZSpriteData.eZZSprite.flag_mus:
			returnStr = "Mauritius";
			break;
		case ZZSpriteData.eZZSprite.flag_bol:
			returnStr = "Bolivia";
			break;
		case ZZSpriteData.eZZSprite.flag_isl:
			returnStr = "Iceland";
			break;
		case ZZSpriteData.eZZSprite.flag_mwi:
			returnStr = "Malawi";
			break;
		case ZZSpriteData.eZZSprite.flag_mne:
			returnStr = "Montenegro";
			break;
		case ZZSpriteData.eZZSprite.flag_cyp:
			returnStr = "Cyprus";
			break;
		case ZZSpriteData.eZZSprite.flag_ncl:
			returnStr = "New Caledonia";
			break;
		case ZZSpriteData.eZZSprite.flag_ltu:
			returnStr = "Lithuania";
			break;
		case ZZSpriteData.eZZSprite.flag_atg:
			returnStr = "Antigua and Barbuda";
			break;
		case ZZSpriteData.eZZSprite.flag_nam:
			returnStr = "Namibia";
			break;
		case ZZSpriteData.eZZSprite.flag_idn:
			returnStr = "Indonesia";
			break;
		case ZZSpriteData.eZZSprite.flag_gtm:
			returnStr = "Guatemala";
			break;
		case ZZSpriteData.eZZSprite.flag_sen:
			returnStr = "Senegal";
			break;
		case ZZSpriteData.eZZSprite.flag_pcn:
			returnStr = "Pitcairn Islands";
			break;
		case ZZSpriteData.eZZSprite.flag_alb:
			returnStr = "Albania";
			break;
		case ZZSpriteData.eZZSprite.flag_mdv:
			returnStr = "Maldives";
			break;
		case ZZSpriteData.eZZSprite.flag_ukr:
			returnStr = "Ukraine";
			break;
		case ZZSpriteData.eZZSprite.flag_tcd:
			returnStr = "Chad";
			break;
		case ZZSpriteData.eZZSprite.flag_syc:
			returnStr = "Seychelles";
			break;
		case ZZSpriteData.eZZSprite.flag_fro:
			returnStr = "Faroe Islands";
			break;
		case ZZSpriteData.eZZSprite.flag_vnm:
			returnStr = "Viet Nam";
			break;
		case ZZSpriteData.eZZSprite.flag_fji:
			returnStr = "Fiji";
			break;
		case ZZSpriteData.eZZSprite.flag_cmr:
			returnStr = "Cameroon";
			break;
		case ZZSpriteData.eZZSprite.flag_ala:
			// Non-ASCII characters such as Å here, and the ç, é and ô further down, need the
			// source read as UTF-8 and a UI font that has these glyphs.
			returnStr = "Åland Islands";
			break;
		case ZZSpriteData.eZZSprite.flag_est:
			returnStr = "Estonia";
			break;
		case ZZSpriteData.eZZSprite.flag_tls:
			returnStr = "Timor-Leste";
			break;
		case ZZSpriteData.eZZSprite.flag_ken:
			returnStr = "Kenya";
			break;
		case ZZSpriteData.eZZSprite.flag_lie:
			returnStr = "Liechtenstein";
			break;
		case ZZSpriteData.eZZSprite.flag_nfk:
			returnStr = "Norfolk Island";
			break;
		case ZZSpriteData.eZZSprite.flag_cuw:
			returnStr = "Curaçao";
			break;
		case ZZSpriteData.eZZSprite.flag_mng:
			returnStr = "Mongolia";
			break;
		case ZZSpriteData.eZZSprite.flag_msr:
			returnStr = "Montserrat";
			break;
		case ZZSpriteData.eZZSprite.flag_tkl:
			returnStr = "Tokelau";
			break;
		case ZZSpriteData.eZZSprite.flag_ury:
			returnStr = "Uruguay";
			break;
		case ZZSpriteData.eZZSprite.flag_cpv:
			returnStr = "Cabo Verde";
			break;
		case ZZSpriteData.eZZSprite.flag_maf:
			returnStr = "Saint Martin";
			break;
		case ZZSpriteData.eZZSprite.flag_irl:
			returnStr = "Ireland";
			break;
		case ZZSpriteData.eZZSprite.flag_jor:
			returnStr = "Jordan";
			break;
		// flag_cod here and flag_cog further down both return "Congo", so this name cannot be
		// turned back into a single flag.
		case ZZSpriteData.eZZSprite.flag_cod:
			returnStr = "Congo";
			break;
		case ZZSpriteData.eZZSprite.flag_gnb:
			returnStr = "Guinea-Bissau";
			break;
		case ZZSpriteData.eZZSprite.flag_tgo:
			returnStr = "Togo";
			break;
		case ZZSpriteData.eZZSprite.flag_fin:
			returnStr = "Finland";
			break;
		case ZZSpriteData.eZZSprite.flag_pri:
			returnStr = "Puerto Rico";
			break;
		case ZZSpriteData.eZZSprite.flag_lby:
			returnStr = "Libya";
			break;
		case ZZSpriteData.eZZSprite.flag_swe:
			returnStr = "Sweden";
			break;
		case ZZSpriteData.eZZSprite.flag_btn:
			returnStr = "Bhutan";
			break;
		case ZZSpriteData.eZZSprite.flag_dji:
			returnStr = "Djibouti";
			break;
		case ZZSpriteData.eZZSprite.flag_lao:
			returnStr = "Lao People's Democratic Republic";
			break;
		case ZZSpriteData.eZZSprite.flag_blr:
			returnStr = "Belarus";
			break;
		case ZZSpriteData.eZZSprite.flag_ita:
			returnStr = "Italy";
			break;
		case ZZSpriteData.eZZSprite.flag_qat:
			returnStr = "Qatar";
			break;
		case ZZSpriteData.eZZSprite.flag_afg:
			returnStr = "Afghanistan";
			break;
		case ZZSpriteData.eZZSprite.flag_blz:
			returnStr = "Belize";
			break;
		case ZZSpriteData.eZZSprite.flag_per:
			returnStr = "Peru";
			break;
		case ZZSpriteData.eZZSprite.flag_bhs:
			returnStr = "Bahamas";
			break;
		case ZZSpriteData.eZZSprite.flag_hrv:
			returnStr = "Croatia";
			break;
		case ZZSpriteData.eZZSprite.flag_can:
			returnStr = "Canada";
			break;
		case ZZSpriteData.eZZSprite.flag_ner:
			returnStr = "Niger";
			break;
		case ZZSpriteData.eZZSprite.flag_mac:
			returnStr = "Macao";
			break;
		case ZZSpriteData.eZZSprite.flag_kir:
			returnStr = "Kiribati";
			break;
		case ZZSpriteData.eZZSprite.flag_stp:
			returnStr = "Sao Tome and Principe";
			break;
		case ZZSpriteData.eZZSprite.flag_bel:
			returnStr = "Belgium";
			break;
		case ZZSpriteData.eZZSprite.flag_bwa:
			returnStr = "Botswana";
			break;
		case ZZSpriteData.eZZSprite.flag_myt:
			returnStr = "Mayotte";
			break;
		case ZZSpriteData.eZZSprite.flag_kwt:
			returnStr = "Kuwait";
			break;
		// flag_nan here and flag_nld further down both return "Netherlands", so names are not
		// unique keys and must not be used to look flags up in reverse.
		case ZZSpriteData.eZZSprite.flag_nan:
			returnStr = "Netherlands";
			break;
		case ZZSpriteData.eZZSprite.flag_chn:
			returnStr = "China";
			break;
		case ZZSpriteData.eZZSprite.flag_tto:
			returnStr = "Trinidad and Tobago";
			break;
		case ZZSpriteData.eZZSprite.flag_are:
			returnStr = "United Arab Emirates";
			break;
		case ZZSpriteData.eZZSprite.flag_tha:
			returnStr = "Thailand";
			break;
		case ZZSpriteData.eZZSprite.flag_bdi:
			returnStr = "Burundi";
			break;
		// Not every entry is a state: this flag and flag_cil below name a union and an island
		// group, so the table covers regions beyond sovereign countries.
		case ZZSpriteData.eZZSprite.flag_eur:
			returnStr = "Eurpean Union";
			break;
		case ZZSpriteData.eZZSprite.flag_ecu:
			returnStr = "Ecuador";
			break;
		case ZZSpriteData.eZZSprite.flag_cil:
			returnStr = "Canary Islands";
			break;
		case ZZSpriteData.eZZSprite.flag_esp:
			returnStr = "Spain";
			break;
		case ZZSpriteData.eZZSprite.flag_jam:
			returnStr = "Jamaica";
			break;
		case ZZSpriteData.eZZSprite.flag_isr:
			returnStr = "Israel";
			break;
		case ZZSpriteData.eZZSprite.flag_smr:
			returnStr = "San Marino";
			break;
		case ZZSpriteData.eZZSprite.flag_tza:
			returnStr = "Tanzania";
			break;
		case ZZSpriteData.eZZSprite.flag_nic:
			returnStr = "Nicaragua";
			break;
		case ZZSpriteData.eZZSprite.flag_egy:
			returnStr = "Egypt";
			break;
		case ZZSpriteData.eZZSprite.flag_pan:
			returnStr = "Panama";
			break;
		case ZZSpriteData.eZZSprite.flag_mrt:
			returnStr = "Mauritania";
			break;
		case ZZSpriteData.eZZSprite.flag_phl:
			returnStr = "Philippines";
			break;
		case ZZSpriteData.eZZSprite.flag_pak:
			returnStr = "Pakistan";
			break;
		case ZZSpriteData.eZZSprite.flag_hun:
			returnStr = "Hungary";
			break;
		case ZZSpriteData.eZZSprite.flag_aus:
			returnStr = "Australia";
			break;
		case ZZSpriteData.eZZSprite.flag_lva:
			returnStr = "Latvia";
			break;
		case ZZSpriteData.eZZSprite.flag_zmb:
			returnStr = "Zambia";
			break;
		case ZZSpriteData.eZZSprite.flag_gin:
			returnStr = "Guinea";
			break;
		case ZZSpriteData.eZZSprite.flag_dza:
			returnStr = "Algeria";
			break;
		case ZZSpriteData.eZZSprite.flag_tkm:
			returnStr = "Turkmenistan";
			break;
		case ZZSpriteData.eZZSprite.flag_vgb:
			// The British and U.S. Virgin Islands differ only by the parenthesised suffix here and
			// at flag_vir, so trimming text after a parenthesis would merge them.
			returnStr = "Virgin Islands (British)";
			break;
		case ZZSpriteData.eZZSprite.flag_slb:
			returnStr = "Solomon Islands";
			break;
		case ZZSpriteData.eZZSprite.flag_som:
			returnStr = "Somalia";
			break;
		case ZZSpriteData.eZZSprite.flag_cym:
			returnStr = "Cayman Islands";
			break;
		case ZZSpriteData.eZZSprite.flag_rwa:
			returnStr = "Rwanda";
			break;
		case ZZSpriteData.eZZSprite.flag_fsm:
			returnStr = "Micronesia";
			break;
		case ZZSpriteData.eZZSprite.flag_moz:
			returnStr = "Mozambique";
			break;
		case ZZSpriteData.eZZSprite.flag_tun:
			returnStr = "Tunisia";
			break;
		case ZZSpriteData.eZZSprite.flag_eth:
			returnStr = "Ethiopia";
			break;
		case ZZSpriteData.eZZSprite.flag_esh:
			returnStr = "Western Sahara";
			break;
		case ZZSpriteData.eZZSprite.flag_gum:
			returnStr = "Guam";
			break;
		case ZZSpriteData.eZZSprite.flag_ton:
			returnStr = "Tonga";
			break;
		case ZZSpriteData.eZZSprite.flag_kgz:
			returnStr = "Kyrgyzstan";
			break;
		case ZZSpriteData.eZZSprite.flag_sgp:
			returnStr = "Singapore";
			break;
		case ZZSpriteData.eZZSprite.flag_plw:
			returnStr = "Palau";
			break;
		case ZZSpriteData.eZZSprite.flag_gab:
			returnStr = "Gabon";
			break;
		case ZZSpriteData.eZZSprite.flag_aia:
			returnStr = "Anguilla";
			break;
		case ZZSpriteData.eZZSprite.flag_deu:
			returnStr = "Germany";
			break;
		case ZZSpriteData.eZZSprite.flag_sgs:
			// This and the next entry are the longest names in the table at 44 characters, so text
			// fields showing these names need room for them or must shrink or wrap.
			returnStr = "South Georgia and the South Sandwich Islands";
			break;
		case ZZSpriteData.eZZSprite.flag_shn:
			// Names with commas, like this one and those for flag_pse and flag_twn, break naive
			// comma-separated output unless they are quoted.
			returnStr = "Saint Helena, Ascension and Tristan da Cunha";
			break;
		case ZZSpriteData.eZZSprite.flag_tjk:
			returnStr = "Tajikistan";
			break;
		case ZZSpriteData.eZZSprite.flag_rus:
			returnStr = "Russian Federation";
			break;
		case ZZSpriteData.eZZSprite.flag_cub:
			returnStr = "Cuba";
			break;
		case ZZSpriteData.eZZSprite.flag_arg:
			returnStr = "Argentina";
			break;
		case ZZSpriteData.eZZSprite.flag_bgd:
			returnStr = "Bangladesh";
			break;
		// This case also supplies the text for every fallback from GetCountryFlag, so changing it
		// changes what zero and unknown IDs display.
		case ZZSpriteData.eZZSprite.flag_usa:
			returnStr = "United States of America";
			break;
		case ZZSpriteData.eZZSprite.flag_nga:
			returnStr = "Nigeria";
			break;
		case ZZSpriteData.eZZSprite.flag_com:
			returnStr = "Comoros";
			break;
		case ZZSpriteData.eZZSprite.flag_gha:
			returnStr = "Ghana";
			break;
		case ZZSpriteData.eZZSprite.flag_ven:
			returnStr = "Venezuela";
			break;
		case ZZSpriteData.eZZSprite.flag_arm:
			returnStr = "Armenia";
			break;
		case ZZSpriteData.eZZSprite.flag_prt:
			returnStr = "Portugal";
			break;
		case ZZSpriteData.eZZSprite.flag_mco:
			returnStr = "Monaco";
			break;
		case ZZSpriteData.eZZSprite.flag_bgr:
			returnStr = "Bulgaria";
			break;
		case ZZSpriteData.eZZSprite.flag_brn:
			returnStr = "Brunei Darussalam";
			break;
		case ZZSpriteData.eZZSprite.flag_aut:
			returnStr = "Austria";
			break;
		case ZZSpriteData.eZZSprite.flag_and:
			returnStr = "Andorra";
			break;
		case ZZSpriteData.eZZSprite.flag_mda:
			returnStr = "Moldova";
			break;
		case ZZSpriteData.eZZSprite.flag_nor:
			returnStr = "Norway";
			break;
		case ZZSpriteData.eZZSprite.flag_kor:
			// Shares the word Korea with the longer name for flag_prk, so a substring search for
			// "Korea" matches two entries.
			returnStr = "Korea";
			break;
		case ZZSpriteData.eZZSprite.flag_pol:
			returnStr = "Poland";
			break;
		case ZZSpriteData.eZZSprite.flag_sur:
			returnStr = "Suriname";
			break;
		case ZZSpriteData.eZZSprite.flag_geo:
			returnStr = "Georgia";
			break;
		case ZZSpriteData.eZZSprite.flag_ssd:
			returnStr = "South Sudan";
			break;
		case ZZSpriteData.eZZSprite.flag_col:
			returnStr = "Colombia";
			break;
		case ZZSpriteData.eZZSprite.flag_che:
			returnStr = "Switzerland";
			break;
		case ZZSpriteData.eZZSprite.flag_lka:
			returnStr = "Sri Lanka";
			break;
		case ZZSpriteData.eZZSprite.flag_mys:
			returnStr = "Malaysia";
			break;
		case ZZSpriteData.eZZSprite.flag_bhr:
			returnStr = "Bahrain";
			break;
		case ZZSpriteData.eZZSprite.flag_lbr:
			returnStr = "Liberia";
			break;
		case ZZSpriteData.eZZSprite.flag_vut:
			returnStr = "Vanuatu";
			break;
		case ZZSpriteData.eZZSprite.flag_svk:
			returnStr = "Slovakia";
			break;
		case ZZSpriteData.eZZSprite.flag_grd:
			returnStr = "Grenada";
			break;
		case ZZSpriteData.eZZSprite.flag_mli:
			returnStr = "Mali";
			break;
		case ZZSpriteData.eZZSprite.flag_pyf:
			returnStr = "French Polynesia";
			break;
		case ZZSpriteData.eZZSprite.flag_uga:
			returnStr = "Uganda";
			break;
		case ZZSpriteData.eZZSprite.flag_nld:
			returnStr = "Netherlands";
			break;
		case ZZSpriteData.eZZSprite.flag_npl:
			returnStr = "Nepal";
			break;
		case ZZSpriteData.eZZSprite.flag_syr:
			returnStr = "Syrian Arab Republic";
			break;
		case ZZSpriteData.eZZSprite.flag_srb:
			returnStr = "Serbia";
			break;
		case ZZSpriteData.eZZSprite.flag_ggy:
			returnStr = "Guernsey";
			break;
		case ZZSpriteData.eZZSprite.flag_gmb:
			returnStr = "Gambia";
			break;
		case ZZSpriteData.eZZSprite.flag_sau:
			returnStr = "Saudi Arabia";
			break;
		case ZZSpriteData.eZZSprite.flag_wsm:
			returnStr = "Samoa";
			break;
		case ZZSpriteData.eZZSprite.flag_vct:
			returnStr = "Saint Vincent and the Grenadines";
			break;
		case ZZSpriteData.eZZSprite.flag_lbn:
			returnStr = "Lebanon";
			break;
		case ZZSpriteData.eZZSprite.flag_bih:
			returnStr = "Bosnia and Herzegovina";
			break;
		case ZZSpriteData.eZZSprite.flag_brb:
			returnStr = "Barbados";
			break;
		case ZZSpriteData.eZZSprite.flag_mar:
			returnStr = "Morocco";
			break;
		case ZZSpriteData.eZZSprite.flag_mhl:
			returnStr = "Marshall Islands";
			break;
		case ZZSpriteData.eZZSprite.flag_bmu:
			returnStr = "Bermuda";
			break;
		case ZZSpriteData.eZZSprite.flag_bfa:
			returnStr = "Burkina Faso";
			break;
		case ZZSpriteData.eZZSprite.flag_ben:
			returnStr = "Benin";
			break;
		case ZZSpriteData.eZZSprite.flag_svn:
			returnStr = "Slovenia";
			break;
		case ZZSpriteData.eZZSprite.flag_pry:
			returnStr = "Paraguay";
			break;
		case ZZSpriteData.eZZSprite.flag_khm:
			returnStr = "Cambodia";
			break;
		case ZZSpriteData.eZZSprite.flag_cri:
			returnStr = "Costa Rica";
			break;
		case ZZSpriteData.eZZSprite.flag_nzl:
			returnStr = "New Zealand";
			break;
		case ZZSpriteData.eZZSprite.flag_png:
			returnStr = "Papua New Guinea";
			break;
		case ZZSpriteData.eZZSprite.flag_gbr:
			returnStr = "United Kingdom";
			break;
		case ZZSpriteData.eZZSprite.flag_flk:
			returnStr = "Falkland Islands (Malvinas)";
			break;
		case ZZSpriteData.eZZSprite.flag_vat:
			returnStr = "Holy See";
			break;
		case ZZSpriteData.eZZSprite.flag_mdg:
			returnStr = "Madagascar";
			break;
		case ZZSpriteData.eZZSprite.flag_imn:
			returnStr = "Isle of Man";
			break;
		case ZZSpriteData.eZZSprite.flag_gnq:
			returnStr = "Equatorial Guinea";
			break;
		case ZZSpriteData.eZZSprite.flag_hnd:
			returnStr = "Honduras";
			break;
		case ZZSpriteData.eZZSprite.flag_mkd:
			returnStr = "Macedonia";
			break;
		case ZZSpriteData.eZZSprite.flag_kna:
			returnStr = "Saint Kitts and Nevis";
			break;
		case ZZSpriteData.eZZSprite.flag_atf:
			returnStr = "French Southern Territories";
			break;
		case ZZSpriteData.eZZSprite.flag_tca:
			returnStr = "Turks and Caicos Islands";
			break;
		case ZZSpriteData.eZZSprite.flag_vir:
			returnStr = "Virgin Islands (U.S.)";
			break;
		case ZZSpriteData.eZZSprite.flag_yem:
			returnStr = "Yemen";
			break;
		case ZZSpriteData.eZZSprite.flag_mtq:
			returnStr = "Martinique";
			break;
		case ZZSpriteData.eZZSprite.flag_eri:
			returnStr = "Eritrea";
			break;
		case ZZSpriteData.eZZSprite.flag_lux:
			returnStr = "Luxembourg";
			break;
		case ZZSpriteData.eZZSprite.flag_lca:
			returnStr = "Saint Lucia";
			break;
		case ZZSpriteData.eZZSprite.flag_dma:
			returnStr = "Dominica";
			break;
		case ZZSpriteData.eZZSprite.flag_caf:
			returnStr = "Central African Republic";
			break;
		case ZZSpriteData.eZZSprite.flag_lso:
			returnStr = "Lesotho";
			break;
		case ZZSpriteData.eZZSprite.flag_omn:
			returnStr = "Oman";
			break;
		case ZZSpriteData.eZZSprite.flag_ind:
			returnStr = "India";
			break;
		case ZZSpriteData.eZZSprite.flag_blm:
			returnStr = "Saint Barthélemy";
			break;
		case ZZSpriteData.eZZSprite.flag_wlf:
			returnStr = "Wallis and Futuna";
			break;
		case ZZSpriteData.eZZSprite.flag_civ:
			returnStr = "Côte d'Ivoire";
			break;
		case ZZSpriteData.eZZSprite.flag_jpn:
			returnStr = "Japan";
			break;
		case ZZSpriteData.eZZSprite.flag_pse:
			returnStr = "Palestine, State of";
			break;
		case ZZSpriteData.eZZSprite.flag_hti:
			returnStr = "Haiti";
			break;
		case ZZSpriteData.eZZSprite.flag_tur:
			returnStr = "Turkey";
			break;
		case ZZSpriteData.eZZSprite.flag_aze:
			returnStr = "Azerbaijan";
			break;
		case ZZSpriteData.eZZSprite.flag_jey:
			returnStr = "Jersey";
			break;
		case ZZSpriteData.eZZSprite.flag_irn:
			returnStr = "Iran";
			break;
		case ZZSpriteData.eZZSprite.flag_irq:
			returnStr = "Iraq";
			break;
		case ZZSpriteData.eZZSprite.flag_hkg:
			returnStr = "Hong Kong";
			break;
		case ZZSpriteData.eZZSprite.flag_zwe:
			returnStr = "Zimbabwe";
			break;
		case ZZSpriteData.eZZSprite.flag_fra:
			returnStr = "France";
			break;
		case ZZSpriteData.eZZSprite.flag_abw:
			returnStr = "Aruba";
			break;
		case ZZSpriteData.eZZSprite.flag_twn:
			returnStr = "Taiwan, Province of China";
			break;
		case ZZSpriteData.eZZSprite.flag_slv:
			returnStr = "El Salvador";
			break;
		case ZZSpriteData.eZZSprite.flag_sdn:
			returnStr = "Sudan";
			break;
		case ZZSpriteData.eZZSprite.flag_chl:
			returnStr = "Chile";
			break;
		case ZZSpriteData.eZZSprite.flag_prk:
			returnStr = "Korea (Democratic People's Republic of)";
			break;
		case ZZSpriteData.eZZSprite.flag_cog:
			returnStr = "Congo";
			break;
		case ZZSpriteData.eZZSprite.flag_grc:
			returnStr = "Greece";
			break;
		case ZZSpriteData.eZZSprite.flag_rou:
			returnStr = "Romania";
			break;
		case ZZSpriteData.eZZSprite.flag_sle:
			returnStr = "Sierra Leone";
			break;
		case ZZSpriteData.eZZSprite.flag_dnk:
			returnStr = "Denmark";
			break;
		case ZZSpriteData.eZZSprite.flag_swz:
			returnStr = "Swaziland";
			break;
		case ZZSpriteData.eZZSprite.flag_zaf:
			returnStr = "South Africa";
			break;
		case ZZSpriteData.eZZSprite.flag_dom:
			returnStr = "Dominican Republic";
			break;
		case ZZSpriteData.eZZSprite.flag_nru:
			returnStr = "Nauru";
			break;
		case ZZSpriteData.eZZSprite.flag_bra:
			returnStr = "Brazil";
			break;
		case ZZSpriteData.eZZSprite.flag_mnp:
			returnStr = "Northern Mariana Islands";
			break;
		case ZZSpriteData.eZZSprite.flag_niu:
			returnStr = "Niue";
			break;
		// A flag added to the enum at 2000 plus an ID is accepted by GetCountryFlag but gets an
		// empty name until a case like this one is added for it.
		case ZZSpriteData.eZZSprite.flag_cok:
			returnStr = "Cook Islands";
			break;
		}

		// The switch has no default branch, so callers that must detect an unmapped flag need to
		// test the result against string.Empty.
		return returnStr;
	}
}
