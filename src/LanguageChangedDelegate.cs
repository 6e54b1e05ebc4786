/// <summary>
/// Listener of a language list or language change (LangManager).
/// </summary>
public delegate void LanguageChangedDelegate();
