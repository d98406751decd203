/// <summary>
/// The languages the game ships. The order is fixed: LocalizationText.systemLanguages is indexed
/// by these values, PlayerPrefs "Language" stores them as numbers, and the social plugin gets
/// them as numbers. The names are loaded as "Files/&lt;lower case name&gt;/Localization".
/// </summary>
public enum Languages
{
	EN = 0,
	FR,
	DE,
	IT,
	ES,
	JA,
	KO,
	ZH,
	PT,
	RU,
}
