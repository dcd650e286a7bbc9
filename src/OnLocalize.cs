/// <summary>
/// Lets a label change its text (TextBehavior.tempText) after the localized text is fetched.
/// </summary>
public delegate void OnLocalize(TextBehavior textBehavior);
